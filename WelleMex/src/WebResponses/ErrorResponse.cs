/*
 * Holds a single error message; Create builds one from a string.
 */
namespace WelleMex.WebResponses {
    public class ErrorResponse {
        public string Message { get; set; }

        public static ErrorResponse Create(string message) =>
            new ErrorResponse {
                Message = message
            };
    }
}
