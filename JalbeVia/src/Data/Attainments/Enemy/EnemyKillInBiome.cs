/*
 * Attainment reporting EnemyKillInBiome; it stores Biome as a byte parsed from the element's text.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemyKillInBiome : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.EnemyKillInBiome;
        public byte Biome { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // byte.Parse accepts only 0 to 255, so "300" throws OverflowException and non-digit
            // text throws FormatException.
            this.Biome = byte.Parse(XmlUtils.String(e, "Biome", true));
        }
    }
}
