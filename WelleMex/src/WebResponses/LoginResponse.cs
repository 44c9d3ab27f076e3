/*
 * Holds a login value, a username, an email-verified flag and a success flag.
 */
namespace WelleMex.WebResponses {
    public class LoginResponse {
        public string Value { get; set; }
        public string Username { get; set; }
        public bool EmailVerified { get; set; }
        public bool Success { get; set; }
    }
}
