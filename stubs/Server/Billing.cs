// Stand-in for the game's web API / queue server (stubs/Server), not the real one: a billing
// stand-in that lists products and answers every purchase unpaid.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using WelleMex.Structures;
using WelleMex.WebResponses.Purchasing;

namespace Server
{
    /// <summary>
    /// The store catalogue of Assets/Products.json by platform ("steam", "ios", "android"). No
    /// payment is ever taken here: starting, verifying or finishing a purchase reports it unpaid,
    /// whatever the request says.
    /// </summary>
    public class Billing
    {
        public const string Unpaid = "Payment not received: this billing stand-in takes no payments.";

        private readonly Dictionary<string, List<PurchaseProduct>> _catalogue;

        private Billing(Dictionary<string, List<PurchaseProduct>> catalogue)
        {
            _catalogue = catalogue;
        }

        public static Billing Load(string path)
        {
            return new Billing(JsonConvert.DeserializeObject<Dictionary<string, List<PurchaseProduct>>>(File.ReadAllText(path)));
        }

        public GetProductsResponse Products(string platform)
        {
            return new GetProductsResponse { Products = _catalogue[platform].ToList() };
        }

        public InitSteamPurchaseResponse InitSteam(string productId)
        {
            var known = _catalogue.TryGetValue("steam", out var products) && products.Any(a => a.Id == productId);
            return new InitSteamPurchaseResponse { Success = false, ErrorMessage = known ? Unpaid : "Unknown product." };
        }

        public FinalizeSteamPurchaseResponse FinalizeSteam(long orderId)
        {
            return new FinalizeSteamPurchaseResponse { Success = false, ErrorMessage = $"Order {orderId}: {Unpaid}" };
        }

        public VerifyiOSPurchaseResponse VerifyiOS()
        {
            return new VerifyiOSPurchaseResponse { Success = false, ErrorMessage = Unpaid };
        }

        public VerifyAndroidPurchaseResponse VerifyAndroid(string productId)
        {
            var known = _catalogue.TryGetValue("android", out var products) && products.Any(a => a.Id == productId);
            return new VerifyAndroidPurchaseResponse { Success = false, ErrorMessage = known ? Unpaid : "Unknown product." };
        }
    }
}
