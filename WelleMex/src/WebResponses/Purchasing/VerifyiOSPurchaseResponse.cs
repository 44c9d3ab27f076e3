/*
 * Result of verifying an iOS purchase: granted product, success flag and error message.
 */
using WelleMex.Structures;

namespace WelleMex.WebResponses.Purchasing {
    public class VerifyiOSPurchaseResponse {
        public Structures.ProductPurchased ProductPurchased { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
