/*
 * Delivers changed assets and the names of assets to remove. The layout is an int set id, then a
 * counted list of assets, each with name, version, XML flag and length-prefixed file bytes, then a
 * counted list of removed names. Read mirrors Write's order field by field.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Tools;

namespace WelleMex.Packets.WebServer
{
    public class WbUpdateAssetsResp : WbPacket
    {
        public int AssetsId;
        public Asset[] Assets;
        public string[] Removed;

        public override WbPacketType Type
        {
            get { return WbPacketType.UpdateAssetsResp; }
        }

        public override void Write(ByteWriter w)
        {
            w.Write(AssetsId);

            w.Write(Assets.Length);
            foreach (Asset asset in Assets)
            {
                w.WriteString8(asset.Name);
                w.Write(asset.Version);
                w.Write(asset.IsXml);
                // The byte length comes before the data so Read knows how many bytes belong to
                // this file.
                w.Write(asset.File.Length);
                w.Write(asset.File);
            }

            w.Write(Removed.Length);
            foreach (string remove in Removed)
            {
                w.WriteString8(remove);
            }
        }

        public override void Read(ByteReader r)
        {
            AssetsId = r.ReadInt32();

            int assetCount = r.ReadInt32();
            var assets = new List<Asset>();
            for (int i = 0; i < assetCount; i++)
            {
                // Initializer members run in written order, matching Write; for File the inner
                // ReadInt32 runs first, so a length of 3 reads exactly the next three bytes.
                assets.Add(new Asset()
                {
                    Name = r.ReadString8(),
                    Version = r.ReadInt32(),
                    IsXml = r.ReadBool(),
                    File = r.ReadBytes(r.ReadInt32())
                });
            }
            Assets = assets.ToArray();

            // Removed names follow only after every asset's bytes have been consumed.
            int removedCount = r.ReadInt32();
            var removed = new List<string>();
            for (int i = 0; i < removedCount; i++)
                removed.Add(r.ReadString8());
            Removed = removed.ToArray();
        }
    }

    public struct Asset
    {
        public string Name { get; set; }
        public int Version { get; set; }
        public bool IsXml { get; set; }
        public byte[] File { get; set; }
    }
}
