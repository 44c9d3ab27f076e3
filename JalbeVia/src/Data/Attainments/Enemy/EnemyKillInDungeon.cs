/*
 * Attainment reporting EnemyKillInDungeon; its Parse override only defers to the base class and
 * adds no fields.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemyKillInDungeon : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.EnemyKillInDungeon;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
