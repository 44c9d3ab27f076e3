/*
 * Item struct reported as "Textile" that reads Textile as a hexadecimal byte, so "FF" gives 255,
 * and sets Large when a Large element is present.
 */
using System.Xml.Linq;
using System.Globalization;

namespace FensaLia.Data
{
    public class TextileStruct : ItemStruct
    {
        public byte Textile;
        public bool Large;

        public override string handles { get { return "Textile"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            if (elem.Element("Textile") != null)
            {
                Textile = byte.Parse(elem.Element("Textile").Value, NumberStyles.HexNumber);
            }
            Large = elem.Element("Large") != null;
        }
    }
}
