/*
 * Attainment class tied to one named item; parsing requires an Item child and throws
 * ItemNotFoundException unless GameData.Shared.ItemsId already holds that name, so item data must
 * load first.
 */
using System.Xml.Linq;
using JalbeVia.Exceptions;
using JalbeVia.Tools;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Item
{
    public class ItemConsumeSpecific : AttainmentClass
    {
        public string Item;

        public override AttainmentType Attainment => AttainmentType.ItemConsumeSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            Item = XmlUtils.String(e, "Item", true);

            if (!GameData.Shared.ItemsId.ContainsKey(Item))
                throw new ItemNotFoundException(Item);
        }
    }
}
