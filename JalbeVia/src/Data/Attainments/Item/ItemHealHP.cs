/*
 * Attainment class that declares its kind and keeps the base parsing unchanged.
 */
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Item
{
    public class ItemHealHP : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemHealHP;
    }
}
