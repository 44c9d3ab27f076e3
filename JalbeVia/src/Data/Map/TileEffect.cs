/*
 * Names three tile effect kinds, with None as the default 0.
 */
namespace JalbeVia.Data.Map
{
    public enum TileEffect
    {
        None,
        Sin,
        Linear
    }
}
