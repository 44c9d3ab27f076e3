/*
 * Describes a shockwave at Position through ten float parameters. Most have non-zero defaults, so
 * a sender only sets what differs; ThicknessIncreaseSpeed and AlphaSpeed default to zero.
 */
using System;
using JalbeVia.Geometry;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmShockwave : GmPacket
    {
        public GamePoint Position;
        public float Force = .05f;
        public float Size = .3f;
        public float Thickness = .1f;
        public float Time = 2f;
        public float ChromaOffset = .003f;
        public float Alpha = 1f;
        public float ForceDecreaseSpeed = .1f;
        public float SizeIncreaseSpeed = .9f;
        public float ThicknessIncreaseSpeed;
        public float AlphaSpeed;

        public override GmPacketType Type => GmPacketType.Shockwave;

        public override void Write(ByteWriter w)
        {
            w.Write(Position);
            w.Write(Force);
            w.Write(Size);
            w.Write(Thickness);
            w.Write(Time);
            w.Write(ChromaOffset);
            w.Write(ForceDecreaseSpeed);
            w.Write(SizeIncreaseSpeed);
            w.Write(ThicknessIncreaseSpeed);
            // On the wire, Alpha comes after ThicknessIncreaseSpeed, not next to ChromaOffset
            // where it is declared. Read follows this same order, so any new field must be placed
            // identically in both methods.
            w.Write(Alpha);
            w.Write(AlphaSpeed);
        }

        public override void Read(ByteReader r)
        {
            // Read overwrites every default, so the initial values matter only for packets built
            // locally before Write.
            Position = r.ReadPoint();
            Force = r.ReadFloat();
            Size = r.ReadFloat();
            Thickness = r.ReadFloat();
            Time = r.ReadFloat();
            ChromaOffset = r.ReadFloat();
            ForceDecreaseSpeed = r.ReadFloat();
            SizeIncreaseSpeed = r.ReadFloat();
            ThicknessIncreaseSpeed = r.ReadFloat();
            Alpha = r.ReadFloat();
            AlphaSpeed = r.ReadFloat();
        }
    }
}
