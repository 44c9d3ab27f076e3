/*
 * Adds a Generator flag, which hides ItemData's field but holds the same value, and the character
 * type, parsed from default text when absent.
 */
#region

using System.Xml.Linq;
using JalbeVia.Tools;

#endregion

namespace JalbeVia.Data.Items
{
    public class SkinData : ItemData
    {
        public bool Generator;
        public short CharacterType;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Generator = ElementExists(element, "Generator");
            CharacterType = StringUtils.ParseShort(ElementValue(element, "CharacterType", "0x200"));
        }
    }
}
