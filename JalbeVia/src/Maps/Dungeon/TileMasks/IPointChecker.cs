/*
 * Answers whether the point at double coordinates x, y holds a value.
 */
namespace JalbeVia.Maps.Dungeon.TileMasks
{
    public interface IPointChecker
    {
        bool HasValue(double x, double y);
    }
}
