/*
 * Attainment reporting EnemyHitInDungeon; it stores the element's Dungeon text and does not check
 * it against game data.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemyHitInDungeon : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.EnemyHitInDungeon;
        public string Dungeon { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Dungeon = XmlUtils.String(e, "Dungeon", true);
        }
    }
}
