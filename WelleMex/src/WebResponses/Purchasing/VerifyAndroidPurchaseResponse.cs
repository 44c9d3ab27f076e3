/*
 * Result of verifying an Android purchase: success flag, granted product and error message text.
 */
using WelleMex.Structures;
using System;

namespace WelleMex.WebResponses.Purchasing {
    public class VerifyAndroidPurchaseResponse {
        public bool Success { get; set; }
        public Structures.ProductPurchased ProductPurchased { get; set; }
        public String ErrorMessage { get; set; }
    }
}
