/*
 * Attainment with no settings of its own; it only reports CraftCrate.
 */
namespace JalbeVia.Data.Attainments.Crafting
{
    using DarzaInternalNet.Attainments;

    public class CraftCrate : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.CraftCrate;
    }
}
