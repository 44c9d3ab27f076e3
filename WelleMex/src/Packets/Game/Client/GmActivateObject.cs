/*
 * Serializes an object activation. Write and Read keep one field order: ObjectId as a varint,
 * Value as a String32, Position as a point, then Time as a plain Int32 rather than a varint.
 */
using JalbeVia.Geometry;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmActivateObject : GmPacket
    {
        public int ObjectId;
        public string Value = "";
        public GamePoint Position;
        public int Time;

        public override GmPacketType Type => GmPacketType.ActivateObject;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(ObjectId);
            w.WriteString32(Value);
            w.Write(Position);
            w.Write(Time);
        }

        public override void Read(ByteReader r)
        {
            ObjectId = r.ReadVarint();
            Value = r.ReadString32();
            Position = r.ReadPoint();
            Time = r.ReadInt32();
        }
    }
}
