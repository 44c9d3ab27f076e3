/*
 * Reports a death with the killer, the glory earned and a grave id, each sent as a varint.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmDeath : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.Death; } }

        public short Killer;
        public int GloryEarned;
        public int GraveId;

        public override void Read(ByteReader r)
        {
            // Killer is read as an int and cast to short. In the default unchecked context a value
            // outside the short range wraps, so 40000 becomes -25536.
            Killer = (short) r.ReadVarint();
            GloryEarned = r.ReadVarint();
            GraveId = r.ReadVarint();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Killer);
            w.WriteVarint(GloryEarned);
            w.WriteVarint(GraveId);
        }
    }
}
