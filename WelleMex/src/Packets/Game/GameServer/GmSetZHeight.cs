/*
 * Sets an object's Z height together with a speed and a step modifier. ObjectId is a plain Int32,
 * ZHeight and Speed are floats, and StepModifier is a single byte. Read mirrors this order
 * exactly.
 */
using System;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmSetZHeight : GmPacket
    {
        public int ObjectId;
        public float ZHeight;
        public float Speed;
        public StepModifier StepModifier;
        public override GmPacketType Type => GmPacketType.SetZHeight;

        public override void Write(ByteWriter w)
        {
            w.Write(ObjectId);
            w.Write(ZHeight);
            w.Write(Speed);
            w.Write((byte) StepModifier);
        }

        public override void Read(ByteReader r)
        {
            ObjectId = r.ReadInt32();
            ZHeight = r.ReadFloat();
            Speed = r.ReadFloat();
            StepModifier = (StepModifier) r.ReadByte();
        }
    }
}
