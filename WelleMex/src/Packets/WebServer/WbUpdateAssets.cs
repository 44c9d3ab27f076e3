/*
 * Sends the asset versions a client holds: an int count, then a String8 name and an int version
 * for each, rebuilt on Read into a dictionary keyed by name.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbUpdateAssets : WbPacket
    {
        public Dictionary<string, AssetVersion> Assets;

        public override WbPacketType Type
        {
            get { return WbPacketType.UpdateAssets; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(Assets.Count);
            // Only the values are written, so the dictionary keys never travel; Read rekeys each
            // entry by its Name.
            foreach (AssetVersion asset in Assets.Values)
            {
                w.WriteString8(asset.Name);
                w.Write(asset.Version);
            }
        }

        public override void Read(ByteReader r)
        {
            Assets = new Dictionary<string, AssetVersion>();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // Initializer members are evaluated top to bottom, which keeps the name read
                // before the version, as Write emits them.
                AssetVersion version = new AssetVersion()
                {
                    Name = r.ReadString8(),
                    Version = r.ReadInt32()
                };

                // A repeated name overwrites the earlier entry, so the dictionary can end up
                // smaller than count.
                Assets[version.Name] = version;
            }
        }
    }

    public struct AssetVersion
    {
        public string Name { get; set; }
        public int Version { get; set; }
    }
}
