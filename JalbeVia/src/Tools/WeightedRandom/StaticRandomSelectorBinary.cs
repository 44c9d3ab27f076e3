/*
 * Picks items by binary search over a cumulative weight array. Values come from its own Random
 * made from the seed, so equal seeds give equal sequences.
 */
using JalbeVia.Tools.WeightedRandom.Interfaces;
using System;

namespace JalbeVia.Tools.WeightedRandom
{
    public class StaticRandomSelectorBinary<T> : IRandomSelector<T>
    {
        public T SelectRandomItem()
        {
            float randomValue = (float)random.NextDouble();
            return items[RandomMath.SelectIndexBinarySearch(CDA, randomValue)];
        }

        /// <summary>
        /// Lets the caller supply the value instead, which leaves the internal Random untouched.
        /// </summary>
        public T SelectRandomItem(float randomValue)
        {
            return items[RandomMath.SelectIndexBinarySearch(CDA, randomValue)];
        }

        private readonly Random random;
        private readonly T[] items;
        private readonly float[] CDA; // Cumulative distribution Array

        public StaticRandomSelectorBinary(T[] items, float[] CDA, int seed)
        {
            this.items = items;
            this.CDA = CDA;
            this.random = new Random(seed);
        }
    }
}
