/*
 * Identifies a marked object by id and color, with a Time value kept only in memory. Equality
 * compares the hashes of ObjectId and MarkColor, so Time is ignored, and only the id and color are
 * serialized.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using System;

namespace WelleMex.Structures {
    public struct Mark {

        public int ObjectId;
        public MarkColor MarkColor;
        public double Time;

        public override int GetHashCode() => ((17 * 23) + ObjectId.GetHashCode()) * 23 + MarkColor.GetHashCode();

        public static bool operator ==(Mark a, Mark b) => a.Equals(b);

        public static bool operator !=(Mark a, Mark b) => !a.Equals(b);

        public override bool Equals(object obj) {
            if (!(obj is Mark)) return false;
            var a = (Mark)obj;

            return GetHashCode() == a.GetHashCode();
        }

        public void Write(ByteWriter w) {
            // The id is written as a varint and the color as a single byte.
            w.WriteVarint(ObjectId);
            w.Write((byte)MarkColor);
        }

        public void Read(ByteReader r) {
            ObjectId = r.ReadVarint();
            MarkColor = (MarkColor)r.ReadByte();
        }
    }
}
