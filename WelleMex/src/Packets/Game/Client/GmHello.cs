/*
 * Writes and reads the Hello fields in one fixed order: AccessToken, Version, AssetSum, Platform
 * as one byte, LoadId as a 64-bit value, AssetsId, QueueToken and Secret. Read must mirror Write
 * exactly, because nothing in the stream marks where each field begins.
 */
#nullable disable
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.Client
{
    public class GmHello : GmPacket
    {
        public string AccessToken;
        public int AssetSum;
        public GamePlatform Platform;
        public long LoadId;
        public int AssetsId;
        public string QueueToken;
        public string Secret;
        /// <summary>
        /// Default used when Write runs without a Version being set; Read replaces it with the
        /// received value.
        /// </summary>
        public string Version = "5.0.0";

        public override GmPacketType Type => GmPacketType.Hello;

        public override void Write(ByteWriter w)
        {
            w.WriteString8(AccessToken);
            w.WriteString8(Version);
            w.WriteVarint(AssetSum);
            // The enum is narrowed to one byte, and Read casts that byte straight back without
            // checking that it names a defined platform.
            w.Write((byte)Platform);
            w.Write(LoadId);
            w.WriteVarint(AssetsId);
            w.WriteString8(QueueToken);
            w.WriteString8(Secret);
        }

        public override void Read(ByteReader r)
        {
            AccessToken = r.ReadString8();
            Version = r.ReadString8();
            AssetSum = r.ReadVarint();
            Platform = (GamePlatform)r.ReadByte();
            LoadId = r.ReadInt64();
            AssetsId = r.ReadVarint();
            QueueToken = r.ReadString8();
            Secret = r.ReadString8();
        }
    }
}
