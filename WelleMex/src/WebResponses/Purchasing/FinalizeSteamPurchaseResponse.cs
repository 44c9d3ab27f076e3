/*
 * Result of finalizing a Steam purchase: success flag, granted product and error message.
 */
using WelleMex.Structures;

namespace WelleMex.WebResponses.Purchasing {
    public class FinalizeSteamPurchaseResponse {
        public Structures.ProductPurchased ProductPurchased { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
