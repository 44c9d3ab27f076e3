/*
 * Attainment reporting DungeonCompletePlayerCountSpecific; the public PlayerCount field comes from
 * the element's PlayerAmount entry, cast to int.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DungeonCompletePlayerCountSpecific : AttainmentClass
    {
        public int PlayerCount;

        public override AttainmentType Attainment => AttainmentType.DungeonCompletePlayerCountSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // The XML name is PlayerAmount, not PlayerCount.
            this.PlayerCount = (int)XmlUtils.Int(e, "PlayerAmount");
        }
    }
}
