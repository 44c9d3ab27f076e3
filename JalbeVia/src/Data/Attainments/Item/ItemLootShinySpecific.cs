/*
 * Attainment reporting ItemLootShinySpecific; it reads an Item name and throws
 * ItemNotFoundException unless that name is a key in GameData.Shared.ItemsId.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class ItemLootShinySpecific : AttainmentClass
    {
        public string Item { get; set; }

        public override AttainmentType Attainment => AttainmentType.ItemLootShinySpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Item = XmlUtils.String(e, "Item", true);

            if (!GameData.Shared.ItemsId.ContainsKey(this.Item))
                throw new ItemNotFoundException(this.Item);
        }
    }
}
