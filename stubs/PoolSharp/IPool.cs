// Stand-in for the PoolSharp library (IPool<T>), not the library itself: PoolSharp is not served
// here, so this holds only the members the client calls.
namespace PoolSharp
{
    /// <summary>
    /// A store of reusable instances: Take hands one out (making a new one when the store is
    /// empty), Add gives one back for later reuse.
    /// </summary>
    public interface IPool<T>
    {
        /// <summary>
        /// Returns an instance from the pool, or a new one from the policy's factory when the pool
        /// is empty.
        /// </summary>
        T Take();

        /// <summary>
        /// Gives an instance back to the pool; it is dropped when the pool is already full.
        /// </summary>
        void Add(T value);
    }
}
