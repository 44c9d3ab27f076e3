/*
 * Collects items with weights, then hands out a selector seeded from its own Random or from a
 * given seed. Small sets get a linear-search selector and larger ones a binary-search one. The
 * static Build overloads share one builder instance and clear it before each use.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Tools.WeightedRandom.Interfaces;

namespace JalbeVia.Tools.WeightedRandom
{
    public class RandomSelectorBuilder<T> : IRandomSelectorBuilder<T>
    {
        private static readonly RandomSelectorBuilder<T> _staticBuilder = new RandomSelectorBuilder<T>();

        private readonly Random random;
        private readonly List<T> itemBuffer;
        private readonly List<float> weightBuffer;

        public IRandomSelector<T> Build(int seed = -1)
        {
            // Copies the buffers and then clears them. This lets the builder be reused and keeps
            // later Adds from changing a selector already built.
            var items = itemBuffer.ToArray();
            var weights = weightBuffer.ToArray();

            itemBuffer.Clear();
            weightBuffer.Clear();

            // The return value is unused and weights is passed on as the cumulative array, so the
            // call works on the array itself.
            RandomMath.BuildCumulativeDistribution(weights);

            // An explicit seed of -1 therefore cannot be chosen; it always means a random seed.
            if (seed == -1)
                seed = random.Next();

            if (weights.Length < RandomMath.ArrayBreakpoint)
            {
                return new StaticRandomSelectorLinear<T>(items, weights, seed);
            }

            return new StaticRandomSelectorBinary<T>(items, weights, seed);
        }

        public RandomSelectorBuilder()
        {
            random = new Random();
            itemBuffer = new List<T>();
            weightBuffer = new List<float>();
        }

        public void Add(T item, float weight)
        {
            // A zero-weight item is dropped together with its weight, which keeps both buffers
            // aligned by index.
            if (weight == 0)
                return;

            itemBuffer.Add(item);
            weightBuffer.Add(weight);
        }

        public static IRandomSelector<T> Build(T[] itemsArray, float[] weightsArray)
        {
            _staticBuilder.Clear();

            // Reads weightsArray by item index, so it needs at least as many entries as
            // itemsArray.
            for (int i = 0; i < itemsArray.Length; i++)
            {
                _staticBuilder.Add(itemsArray[i], weightsArray[i]);
            }

            return _staticBuilder.Build();
        }

        public static IRandomSelector<T> Build(List<T> itemsList, List<float> weightsList)
        {
            _staticBuilder.Clear();

            for (int i = 0; i < itemsList.Count; i++)
            {
                _staticBuilder.Add(itemsList[i], weightsList[i]);
            }
            return _staticBuilder.Build();
        }

        private void Clear()
        {
            itemBuffer.Clear();
            weightBuffer.Clear();
        }
    }
}
