/*
 * Attainment reporting ItemLootMysteryBoxSpecific; it stores a MysteryBox name from the element
 * and does not check it against game data.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class ItemLootMysteryBoxSpecific : AttainmentClass
    {
        public string MysteryBox;

        public override AttainmentType Attainment => AttainmentType.ItemLootMysteryBoxSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.MysteryBox = XmlUtils.String(e, "MysteryBox", true);
        }
    }
}
