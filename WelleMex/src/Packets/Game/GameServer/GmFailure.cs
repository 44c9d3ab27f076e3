/*
 * Carries a failure message, encoded as String16 on both sides rather than the String8 used by
 * most sibling packets.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmFailure : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.Failure; } }

        public string Message;

        public override void Write(ByteWriter w)
        {
            w.WriteString16(Message);
        }

        public override void Read(ByteReader r)
        {
            Message = r.ReadString16();
        }
    }
}
