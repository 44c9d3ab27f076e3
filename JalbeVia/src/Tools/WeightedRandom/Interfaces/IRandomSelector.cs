/*
 * Picks an item, either on its own or from a supplied float.
 */
namespace JalbeVia.Tools.WeightedRandom.Interfaces
{
    public interface IRandomSelector<T>
    {
        T SelectRandomItem();
        T SelectRandomItem(float randomValue);
    }
}
