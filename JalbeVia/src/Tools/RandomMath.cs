using System.Collections.Generic;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Cumulative distribution helpers for the weighted random selectors, for arrays and lists
    /// alike. A cumulative distribution holds running weight totals scaled so the last entry is 1;
    /// a value in [0, 1) picks the first entry that is not below it.
    /// </summary>
    public static class RandomMath
    {
        /// <summary>
        /// Below this many items a linear scan is used; from it on, binary search.
        /// </summary>
        public static int ArrayBreakpoint = 16;

        /// <summary>
        /// Turns weights into a cumulative distribution in place. For example weights 1, 1, 2
        /// become 0.25, 0.5, 1. An empty one is left as it is.
        /// </summary>
        public static void BuildCumulativeDistribution(IList<float> weights)
        {
            var length = weights.Count;
            if (length == 0)
                return;

            double sum = 0;
            for (var i = 0; i < length; i++)
                sum += weights[i];

            var k = 1d / sum;
            sum = 0;
            for (var i = 0; i < length; i++)
            {
                sum += weights[i] * k;
                weights[i] = (float)sum;
            }

            // Rounding can leave the last total just under 1.
            weights[length - 1] = 1f;
        }

        /// <summary>
        /// Index of the first entry not below randomValue, scanning from the start.
        /// </summary>
        public static int SelectIndexLinearSearch(IList<float> cumulative, float randomValue)
        {
            var i = 0;
            while (i < cumulative.Count - 1 && randomValue > cumulative[i])
                i++;
            return i;
        }

        /// <summary>
        /// Index of the first entry not below randomValue, by binary search.
        /// </summary>
        public static int SelectIndexBinarySearch(IList<float> cumulative, float randomValue)
        {
            var lo = 0;
            var hi = cumulative.Count - 1;
            while (lo < hi)
            {
                var mid = lo + ((hi - lo) >> 1);
                if (cumulative[mid] < randomValue)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
        }
    }
}
