/*
 * Attainment reporting CraftDust; its Parse override only defers to the base class and adds no
 * fields.
 */
namespace JalbeVia.Data.Attainments.Crafting
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class CraftDust : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.CraftDust;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
