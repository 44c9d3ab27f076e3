/*
 * Holds a projectile's id, a time and a position. Ack returns true, and the two varints come
 * before the point in both Write and Read.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace WelleMex.Packets.Game.Client
{
    public class GmProjectilesAck : GmPacket
    {
        public int ProjectileId;
        public int Time;
        public GamePoint Position;

        public override GmPacketType Type => GmPacketType.ProjectilesAck;

        public override bool Ack => true;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(ProjectileId);
            w.WriteVarint(Time);
            w.Write(Position);
        }

        public override void Read(ByteReader r)
        {
            ProjectileId = r.ReadVarint();
            Time = r.ReadVarint();
            Position = r.ReadPoint();
        }
    }
}
