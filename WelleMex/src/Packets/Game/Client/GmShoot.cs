/*
 * Describes a shot as position, float Angle, varint Time, BulletId and a one-byte BulletIndex,
 * serialized in that order.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace WelleMex.Packets.Game.Client
{
    public class GmShoot : GmPacket
    {
        public GamePoint Position;
        public float Angle;
        public int Time;
        public ushort BulletId;
        public byte BulletIndex;

        public override GmPacketType Type => GmPacketType.Shoot;

        public override void Write(ByteWriter w)
        {
            w.Write(Position);
            w.Write(Angle);
            w.WriteVarint(Time);
            w.WriteVarint((int)BulletId);
            w.Write(BulletIndex);
        }

        public override void Read(ByteReader r)
        {
            Position = r.ReadPoint();
            Angle = r.ReadFloat();
            Time = r.ReadVarint();
            // BulletId travels as a varint of its int value and is cast back to ushort, so a value
            // above 65535 read from the stream keeps only its low 16 bits.
            BulletId = (ushort)r.ReadVarint();
            BulletIndex = r.ReadByte();
        }
    }
}
