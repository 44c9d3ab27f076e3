/*
 * Attainment reporting AccountCompleteDailyQuestTierSpecific; after the base class parses the
 * shared fields, it reads a Tier string from the element.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class AccountCompleteDailyQuestTierSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountCompleteDailyQuestTierSpecific;
        public string Tier { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // Tier is kept as plain text and is not looked up anywhere.
            this.Tier = XmlUtils.String(e, "Tier", true);
        }
    }
}
