/*
 * Item struct reported as "Banner" that also reads an optional Spawns element as hexadecimal, so
 * "1A" yields 26; without it Spawns stays 0.
 */
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class BannerStruct : ItemStruct
    {
        public short Spawns;

        public override string handles { get { return "Banner"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            if(elem.Element("Spawns") != null)
            {
                Spawns = short.Parse(elem.Element("Spawns").Value, System.Globalization.NumberStyles.HexNumber);
            }
        }
    }
}
