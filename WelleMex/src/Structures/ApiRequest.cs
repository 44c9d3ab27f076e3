/*
 * Wraps a result value together with an optional error message. Success is derived from the
 * message, so a null or empty message means success, and calling Create with only data yields a
 * successful result.
 */
namespace WelleMex.Structures {
    public class ApiRequest<T> {
        public T Data;
        public string ErrorMessage;
        public bool Success => string.IsNullOrEmpty(ErrorMessage);

        public static ApiRequest<T> Create(T data, string error = null) {
            return new ApiRequest<T> {
                Data = data,
                ErrorMessage = error
            };
        }

        public static ApiRequest<T> Error(string error = null) {
            return new ApiRequest<T> {
                Data = default,
                ErrorMessage = error
            };
        }
    }
}
