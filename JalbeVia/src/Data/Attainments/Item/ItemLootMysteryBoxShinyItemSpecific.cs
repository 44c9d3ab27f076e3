/*
 * Attainment reporting ItemLootMysteryBoxShinyItemSpecific; it stores an Item name from the
 * element and does not check it against game data.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class ItemLootMysteryBoxShinyItemSpecific : AttainmentClass
    {
        public string Item;

        public override AttainmentType Attainment => AttainmentType.ItemLootMysteryBoxShinyItemSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Item = XmlUtils.String(e, "Item", true);
        }
    }
}
