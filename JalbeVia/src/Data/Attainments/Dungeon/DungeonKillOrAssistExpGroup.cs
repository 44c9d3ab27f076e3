/*
 * Attainment reporting DungeonKillOrAssistExpGroup; it keeps a Dungeon name and an ExpGroup array
 * built from the element's ExpGroup text, parsed the same way as in DungeonKillExpGroup.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Linq;
    using System.Xml.Linq;

    public class DungeonKillOrAssistExpGroup : AttainmentClass
    {
        public string Dungeon { get; set; }
        public string[] ExpGroup { get; set; }

        public override AttainmentType Attainment => AttainmentType.DungeonKillOrAssistExpGroup;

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
