/*
 * Attainment reporting CraftItemSpecific; it stores the element's Item text, and nothing here
 * looks the name up in game data.
 */
namespace JalbeVia.Data.Attainments.Crafting
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class CraftItemSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.CraftItemSpecific;
        public string Item { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Item = XmlUtils.String(e, "Item", true);
        }
    }
}
