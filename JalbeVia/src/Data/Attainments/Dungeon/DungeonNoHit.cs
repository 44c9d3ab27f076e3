/*
 * Attainment with no settings of its own; it only reports DungeonNoHit.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using DarzaInternalNet.Attainments;

    public class DungeonNoHit : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DungeonNoHit;
    }
}
