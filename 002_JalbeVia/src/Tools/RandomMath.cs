using System.Collections.Generic;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Cumulative distribution helpers for the weighted random selectors. A cumulative array holds
    /// running weight totals scaled so the last entry is 1; a value in [0, 1) picks the first
    /// entry that is not below it.
    /// </summary>
    public static class RandomMath
    {
        /// <summary>
        /// Below this many items a linear scan is used; from it on, binary search.
        /// </summary>
        public static int ArrayBreakpoint = 16;

        /// <summary>
        /// Turns weights into a cumulative distribution in place. For example weights 1, 1, 2
        /// become 0.25, 0.5, 1. An empty array is left as it is.
        /// </summary>
        public static void BuildCumulativeDistribution(float[] weights)
        {
            var length = weights.Length;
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
        /// Same as the array version, for a list.
        /// </summary>
        public static void BuildCumulativeDistribution(List<float> weights)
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

            weights[length - 1] = 1f;
        }

        /// <summary>
        /// Index of the first entry not below randomValue, scanning from the start.
        /// </summary>
        public static int SelectIndexLinearSearch(float[] cda, float randomValue)
        {
            var i = 0;
            while (i < cda.Length - 1 && randomValue > cda[i])
                i++;
            return i;
        }

        public static int SelectIndexLinearSearch(List<float> cdl, float randomValue)
        {
            var i = 0;
            while (i < cdl.Count - 1 && randomValue > cdl[i])
                i++;
            return i;
        }

        /// <summary>
        /// Index of the first entry not below randomValue, by binary search.
        /// </summary>
        public static int SelectIndexBinarySearch(float[] cda, float randomValue)
        {
            var lo = 0;
            var hi = cda.Length - 1;
            while (lo < hi)
            {
                var mid = lo + ((hi - lo) >> 1);
                if (cda[mid] < randomValue)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
        }

        public static int SelectIndexBinarySearch(List<float> cdl, float randomValue)
        {
            var lo = 0;
            var hi = cdl.Count - 1;
            while (lo < hi)
            {
                var mid = lo + ((hi - lo) >> 1);
                if (cdl[mid] < randomValue)
                    lo = mid + 1;
                else
                    hi = mid;
            }
            return lo;
        }
    }
}
