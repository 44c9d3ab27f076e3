/*
 * Carries a single item type. Write emits it as a fixed Int16, and Read takes it back with
 * ReadInt16.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmBuyItem : GmPacket
    {
        public short ItemType;
        public override GmPacketType Type => GmPacketType.BuyItem;

        public override void Write(ByteWriter w)
        {
            w.Write(ItemType);
        }

        public override void Read(ByteReader r)
        {
            ItemType = r.ReadInt16();
        }
    }
}
