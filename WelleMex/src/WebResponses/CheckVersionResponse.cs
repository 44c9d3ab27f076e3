/*
 * Carries an IP, a URL and a queue IP as strings.
 */
namespace WelleMex.WebResponses {
    public class CheckVersionResponse {
        public string Ip { get; set; }
        public string Url { get; set; }
        public string QueueIp { get; set; }
    }
}
