/*
 * Attainment with no settings of its own; it only reports EnemyKill.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using DarzaInternalNet.Attainments;

    public class EnemyKill : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.EnemyKill;
    }
}
