/*
 * Attainment reporting DungeonKillOrAssistBoss; its Parse override only defers to the base class
 * and adds no fields.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DungeonKillOrAssistBoss : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DungeonKillOrAssistBoss;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
