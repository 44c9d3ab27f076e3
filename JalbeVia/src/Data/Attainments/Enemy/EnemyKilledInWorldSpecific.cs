/*
 * Attainment reporting EnemyKilledInWorldSpecific; it stores an Enemy name from the element
 * without checking it against ObjectsId.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemyKilledInWorldSpecific : AttainmentClass
    {
        public string Enemy;

        public override AttainmentType Attainment => AttainmentType.EnemyKilledInWorldSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Enemy = XmlUtils.String(e, "Enemy", true);
        }
    }
}
