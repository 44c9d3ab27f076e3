/*
 * Attainment with no settings of its own; it only reports ItemLootShiny.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;

    public class ItemLootShiny : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemLootShiny;
    }
}
