/*
 * Attainment class that adds an integer Amount, read from the Amount child with XmlUtils.Int after
 * the base fields are parsed.
 */
using System.Xml.Linq;
using JalbeVia.Tools;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Player
{
    public class PlayerCurrentGlory : AttainmentClass
    {
        public int Amount;

        public override AttainmentType Attainment => AttainmentType.PlayerCurrentGlory;

        public override void Parse(XElement e)
        {
            base.Parse(e);
            Amount = XmlUtils.Int( e, "Amount" );
        }
    }
}
