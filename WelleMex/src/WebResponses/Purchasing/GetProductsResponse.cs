/*
 * Holds the list of purchasable products in a public field.
 */
using WelleMex.Structures;
using System.Collections.Generic;

namespace WelleMex.WebResponses.Purchasing {
    public class GetProductsResponse {
        public List<PurchaseProduct> Products;
    }
}
