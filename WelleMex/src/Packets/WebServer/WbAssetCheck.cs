/*
 * Web-server packet that carries two int32 checksums, a version string and a desktop flag. Write
 * and Read handle these fields in the same order and must be changed together.
 */
using JalbeVia.Tools;
using System;

namespace WelleMex.Packets.WebServer {
    public class WbAssetCheck : WbPacket {
        public int XmlSum;
        public int AssetSum;
        /// <summary>
        /// Defaults to the same string as GameNetworkingConstants.Game_Version.
        /// </summary>
        public String GameVersion = "5.0.0";
        public bool Desktop; //True: Destkop // False: Mobile

        public override WbPacketType Type => WbPacketType.AssetCheck;

        public override void Write(ByteWriter w) {
            w.Write(XmlSum);
            w.Write(AssetSum);
            w.WriteString8(GameVersion);
            w.Write(Desktop);
        }

        public override void Read(ByteReader r) {
            XmlSum = r.ReadInt32();
            AssetSum = r.ReadInt32();
            GameVersion = r.ReadString8();
            Desktop = r.ReadBool();
        }
    }
}
