/*
 * Attainment reporting DungeonCompletePlayerCount; PlayerCount comes from the element's
 * PlayerAmount entry, cast to int.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DungeonCompletePlayerCount : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DungeonCompletePlayerCount;
        public int PlayerCount { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // The XML name is PlayerAmount, not PlayerCount.
            this.PlayerCount = (int)XmlUtils.Int(e, "PlayerAmount");
        }
    }
}
