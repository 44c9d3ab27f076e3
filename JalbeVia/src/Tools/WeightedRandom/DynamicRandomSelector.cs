using System;
using System.Collections.Generic;
using JalbeVia.Tools.WeightedRandom.Interfaces;

namespace JalbeVia.Tools.WeightedRandom
{
    /// <summary>
    /// Weighted random selector that can be changed after use: Add or Remove items, then Build
    /// again before selecting. Each item is picked with probability weight / total weight.
    /// Build returns this same instance.
    /// </summary>
    public class DynamicRandomSelector<T> : IRandomSelector<T>, IRandomSelectorBuilder<T>
    {
        private Random random;
        private readonly List<T> itemsList;
        private readonly List<float> weightsList;
        private readonly List<float> CDL; // Cumulative distribution List

        /// <summary>
        /// A seed of -1 gives a time-based Random; any other seed repeats the same picks.
        /// </summary>
        public DynamicRandomSelector(int seed = -1, int expectedNumberOfItems = 32)
        {
            random = seed == -1 ? new Random() : new Random(seed);
            itemsList = new List<T>(expectedNumberOfItems);
            weightsList = new List<float>(expectedNumberOfItems);
            CDL = new List<float>(expectedNumberOfItems);
        }

        public DynamicRandomSelector(T[] items, float[] weights) : this()
        {
            for (var i = 0; i < items.Length; i++)
                Add(items[i], weights[i]);
            Build();
        }

        /// <summary>
        /// Number of items added.
        /// </summary>
        public int Count() => itemsList.Count;

        public void Clear()
        {
            itemsList.Clear();
            weightsList.Clear();
            CDL.Clear();
        }

        /// <summary>
        /// Adds an item; it can be picked only after the next Build.
        /// </summary>
        public void Add(T item, float weight)
        {
            itemsList.Add(item);
            weightsList.Add(weight);
        }

        /// <summary>
        /// Removes the first occurrence of the item; Build again before selecting.
        /// </summary>
        public void Remove(T item)
        {
            var index = itemsList.IndexOf(item);
            if (index != -1)
                RemoveAt(index);
        }

        private void RemoveAt(int index)
        {
            itemsList.RemoveAt(index);
            weightsList.RemoveAt(index);
        }

        /// <summary>
        /// Builds the cumulative distribution from the current items. A seed other than -1
        /// restarts the picks from that seed. An empty selector builds; selecting from it throws.
        /// </summary>
        public IRandomSelector<T> Build(int seed = -1)
        {
            CDL.Clear();
            CDL.AddRange(weightsList);
            RandomMath.BuildCumulativeDistribution(CDL);

            if (seed != -1)
                random = new Random(seed);

            return this;
        }

        public T SelectRandomItem()
        {
            var randomValue = (float)random.NextDouble();
            return SelectRandomItem(randomValue);
        }

        /// <summary>
        /// Picks by a given value in [0, 1), so a pick can be repeated.
        /// </summary>
        public T SelectRandomItem(float randomValue)
        {
            var index = CDL.Count < RandomMath.ArrayBreakpoint
                ? RandomMath.SelectIndexLinearSearch(CDL, randomValue)
                : RandomMath.SelectIndexBinarySearch(CDL, randomValue);
            return itemsList[index];
        }
    }
}
