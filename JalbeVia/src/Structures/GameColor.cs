/*
 * Holds one colour as four byte channels and moves it to and from byte streams: Write and Read use
 * the same R, G, B, A order, so a colour round-trips, and ReadColor wraps Read to return a new
 * value. Equality and hashing cover all four channels.
 */
using System;
using JalbeVia.Tools;

namespace JalbeVia.Structures
{
    /// <summary>
    /// An RGBA colour sent in packets as four bytes (R, G, B, A). The default value is all zero,
    /// which the client reads as "no colour given".
    /// </summary>
    public struct GameColor : IEquatable<GameColor>
    {
        /// <summary>
        /// No alpha is passed, so each named colour takes the default 255 and is opaque.
        /// </summary>
        public static readonly GameColor White = new GameColor(255, 255, 255);
        public static readonly GameColor InformativeYellow = new GameColor(255, 255, 0);
        public static readonly GameColor SuccessGreen = new GameColor(0, 255, 0);
        public static readonly GameColor ErrorRed = new GameColor(255, 0, 0);

        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public GameColor(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public void Write(ByteWriter w)
        {
            w.Write(R);
            w.Write(G);
            w.Write(B);
            w.Write(A);
        }

        public void Read(ByteReader r)
        {
            R = r.ReadByte();
            G = r.ReadByte();
            B = r.ReadByte();
            A = r.ReadByte();
        }

        public static GameColor ReadColor(ByteReader r)
        {
            GameColor color = new GameColor();
            color.Read(r);
            return color;
        }

        /// <summary>
        /// Alpha counts, so (255, 255, 255, 0) is not equal to White.
        /// </summary>
        public bool Equals(GameColor other)
        {
            return R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is GameColor other && Equals(other);
        }

        /// <summary>
        /// Packs the channels into one int with R in the top byte, so distinct colours never share
        /// a hash; for example (255, 0, 0, 255) gives 0xFF0000FF.
        /// </summary>
        public override int GetHashCode()
        {
            return (R << 24) | (G << 16) | (B << 8) | A;
        }

        public static bool operator ==(GameColor a, GameColor b)
        {
            return a.Equals(b);
        }

        public static bool operator !=(GameColor a, GameColor b)
        {
            return !a.Equals(b);
        }
    }
}
