/*
 * Names four projectile path kinds, 0 to 3, with Linear the default.
 */
namespace JalbeVia.Data
{
    public enum ProjectilePath
    {
        Linear,
        Sin,
        Csin,
        Bomb
    }
}
