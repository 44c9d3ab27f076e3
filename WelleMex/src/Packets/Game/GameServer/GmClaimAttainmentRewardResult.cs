/*
 * Returns whether claiming an attainment reward succeeded, together with a String8 message,
 * written as a bool followed by the string.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmClaimAttainmentRewardResult : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.ClaimAttainmentRewardResult; } }

        public bool Success;
        public string Message;

        public override void Write(ByteWriter w)
        {
            w.Write(Success);
            w.WriteString8(Message);
        }

        public override void Read(ByteReader r)
        {
            Success = r.ReadBool();
            Message = r.ReadString8();
        }
    }
}
