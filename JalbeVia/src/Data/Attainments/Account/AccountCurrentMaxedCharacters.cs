/*
 * Attainment reporting AccountCurrentMaxedCharacters, with an integer Amount read from the element
 * after base parsing.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class AccountCurrentMaxedCharacters : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountCurrentMaxedCharacters;
        public int Amount { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // Amount is the only setting this kind adds to the base fields.
            this.Amount = (int)XmlUtils.Int(e, "Amount");
        }
    }
}
