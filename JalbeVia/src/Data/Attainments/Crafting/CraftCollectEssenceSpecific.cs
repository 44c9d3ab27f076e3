/*
 * Attainment reporting CraftCollectEssenceSpecific; it parses the element's Essence text into an
 * EssenceType value after the base fields are read.
 */
namespace JalbeVia.Data.Attainments.Crafting
{
    using DarzaInternalNet.Attainments;
    using JalbeVia.Tools;
    using System.Xml.Linq;

    public class CraftCollectEssenceSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.CraftCollectEssenceSpecific;
        public EssenceType Essence { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // ParseEnum.Parse turns the text into an EssenceType member.
            this.Essence = ParseEnum.Parse<EssenceType>(XmlUtils.String(e, "Essence", true));
        }
    }
}
