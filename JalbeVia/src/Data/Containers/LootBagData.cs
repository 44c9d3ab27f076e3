/*
 * Container data that adds a BagType byte, parsed from the BagType element with "1" passed as the
 * fallback text.
 */
using System;
using System.Xml.Linq;

namespace JalbeVia.Data.Containers
{
    public class LootBagData : ContainerData
    {
        public byte BagType;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            BagType = Byte.Parse(ElementValue(element, "BagType", "1"));
        }
    }
}
