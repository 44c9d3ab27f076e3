/*
 * Announces a trade request from the name in From, a single String8 written and read with no other
 * fields.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmTradeRequest : GmPacket
    {
        public string From;

        public override GmPacketType Type => GmPacketType.TradeRequest;

        public override void Read(ByteReader r)
        {
            From = r.ReadString8();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(From);
        }
    }
}
