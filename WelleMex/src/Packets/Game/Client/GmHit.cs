/*
 * Carries a projectile hit: Time, ProjectileId and ObjectId as varints, then PlayerProj as a bool.
 * Read takes them back in the same order.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmHit : GmPacket
    {
        public int Time;
        public int ProjectileId;
        public int ObjectId;
        public bool PlayerProj;

        public override GmPacketType Type => GmPacketType.ProjHit;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Time);
            w.WriteVarint(ProjectileId);
            w.WriteVarint(ObjectId);
            // PlayerProj uses the bool overload and is matched by ReadBool, so both sides must
            // agree on its encoding.
            w.Write(PlayerProj);
        }

        public override void Read(ByteReader r)
        {
            Time = r.ReadVarint();
            ProjectileId = r.ReadVarint();
            ObjectId = r.ReadVarint();
            PlayerProj = r.ReadBool();
        }
    }
}
