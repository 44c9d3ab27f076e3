/*
 * The three kinds of map object: tile, object and region, valued 0 to 2.
 */
namespace FensaLia.Darza.MapMaker;

public enum MapObjectType
{
    Tile,
    Object,
    Region
}
