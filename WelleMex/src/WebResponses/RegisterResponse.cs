/*
 * Registration result with a success flag, an access token and an error message.
 */
namespace WelleMex.WebResponses {
    public class RegisterResponse {
        public bool Success { get; set; }
        public string AccessToken { get; set; }
        public string ErrorMessage { get; set; }
    }
}
