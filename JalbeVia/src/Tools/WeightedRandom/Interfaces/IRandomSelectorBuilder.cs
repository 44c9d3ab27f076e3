/*
 * Builds a selector. Callers that omit the seed pass -1.
 */
namespace JalbeVia.Tools.WeightedRandom.Interfaces
{
    public interface IRandomSelectorBuilder<T>
    {
        IRandomSelector<T> Build(int seed = -1);
    }
}
