/*
 * Lets a holder hand out its projectile descriptions by index.
 */
namespace JalbeVia.Data
{
    public interface IProjectileHolder
    {
        ProjDesc GetProjectile(int index);
    }
}
