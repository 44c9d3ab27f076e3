/*
 * Attainment class that adds an integer Amount, read from the Amount child through XmlUtils.Int
 * once base parsing has finished.
 */
using System.Xml.Linq;
using JalbeVia.Tools;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Player
{
    public class PlayerDieWithGloryAtleast : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.PlayerDieWithGloryAtleast;
        public int Amount { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);
            Amount = XmlUtils.Int(e, "Amount");
        }
    }
}
