/*
 * Describes an item use as Time in a varint, a one-byte SlotId, the From and Target points, then
 * ProjectileId.
 */
#nullable disable
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace WelleMex.Packets.Game.Client
{
    public class GmUseItem : GmPacket
    {
        public int Time;
        public byte SlotId;
        public GamePoint From;
        public GamePoint Target;
        public ushort ProjectileId;

        public override GmPacketType Type => GmPacketType.UseItem;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Time);
            w.Write(SlotId);
            w.Write(From);
            w.Write(Target);
            w.WriteVarint(ProjectileId);
        }

        public override void Read(ByteReader r)
        {
            Time = r.ReadVarint();
            SlotId = r.ReadByte();
            From = r.ReadPoint();
            Target = r.ReadPoint();
            // ProjectileId is sent as a varint and cast back to ushort, which keeps only the low
            // 16 bits of larger values.
            ProjectileId = (ushort)r.ReadVarint();
        }
    }
}
