/*
 * Attainment with no settings of its own; it only reports DungeonBoostLootShrine.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using DarzaInternalNet.Attainments;

    public class DungeonBoostLootShrine : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DungeonBoostLootShrine;
    }
}
