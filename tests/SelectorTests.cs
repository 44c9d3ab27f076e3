/*
 * Checks the weighted random selectors. A pick given a value from 0 to 1 should land on the item
 * whose share of the total weight covers that value, a seeded build should repeat its picks, and a
 * removed item should no longer come up. DynamicRandomSelector is filled by its constructor or by
 * Add and Remove, and is built before any pick is made.
 */
using System.Linq;
using JalbeVia.Tools.WeightedRandom;
using Xunit;

namespace Tests
{
    public class SelectorTests
    {
        [Fact]
        public void DynamicSelectorPicksByWeight()
        {
            var selector = new DynamicRandomSelector<string>(new[] { "rare", "common" }, new[] { 1f, 3f });

            // Weights 1 and 3 give "rare" the first quarter: 0.2 falls inside it and 0.3 falls
            // past it.
            Assert.Equal("rare", selector.SelectRandomItem(0.2f));
            Assert.Equal("common", selector.SelectRandomItem(0.3f));
            Assert.Equal("common", selector.SelectRandomItem(0.99f));
        }

        [Fact]
        public void SeededSelectorRepeatsItsPicksAndKeepsTheOdds()
        {
            var selector = new DynamicRandomSelector<int>(42);
            selector.Add(0, 1);
            selector.Add(1, 9);
            selector.Build();
            var first = Enumerable.Range(0, 2000).Select(_ => selector.SelectRandomItem()).ToArray();
            // Rebuilding with the same seed of 42 restarts the same sequence, so both 2000-pick
            // runs must match.
            selector.Build(42);
            var second = Enumerable.Range(0, 2000).Select(_ => selector.SelectRandomItem()).ToArray();

            Assert.Equal(first, second);
            // A weight of 9 out of 10 predicts about 1800 ones; the range allows 100 either way.
            Assert.InRange(first.Count(i => i == 1), 1700, 1900);
        }

        [Fact]
        public void RemovedItemIsNoLongerPicked()
        {
            var selector = new DynamicRandomSelector<string>(new[] { "a", "b" }, new[] { 1f, 1f });
            selector.Remove("a");
            selector.Build();

            // With "a" gone, even 0, the lowest value, must land on "b".
            Assert.Equal("b", selector.SelectRandomItem(0f));
        }

        [Fact]
        public void LargeSelectorPicksByWeightWithBinarySearch()
        {
            var items = Enumerable.Range(0, 40).ToArray();
            var weights = items.Select(i => (float)(i % 3 + 1)).ToArray();
            var selector = RandomSelectorBuilder<int>.Build(items, weights);

            // 0 and 1 are the two ends of the range, so they pick the first item and the last.
            Assert.Equal(0, selector.SelectRandomItem(0f));
            Assert.Equal(39, selector.SelectRandomItem(1f));
            // Items 0 and 1 weigh 1 and 2, so 2.5 parts of the total fall on item 1.
            Assert.Equal(1, selector.SelectRandomItem(2.5f / weights.Sum()));
        }
    }
}
