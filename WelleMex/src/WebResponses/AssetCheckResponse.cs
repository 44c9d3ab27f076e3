/*
 * Tells whether XML data and assets need updating, along with a game version string.
 */
namespace WelleMex.WebResponses {
    public class AssetCheckResponse {
        public bool UpdateXmls { get; set; }
        public bool UpdateAssets { get; set; }
        public string GameVersion { get; set; }
    }
}
