/*
 * Reports a trade's selected byte and its status, with the status enum narrowed to one byte.
 */
using JalbeVia.Tools;
using WelleMex.Structures;

namespace WelleMex.Packets.Game.Universal
{
    public class GmTradeChanged : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.TradeChanged; } }
        public byte Selected;
        public TradeStatus Status;

        public override void Read(ByteReader r)
        {
            Selected = r.ReadByte();
            Status = (TradeStatus) r.ReadByte();
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Selected);
            w.Write((byte)Status);
        }
    }
}
