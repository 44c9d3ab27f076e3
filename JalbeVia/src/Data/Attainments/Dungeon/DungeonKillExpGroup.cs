/*
 * Attainment reporting DungeonKillExpGroup; it keeps a Dungeon name and an ExpGroup array built
 * from the element's ExpGroup text.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Linq;
    using System.Xml.Linq;

    public class DungeonKillExpGroup : AttainmentClass
    {
        public string Dungeon;
        public string[] ExpGroup;

        public override AttainmentType Attainment => AttainmentType.DungeonKillExpGroup;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Dungeon = XmlUtils.String(e, "Dungeon", true);
            // The identity selector a => a keeps each element as a plain string, and ToArray turns
            // the sequence into a fixed array.
            this.ExpGroup = StringUtils.FromElementsSplitByComma<string>(XmlUtils.String(e, "ExpGroup", true), a => a).ToArray();
        }
    }
}
