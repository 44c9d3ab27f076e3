/*
 * Sends a batch of map tiles: a varint count, then for each tile its Type, X and Y as varints and
 * its Width and Height as single bytes.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Maps;
using JalbeVia.Tools;

namespace WelleMex.Packets.Game.GameServer
{
    public class GmTiles : GmPacket
    {
        public MapElement[] Tiles;
        public override GmPacketType Type => GmPacketType.Tiles;

        public override void Write(ByteWriter w)
        {
            w.WriteVarint(Tiles.Length);
            for (int i = 0; i < Tiles.Length; i++)
            {
                MapElement tile = Tiles[i];
                w.WriteVarint(tile.Type);
                w.WriteVarint(tile.X);
                w.WriteVarint(tile.Y);
                // Read takes each dimension back as one byte, so Width and Height must each fit in
                // 0–255 to round-trip.
                w.Write(tile.Width);
                w.Write(tile.Height);
            }
        }

        public override void Read(ByteReader r)
        {
            int tileCount = r.ReadVarint();
            // A negative varint count is rejected before any tile is built.
            if (tileCount < 0) throw new OverflowException();
            List<MapElement> tiles = new List<MapElement>();
            for (int i = 0; i < tileCount; i++)
            {
                // Type, X and Y are read as int and narrowed to short, so the writer's values must
                // fit in short range to come back unchanged.
                MapElement tile = new MapElement
                {
                    Type = (short) r.ReadVarint(),
                    X = (short) r.ReadVarint(), 
                    Y = (short) r.ReadVarint(),
                    Width = r.ReadByte(),
                    Height = r.ReadByte()
                };
                tiles.Add(tile);
            }
            Tiles = tiles.ToArray();
        }
    }
}
