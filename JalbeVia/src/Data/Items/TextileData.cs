/*
 * Adds a textile value, which is 0 when absent, and a Large flag set when a Large element exists.
 */
#region

using System.Xml.Linq;
using JalbeVia.Tools;

#endregion

namespace JalbeVia.Data.Items
{
    public class TextileData : ItemData
    {
        public short Textile;
        public bool Large;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Textile = StringUtils.ParseShort(ElementValue(element, "Textile", "0"));
            Large = ElementExists(element, "Large");
        }
    }
}
