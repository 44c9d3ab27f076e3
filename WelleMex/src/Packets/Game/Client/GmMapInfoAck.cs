/*
 * Sends no body; it differs from a plain empty packet only in overriding Ack to return true.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmMapInfoAck : GmPacket
    {
        public override GmPacketType Type => GmPacketType.MapInfoAck;

        public override bool Ack => true;

        public override void Read(ByteReader r) { }

        public override void Write(ByteWriter w) { }
    }
}
