/*
 * Attainment reporting ItemUseAbilitySlotTypeSpecific; it converts the element's SlotType text
 * into a SlotType value.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System;
    using System.Xml.Linq;

    public class ItemUseAbilitySlotTypeSpecific : AttainmentClass
    {
        public SlotType SlotType;

        public override AttainmentType Attainment => AttainmentType.ItemUseAbilitySlotTypeSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // Enum.Parse is case-sensitive here and throws ArgumentException on a name that
            // SlotType does not define.
            this.SlotType = (SlotType)Enum.Parse(typeof(SlotType), XmlUtils.String(e, "SlotType", true));
        }
    }
}
