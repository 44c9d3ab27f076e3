/*
 * Wraps a PurchaseProduct as an IProduct with the same field copy and dollar formatting as the
 * mobile product, so Cost 499 becomes "$4.99".
 */
using WelleMex.Structures;
using FensaLia.Data;

namespace FensaLia
{
    public class SteamProduct : IProduct
    {
        public string Id { get; set; }
        public string CostString { get; set; }
        public int Amount { get; set; }
        public int Extra { get; set; }
        public byte Currency { get; set; }
        public SteamProduct(PurchaseProduct product)
        {
            Id = product.Id;
            CostString = $"${product.Cost / 100.0}";
            Amount = product.Amount;
            Extra = product.Extra;
            Currency = product.Currency;
        }
    }
}
