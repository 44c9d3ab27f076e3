/*
 * Attainment reporting DungeonNoHitSpecific; it stores the element's Dungeon text as a public
 * field and does not check it against game data.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DungeonNoHitSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DungeonNoHitSpecific;
        public string Dungeon;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Dungeon = XmlUtils.String(e, "Dungeon", true);
        }
    }
}
