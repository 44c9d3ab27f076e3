using System;

// Stand-in for the PoolSharp library (PoolPolicy<T>), not the library itself: PoolSharp is not
// served here, so this holds only the members the client sets.
namespace PoolSharp
{
    /// <summary>
    /// How a Pool&lt;T&gt; makes, resets and caps its instances.
    /// </summary>
    public class PoolPolicy<T>
    {
        /// <summary>
        /// Makes a new instance when Take finds the pool empty; it is given the pool asking.
        /// </summary>
        public Func<IPool<T>, T> Factory { get; set; }

        /// <summary>
        /// Puts an instance back to its reusable state; run on Add or on Take, as
        /// InitializationPolicy says. May be null.
        /// </summary>
        public Action<T> ReinitializeObject { get; set; }

        /// <summary>
        /// When ReinitializeObject runs.
        /// </summary>
        public PooledItemInitialization InitializationPolicy { get; set; }

        /// <summary>
        /// The most instances the pool keeps; instances added beyond it are dropped.
        /// </summary>
        public int MaximumPoolSize { get; set; }
    }
}
