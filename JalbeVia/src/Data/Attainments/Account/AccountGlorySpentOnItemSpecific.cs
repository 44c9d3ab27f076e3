/*
 * Attainment reporting AccountGlorySpentOnItemSpecific; it reads an Item name after base parsing
 * and passes it to GameData.ThrowIfItemNotFound.
 */
namespace JalbeVia.Data.Attainments.Account
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class AccountGlorySpentOnItemSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.AccountGlorySpentOnItemSpecific;
        public string Item { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Item = XmlUtils.String(e, "Item", true);

            // This runs after Item is assigned, so the name checked is the one just read.
            GameData.ThrowIfItemNotFound(this.Item);
        }
    }
}
