/*
 * Attainment reporting ItemLootSpecificTier, with a short Tier read through XmlUtils.Short from
 * the element's Tier entry.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class ItemLootSpecificTier : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemLootSpecificTier;

        public short Tier { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Tier = XmlUtils.Short(e, "Tier");
        }
    }
}
