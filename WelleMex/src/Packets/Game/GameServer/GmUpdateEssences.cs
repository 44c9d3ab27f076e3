/*
 * Sends essence state in three sections: a byte-counted array of Essence entries, one EssenceCount
 * byte, then an Int16-counted map from short keys to byte values.
 */
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmUpdateEssences : GmPacket
    {
        public Essence[] Essences;
        public byte EssenceCount;
        public Dictionary<short, byte> EssenceMaxClaims;

        public override GmPacketType Type => GmPacketType.UpdateEssences;

        public override void Read(ByteReader r)
        {
            // The array length is one byte, so at most 255 essences travel in a packet.
            Essences = new Essence[r.ReadByte()];
            for (int i = 0; i < Essences.Length; i++)
            {
                Essence essence = new Essence();
                essence.Read(r);
                Essences[i] = essence;
            }

            EssenceCount = r.ReadByte();

            // A negative Int16 count just skips the loop and yields an empty map. If a key repeats
            // on the wire, only its last value is kept.
            int count = r.ReadInt16();
            EssenceMaxClaims = new Dictionary<short, byte>();
            for (int i = 0; i < count; i++)
            {
                EssenceMaxClaims[r.ReadInt16()] = r.ReadByte();
            }
        }

        public override void Write(ByteWriter w)
        {
            w.Write((byte) Essences.Length);
            foreach (Essence essence in Essences)
                essence.Write(w);

            w.Write(EssenceCount);

            w.Write((short) EssenceMaxClaims.Count);
            foreach (var kvp in EssenceMaxClaims)
            {
                w.Write(kvp.Key);
                w.Write(kvp.Value);
            }
        }
    }
}
