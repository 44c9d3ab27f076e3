/*
 * Copies a PurchaseProduct into an IProduct and formats Cost from hundredths: 499 becomes "$4.99",
 * while 500 becomes "$5" because default double formatting drops trailing zeros.
 */
using WelleMex.Structures;
using FensaLia.Data;

namespace FensaLia
{
    public class MobileProduct : IProduct
    {
        public string Id { get; set; }
        public string CostString { get; set; }
        public int Amount { get; set; }
        public int Extra { get; set; }
        public byte Currency { get; set; }
        public MobileProduct(PurchaseProduct product)
        {
            Id = product.Id;
            CostString = $"${product.Cost / 100.0}";
            Amount = product.Amount;
            Extra = product.Extra;
            Currency = product.Currency;
        }
    }
}
