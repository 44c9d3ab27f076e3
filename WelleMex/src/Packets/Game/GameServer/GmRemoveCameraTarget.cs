/*
 * Removes the camera target on ObjectId. The payload is ObjectId as a varint, a transition kind,
 * then two floats, Time and Buffer.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmRemoveCameraTarget : GmPacket
    {
        public int ObjectId;
        public CameraTargetTransition CameraTargetTransition;
        public float Time;
        public float Buffer;
        public override GmPacketType Type => GmPacketType.RemoveCameraTarget;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(ObjectId);
            // The transition enum travels as one byte, and Read casts that byte back, so only
            // values 0–255 survive.
            w.Write((byte) CameraTargetTransition);
            w.Write(Time);
            w.Write(Buffer);
        }

        public override void Read(ByteReader r)
        {
            ObjectId = r.ReadVarint();
            CameraTargetTransition = (CameraTargetTransition) r.ReadByte();
            Time = r.ReadFloat();
            Buffer = r.ReadFloat();
        }
    }
}
