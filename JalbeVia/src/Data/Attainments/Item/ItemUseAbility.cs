/*
 * Attainment with no settings of its own; it only reports ItemUseAbility.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using DarzaInternalNet.Attainments;

    public class ItemUseAbility : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemUseAbility;
    }
}
