/*
 * Acknowledges a gift exchange with a success bool. It overrides Ack to true, which separates it
 * from the plain response packets.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmExchangeGiftAck : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.ExchangeGiftAck; } }
        public override bool Ack { get { return true; } }

        public bool Success;

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
        }
    }
}
