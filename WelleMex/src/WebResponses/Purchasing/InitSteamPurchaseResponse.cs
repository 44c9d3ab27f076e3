/*
 * Result of starting a Steam purchase: a success flag and an error message.
 */
namespace WelleMex.WebResponses.Purchasing {

    public class InitSteamPurchaseResponse {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
