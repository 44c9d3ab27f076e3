/*
 * Exchanges the essence at Index for an ItemType. Both go out as varints; the short type is
 * widened on write and cast back on read.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmExchangeEssence : GmPacket
    {
        public int Index;
        public short ItemType;

        public override GmPacketType Type => GmPacketType.ExchangeEssence;

        public override void Read(ByteReader r)
        {
            Index = r.ReadVarint();
            ItemType = (short) r.ReadVarint();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Index);
            w.WriteVarint(ItemType);
        }
    }
}
