/*
 * Attainment reporting CraftTurnIn; its Parse override only defers to the base class and adds no
 * fields.
 */
namespace JalbeVia.Data.Attainments.Crafting
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class CraftTurnIn : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.CraftTurnIn;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
