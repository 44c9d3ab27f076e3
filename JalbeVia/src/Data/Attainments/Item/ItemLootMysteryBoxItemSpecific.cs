/*
 * Attainment reporting ItemLootMysteryBoxItemSpecific; it stores both a MysteryBox name and an
 * Item name from the element, and neither is checked against game data.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class ItemLootMysteryBoxItemSpecific : AttainmentClass
    {
        public string MysteryBox;
        public string Item;

        public override AttainmentType Attainment => AttainmentType.ItemLootMysteryBoxItemSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.MysteryBox = XmlUtils.String(e, "MysteryBox", true);
            this.Item = XmlUtils.String(e, "Item", true);
        }
    }
}
