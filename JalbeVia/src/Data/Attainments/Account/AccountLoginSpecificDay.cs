/*
 * Attainment reporting AccountLoginSpecificDay; it turns the element's Day text into a DateTime.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System;
    using System.Xml.Linq;

    public class AccountLoginSpecificDay : AttainmentClass
    {
        public DateTime Day;

        public override AttainmentType Attainment => AttainmentType.AccountLoginSpecificDay;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // DateTime.Parse follows the current culture, so text it cannot read throws
            // FormatException.
            this.Day = DateTime.Parse(XmlUtils.String(e, "Day", true));
        }
    }
}
