/*
 * Attainment reporting AccountMaxedCharacters; its Parse override only defers to the base class
 * and adds no fields.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class AccountMaxedCharacters : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountMaxedCharacters;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
