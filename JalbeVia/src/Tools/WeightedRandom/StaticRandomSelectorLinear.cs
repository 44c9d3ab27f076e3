/*
 * Picks items by walking a cumulative weight array linearly. RandomSelectorBuilder uses this
 * variant for arrays shorter than RandomMath.ArrayBreakpoint.
 */
using JalbeVia.Tools.WeightedRandom.Interfaces;
using System;

namespace JalbeVia.Tools.WeightedRandom
{
    public class StaticRandomSelectorLinear<T> : IRandomSelector<T>
    {
        public T SelectRandomItem(float randomValue)
        {
            return items[RandomMath.SelectIndexLinearSearch(CDA, randomValue)];
        }

        public T SelectRandomItem()
        {
            // NextDouble gives a value from 0 up to but not including 1, and each call advances
            // the seeded Random.
            float randomValue = (float)random.NextDouble();
            return items[RandomMath.SelectIndexLinearSearch(CDA, randomValue)];
        }

        private readonly Random random;
        private readonly T[] items;
        private readonly float[] CDA; // Cumulative distribution Array

        public StaticRandomSelectorLinear(T[] items, float[] CDA, int seed)
        {
            this.items = items;
            this.CDA = CDA;
            this.random = new Random(seed);
        }
    }
}
