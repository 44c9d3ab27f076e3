/*
 * Returns a client time as a fixed 32-bit integer with ReadInt32 and a plain Write, not as a
 * varint.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmCameraTargetAck : GmPacket
    {
        public int ClientTime;
        public override GmPacketType Type => GmPacketType.CameraTargetAck;

        public override void Write(ByteWriter w)
        {
            w.Write(ClientTime);
        }

        public override void Read(ByteReader r)
        {
            ClientTime = r.ReadInt32();
        }
    }
}
