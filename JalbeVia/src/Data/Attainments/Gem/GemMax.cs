/*
 * Attainment reporting GemMax; its Parse override only defers to the base class and adds no
 * fields.
 */
namespace JalbeVia.Data.Attainments.Gem
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class GemMax : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.GemMax;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
