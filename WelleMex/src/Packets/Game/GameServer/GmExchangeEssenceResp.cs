/*
 * Reports whether an essence exchange succeeded as a single bool.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmExchangeEssenceResp : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.ExchangeEssenceResp; } }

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
