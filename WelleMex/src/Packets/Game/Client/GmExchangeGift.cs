/*
 * Names one gift by Index, a single varint that Read and Write handle the same way. Nothing else
 * is in the payload.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmExchangeGift : GmPacket
    {
        public int Index;

        public override GmPacketType Type => GmPacketType.ExchangeGift;

        public override void Read(ByteReader r)
        {
            Index = r.ReadVarint();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Index);
        }
    }
}
