/*
 * Serializes a tether between a parent object id and a child object id. The order is the key
 * string, the two int32 ids, a count byte followed by each color's own encoding, then thickness,
 * fade-out, duration and scale as floats. Read takes the same sequence and sizes the color array
 * from the count byte, so the two methods must change together.
 */
using JalbeVia.Tools;

namespace WelleMex.Structures {
    public struct Tether {
        public string Key;
        public int ParentId;
        public int ChildId;
        public JalbeVia.Structures.GameColor[] Colors;
        public float Thickness;
        public float FadeOut;
        public float Duration;
        public float Scale;

        public void Write(ByteWriter w) {
            w.WriteString8(Key);
            w.Write(ParentId);
            w.Write(ChildId);
            // The count is a single byte, so at most 255 colors can round-trip.
            w.Write((byte)Colors.Length);
            foreach (JalbeVia.Structures.GameColor c in Colors)
                c.Write(w);
            w.Write(Thickness);
            w.Write(FadeOut);
            w.Write(Duration);
            w.Write(Scale);
        }

        public void Read(ByteReader r) {
            Key = r.ReadString8();
            ParentId = r.ReadInt32();
            ChildId = r.ReadInt32();
            Colors = new JalbeVia.Structures.GameColor[r.ReadByte()];
            for (int i = 0; i < Colors.Length; i++) {
                JalbeVia.Structures.GameColor c = new JalbeVia.Structures.GameColor();
                c.Read(r);
                Colors[i] = c;
            }
            Thickness = r.ReadFloat();
            FadeOut = r.ReadFloat();
            Duration = r.ReadFloat();
            Scale = r.ReadFloat();
        }
    }
}
