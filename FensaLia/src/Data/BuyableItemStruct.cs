/*
 * Reports "BuyableItem" through handles and parses exactly as StaticObjectStruct does, with no
 * extra fields.
 */
using FensaLia.Data;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class BuyableItemStruct : StaticObjectStruct
    {
        public override string handles { get { return "BuyableItem"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
        }
    }
}
