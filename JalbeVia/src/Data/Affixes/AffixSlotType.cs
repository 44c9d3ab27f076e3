/*
 * Gathers the affixes of one slot type and files them again by tier, creating an AffixTier the
 * first time a tier number is seen. The index keys come straight from each affix's Tier field.
 */
using JalbeVia.Tools.WeightedRandom;
using System.Collections.Generic;

namespace JalbeVia.Data.Affixes
{
    public class AffixSlotType
    {
        public SlotType SlotType;

        public Dictionary<short, AffixTier> AffixTiers = new Dictionary<short, AffixTier>();
        public List<AffixData> Affixes = new List<AffixData>();
        public DynamicRandomSelector<AffixData> Selector = new DynamicRandomSelector<AffixData>();

        public void AddAffixTier(AffixData affix)
        {
            // Overwritten on every add, so it holds the last affix's slot. AffixGroup passes only
            // affixes of one slot to each instance.
            SlotType = affix.SlotType;
            Affixes.Add(affix);

            // Tiers are created on demand.
            if (!AffixTiers.TryGetValue(affix.Tier, out AffixTier t))
                t = new AffixTier();

            t.AddAffix(affix);

            AffixTiers[affix.Tier] = t;
        }

    }
}
