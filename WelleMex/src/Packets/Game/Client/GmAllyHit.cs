/*
 * Sends three numbers for an ally hit: Time, ProjectileId and ObjectId, each as a varint. Read
 * takes them back in the same order, so reordering either method alone would misalign every field.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmAllyHit : GmPacket
    {
        public int Time;
        public int ProjectileId;
        public int ObjectId;

        public override GmPacketType Type => GmPacketType.AllyHit;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Time);
            w.WriteVarint(ProjectileId);
            w.WriteVarint(ObjectId);
        }

        public override void Read(ByteReader reader)
        {
            Time = reader.ReadVarint();
            ProjectileId = reader.ReadVarint();
            ObjectId = reader.ReadVarint();
        }
    }
}
