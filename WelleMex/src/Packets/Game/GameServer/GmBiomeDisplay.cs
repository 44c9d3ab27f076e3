/*
 * Sends a biome name and a levels string as two String8 values, in the same order for reading and
 * writing.
 */
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmBiomeDisplay : GmPacket
    {
        public override GmPacketType Type { get { return GmPacketType.BiomeDisplay; } }

        public string Biome;
        public string Levels;

        public override void Read(ByteReader r)
        {
            Biome = r.ReadString8();
            Levels = r.ReadString8();
        }

        public override void Write(ByteWriter w)
        {
            w.WriteString8(Biome);
            w.WriteString8(Levels);
        }
    }
}
