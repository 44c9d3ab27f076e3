/*
 * Answers an asset check with two update flags and a version string, written and read in that
 * order.
 */
using System;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbAssetCheckResp : WbPacket
    {
        /// <summary>
        /// With these defaults, a freshly built response reports no XML or asset update and carries
        /// the version string shown.
        /// </summary>
        public bool UpdateXmls = false;
        public bool UpdateAssets = false;
        public string GameVersion = "5.0.0";

        public override WbPacketType Type
        {
            get { return WbPacketType.AssetCheckResp; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(UpdateXmls);
            w.Write(UpdateAssets);
            w.WriteString8(GameVersion);
        }

        public override void Read(ByteReader r)
        {
            UpdateXmls = r.ReadBool();
            UpdateAssets = r.ReadBool();
            GameVersion = r.ReadString8();
        }
    }
}
