/*
 * Attainment reporting ItemLootSpecific; it reads an Item name, requires that name as a key in
 * GameData.Shared.ItemsId, and carries it in binary form after the base data.
 */
namespace JalbeVia.Data.Attainments.Item
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class ItemLootSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemLootSpecific;

        public string Item { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Item = XmlUtils.String(e, "Item", true);

            if (!GameData.Shared.ItemsId.ContainsKey(this.Item))
                throw new ItemNotFoundException(this.Item);
        }

        public override void Write(ByteWriter w)
        {
            base.Write(w);

            w.WriteString8(this.Item);
        }

        /// <summary>
        /// Read follows Write's order, base data and then Item, so the two methods must change
        /// together.
        /// </summary>
        public override void Read(ByteReader r)
        {
            base.Read(r);

            this.Item = r.ReadString8();
        }
    }
}
