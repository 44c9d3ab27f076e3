/*
 * Points the camera either at an object or at a fixed position, followed by a transition kind and
 * three floats. A leading bool picks which target form is on the wire, so only one of ObjectId or
 * Position is sent.
 */
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmCameraTarget : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.CameraTarget; } }

        public bool Object;
        public int ObjectId;
        public GamePoint Position;
        public CameraTargetTransition CameraTargetTransition;
        public float Time;
        public float Buffer;
        public float Rotation;

        public override void Write(ByteWriter w)
        {
            w.Write(Object);
            // When Object is true, Position is not written, and when it is false, ObjectId is not
            // written. After Read, the unsent field keeps its default value.
            if (Object)
                w.WriteVarint(ObjectId);
            else w.Write(Position);
            w.Write((byte)CameraTargetTransition);
            w.Write(Time);
            w.Write(Buffer);
            w.Write(Rotation);
        }

        public override void Read(ByteReader r)
        {
            Object = r.ReadBool();
            if (Object)
                ObjectId = r.ReadVarint();
            else Position = r.ReadPoint();
            // The transition travels as a single byte, so its enum values must fit in 0–255 to
            // round-trip.
            CameraTargetTransition = (CameraTargetTransition) r.ReadByte();
            Time = r.ReadFloat();
            Buffer = r.ReadFloat();
            Rotation = r.ReadFloat();
        }
    }
}
