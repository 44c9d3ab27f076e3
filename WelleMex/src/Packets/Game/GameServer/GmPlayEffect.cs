/*
 * Describes a particle effect: which effect, the object it is on, area, position, delay, duration,
 * colors and an object type. Write and Read walk the fields in one fixed order. The colors go as a
 * varint count followed by each GameColor's own encoding.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Structures;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmPlayEffect : GmPacket
    {
        /// <summary>
        /// One shared white entry. Every new packet points at this same array until Colors is
        /// reassigned, so changing an element in place changes it for all such packets.
        /// </summary>
        public static GameColor[] DefaultColors = { GameColor.White };
        public GameColor[] Colors = DefaultColors;

        public ParticleEffects Effect;
        public int OnObject;
        public float Area;
        public float Delay;
        public float Duration;
        public short ObjectType;

        public GamePoint Position;
        public override GmPacketType Type => GmPacketType.PlayEffect;

        public override void Write(ByteWriter w)
        {
            // The effect enum is narrowed to one byte, so only values 0–255 survive the trip.
            w.Write((byte) Effect);
            w.WriteVarint(OnObject);
            w.Write(Area);
            w.Write(Position);
            w.Write(Delay);
            w.Write(Duration);
            w.WriteVarint(Colors.Length);
            foreach (GameColor color in Colors)
                color.Write(w);
            w.WriteVarint((int) ObjectType);
        }

        public override void Read(ByteReader r)
        {
            Effect = (ParticleEffects) r.ReadByte();
            OnObject = r.ReadVarint();
            Area = r.ReadFloat();
            Position = r.ReadPoint();
            Delay = r.ReadFloat();
            Duration = r.ReadFloat();
            
            int colorCount = r.ReadVarint();
            // A negative count stops the read with an OverflowException. Without it, the loop
            // would quietly produce no colors.
            if (colorCount < 0) throw new OverflowException();
            List<GameColor> colors = new List<GameColor>();
            for (int i = 0; i < colorCount; i++)
            {
                GameColor color = new GameColor();
                color.Read(r);
                colors.Add(color);
            }
            Colors = colors.ToArray();

            ObjectType = (short) r.ReadVarint();
        }
    }
}
