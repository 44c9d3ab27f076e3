/*
 * Attainment reporting AccountPlayTime, with a float PlayTime read from the element's Amount
 * entry.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class AccountPlayTime : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountPlayTime;
        public float PlayTime { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            // The XML name is Amount, not PlayTime.
            this.PlayTime = XmlUtils.Float(e, "Amount");
        }
    }
}
