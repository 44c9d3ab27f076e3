/*
 * Attainment reporting GemDrop; it reads a Gem name and throws ItemNotFoundException unless
 * GameData.Shared.Gems contains it.
 */
namespace JalbeVia.Data.Attainments.Gem
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Linq;
    using System.Xml.Linq;

    public class GemDrop : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.GemDrop;
        public string Gem { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Gem = XmlUtils.String(e, "Gem", true);

            // This is a membership test on the Gems collection, not a key lookup in ItemsId.
            if (!GameData.Shared.Gems.Contains(this.Gem))
                throw new ItemNotFoundException(this.Gem);
        }
    }
}
