/*
 * Names a purchased product and the amount granted.
 */
namespace WelleMex.Structures {
    public class ProductPurchased {
        public string Product { get; set; }
        public int Amount { get; set; }
    }
}
