/*
 * Sends the client's known asset versions in two sections, XML first and then images, each written
 * as a count followed by name and short version pairs.
 */
using FensaLia.Networking.Packets.Utils;
using System.Collections.Generic;

namespace FensaLia.Networking.Packets.Clients
{
    public class AssetVersionsPacket : Packet
    {
        public Dictionary<string, short> XmlVersions = new Dictionary<string, short>();
        public Dictionary<string, short> ImageVersions = new Dictionary<string, short>();

        public override PacketType Type { get { return PacketType.ASSETVERSIONS; } }

        public override void Write(PacketWriter w)
        {
            // The count is written as an int before its entries.
            w.Write(XmlVersions.Count);
            foreach (var data in XmlVersions)
            {
                w.Write(data.Key);
                w.Write(data.Value);
            }

            w.Write(ImageVersions.Count);
            foreach (var data in ImageVersions)
            {
                w.Write(data.Key);
                w.Write(data.Value);
            }
        }
    }
}
