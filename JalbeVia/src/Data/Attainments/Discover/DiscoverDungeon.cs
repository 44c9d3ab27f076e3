/*
 * Attainment reporting DiscoverDungeon; it keeps the element's Dungeon text as a string and does
 * not check it against game data.
 */
namespace JalbeVia.Data.Attainments.Discover
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DiscoverDungeon : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DiscoverDungeon;
        public string Dungeon { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Dungeon = XmlUtils.String(e, "Dungeon", true);
        }
    }
}
