/*
 * Holds an assets id, an array of Asset entries and an array of removed names.
 */
using WelleMex.Packets.WebServer;

namespace WelleMex.WebResponses {
    public class UpdateAssetsResponse {
        public int AssetsId { get; set; }
        public Asset[] Assets { get; set; }
        public string[] Removed { get; set; }
    }
}
