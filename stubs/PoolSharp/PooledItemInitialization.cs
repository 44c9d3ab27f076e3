// Stand-in for the PoolSharp library (PooledItemInitialization), not the library itself:
// PoolSharp is not served here, so this holds only what the client uses.
namespace PoolSharp
{
    /// <summary>
    /// When a pool runs the policy's ReinitializeObject on an instance.
    /// </summary>
    public enum PooledItemInitialization
    {
        /// <summary>
        /// When the instance is given back with Add.
        /// </summary>
        Return,
        /// <summary>
        /// When the instance is handed out again by Take.
        /// </summary>
        Take,
    }
}
