/*
 * Attainment reporting EnemyKillAsClass; it stores a Class name from the element, and unlike
 * DungeonCompleteClassSpecific it runs no CharactersIds check.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemyKillAsClass : AttainmentClass
    {
        public string Class;

        public override AttainmentType Attainment => AttainmentType.EnemyKillAsClass;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Class = XmlUtils.String(e, "Class", true);
        }
    }
}
