/*
 * Attainment reporting DiscoverBiome; it keeps the element's Biome text as a string and does not
 * check it against game data.
 */
namespace JalbeVia.Data.Attainments.Discover
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DiscoverBiome : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DiscoverBiome;
        public string Biome { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Biome = XmlUtils.String(e, "Biome", true);
        }
    }
}
