/*
 * Attainment class that adds an integer Glory value, read from the Glory child after the base
 * class has parsed its fields.
 */
using System.Xml.Linq;
using JalbeVia.Tools;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Player
{
    public class PlayerDieWithGlory : AttainmentClass
    {
        public int Glory;

        public override AttainmentType Attainment => AttainmentType.PlayerDieWithGlory;

        public override void Parse(XElement e)
        {
            base.Parse(e);
            Glory = XmlUtils.Int(e, "Glory");
        }
    }
}
