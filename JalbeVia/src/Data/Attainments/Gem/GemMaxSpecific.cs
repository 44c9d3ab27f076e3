/*
 * Attainment reporting GemMaxSpecific; it reads a Stat name and throws PlayerStatNotFoundException
 * when Utils.TryToEnum cannot map that name to PlayerStat.
 */
namespace JalbeVia.Data.Attainments.Gem
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class GemMaxSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.GemMaxSpecific;
        public string Stat { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Stat = XmlUtils.String(e, "Stat", true);

            // Only the string is kept; the converted PlayerStat serves just as the test.
            if (!Utils.TryToEnum(this.Stat, out PlayerStat stat))
                throw new PlayerStatNotFoundException(this.Stat);
        }
    }
}
