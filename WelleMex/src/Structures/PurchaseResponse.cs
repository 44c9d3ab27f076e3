/*
 * Outcome of a purchase. Error builds a failed response with no product and an optional message.
 */
namespace WelleMex.Structures {
    public class PurchaseResponse {
        public bool Success { get; set; }
        public ProductPurchased ProductPurchased { get; set; }
        public string Message { get; set; }

        public static PurchaseResponse Error(string message = null) {
            return new PurchaseResponse {
                Success = false,
                ProductPurchased = null,
                Message = message
            };
        }
    }
}
