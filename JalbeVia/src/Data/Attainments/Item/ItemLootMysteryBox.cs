/*
 * Attainment with no settings of its own; it only reports ItemLootMysteryBox.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;

    public class ItemLootMysteryBox : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemLootMysteryBox;
    }
}
