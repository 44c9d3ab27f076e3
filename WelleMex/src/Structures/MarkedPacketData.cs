/*
 * Packet payload that lists marks. It is written as a count byte followed by each mark's own
 * encoding, so at most 255 marks can round-trip.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using System;

namespace WelleMex.Structures {
    public struct MarkedPacketData {
        /// <summary>
        /// Shared empty value, built by the parameterless constructor.
        /// </summary>
        public static MarkedPacketData Default = new MarkedPacketData();

        public Mark[] Marks { get; set; }

        public MarkedPacketData() {
            Marks = new Mark[0];
        }

        public static bool operator ==(MarkedPacketData a, MarkedPacketData b) => a.Equals(b);

        public static bool operator !=(MarkedPacketData a, MarkedPacketData b) => !a.Equals(b);

        public void Write(ByteWriter w) {
            w.Write((byte)Marks.Length);
            foreach (var element in Marks)
                element.Write(w);
        }

        public void Read(ByteReader r) {
            var length = r.ReadByte();
            Marks = new Mark[length];
            for (int i = 0; i < length; i++) {
                Mark element = new Mark();
                element.Read(r);

                Marks[i] = element;
            }
        }

        /// <summary>
        /// Compares through GetHashCode below, so two payloads match when their hashes match.
        /// </summary>
        public override bool Equals(object obj) {
            if (!(obj is MarkedPacketData)) return false;
            var a = (MarkedPacketData)obj;

            return GetHashCode() == a.GetHashCode();
        }

        /// <summary>
        /// A null array and an empty array both hash to 0. Otherwise each mark's hash is folded in
        /// order, so the same marks in a different order give a different value.
        /// </summary>
        public override int GetHashCode() {
            if (Marks == null || Marks.Length == 0)
                return 0;

            int hash = 19;
            foreach (var element in Marks)
                hash = (hash * 31) + element.GetHashCode();

            return hash;
        }
    }
}
