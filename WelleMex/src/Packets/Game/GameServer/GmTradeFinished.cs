/*
 * Reports how a trade ended as one TradeStatus, narrowed to a single byte on write and cast back
 * from that byte on read.
 */
using JalbeVia.Tools;
using WelleMex.Structures;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmTradeFinished : GmPacket
    {
        public TradeStatus Status;
        public override GmPacketType Type => GmPacketType.TradeFinished;

        public override void Read(ByteReader r)
        {
            Status = (TradeStatus) r.ReadByte();
        }

        public override void Write(ByteWriter w)
        {
            w.Write((byte) Status);
        }
    }
}
