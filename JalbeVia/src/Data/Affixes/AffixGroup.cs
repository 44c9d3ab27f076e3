/*
 * Collects affixes in one flat list and also indexes them by slot type, where each slot entry
 * keeps its own index by tier.
 */
using System.Collections.Generic;

namespace JalbeVia.Data.Affixes
{
    public class AffixGroup
    {
        public string Name;

        public List<AffixData> Affixes = new List<AffixData>();
        public Dictionary<SlotType, AffixSlotType> AffixesBySlot = new Dictionary<SlotType, AffixSlotType>();

        public void AddAffix(AffixData affix)
        {
            Affixes.Add(affix);

            // A slot entry is created the first time its slot type is seen. Adding the same affix
            // twice lists it twice.
            if (!AffixesBySlot.TryGetValue(affix.SlotType, out AffixSlotType s))
                s = new AffixSlotType();

            s.AddAffixTier(affix);

            AffixesBySlot[affix.SlotType] = s;
        }
    }
}
