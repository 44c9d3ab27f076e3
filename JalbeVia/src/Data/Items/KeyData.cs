/*
 * Adds a dungeon name, a portal value and an enchanted flag to the item parsing; Portal is parsed
 * from the default text when absent.
 */
#region

using System.Xml.Linq;
using JalbeVia.Tools;

#endregion

namespace JalbeVia.Data.Items
{
    public class KeyData : ItemData
    {
        public string Dungeon;
        public short Portal;
        public bool Enchanted;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Dungeon = ElementValue(element, "Dungeon", "");
            Portal = StringUtils.ParseShort(ElementValue(element, "Portal", "0xc1a"));
            Enchanted = ElementExists(element, "Enchanted");
        }
    }
}
