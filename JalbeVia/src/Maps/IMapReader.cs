/*
 * Exposes a map's size, its tile grid, its object and region lists, and two further elements, TL
 * and BR.
 */
namespace JalbeVia.Maps
{
    public interface IMapReader
    {
        int GetWidth();
        int GetHeight();

        MapElement[,] GetTiles();
        MapElement[] GetObjects();
        MapElement[] GetRegions();

        MapElement TL { get; }
        MapElement BR { get; }
    }
}
