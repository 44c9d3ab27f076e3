/*
 * A map cell made of a short type, its TileData and a short index.
 */
namespace FensaLia.Darza.Game.Objects;

using JalbeVia.Data.Map;

public struct Tile
{
    public short Type;
    public TileData Data;
    public short Index;
}
