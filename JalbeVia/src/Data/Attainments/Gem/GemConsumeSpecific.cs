/*
 * Attainment reporting GemConsumeSpecific; it reads a Gem name and throws ItemNotFoundException
 * unless that name is a key in GameData.Shared.ItemsId.
 */
namespace JalbeVia.Data.Attainments.Gem
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class GemConsumeSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.GemConsumeSpecific;
        public string Gem { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Gem = XmlUtils.String(e, "Gem", true);

            // Any item id passes here, because the check uses ItemsId and not the Gems collection
            // that GemDrop uses.
            if (!GameData.Shared.ItemsId.ContainsKey(this.Gem))
                throw new ItemNotFoundException(this.Gem);
        }
    }
}
