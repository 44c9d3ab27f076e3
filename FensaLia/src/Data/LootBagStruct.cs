/*
 * Container struct reported as "LootBag" whose BagType defaults to 1 and is replaced by a decimal
 * BagType element when one is present.
 */
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class LootBagStruct : ContainerStruct
    {
        public byte BagType = 1;

        public override string handles { get { return "LootBag"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            if (elem.Element("BagType") != null)
            {
                BagType = byte.Parse(elem.Element("BagType").Value);
            }
        }
    }
}
