/*
 * Attainment reporting AccountGlorySpent; its Parse override only defers to the base class and
 * adds no fields.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class AccountGlorySpent : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountGlorySpent;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
