/*
 * Attainment class that only declares its kind, adding no fields or parsing.
 */
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Item
{
    public class ItemLootFromEveryEvent : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemLootFromEveryEvent;
    }
}
