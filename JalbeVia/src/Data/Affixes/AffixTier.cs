/*
 * Lists the affixes of one tier. AddAffix copies each affix's Tier into Tier, so the field holds
 * the last one added.
 */
using System.Collections.Generic;

namespace JalbeVia.Data.Affixes
{
    public class AffixTier
    {
        public short Tier;

        public List<AffixData> Affixes = new List<AffixData>();

        public void AddAffix(AffixData affix)
        {
            Tier = affix.Tier;
            Affixes.Add(affix);
        }
    }
}
