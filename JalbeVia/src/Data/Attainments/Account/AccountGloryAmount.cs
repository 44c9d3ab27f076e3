/*
 * Attainment reporting AccountGloryAmount; its Parse override only defers to the base class and
 * adds no fields.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class AccountGloryAmount : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountGloryAmount;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
