/*
 * Attainment class that only declares its kind, adding no fields beyond the base.
 */
using JalbeVia.Tools;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Item
{
    public class ItemCraftShiny : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemCraftShiny;
    }
}
