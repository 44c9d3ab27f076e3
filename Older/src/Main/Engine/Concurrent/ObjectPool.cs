using System.Collections.Concurrent;

namespace FensaLia.Main.Engine.Concurrent
{
    /// <summary>
    /// Objects kept for reuse, put back and taken again from any thread.
    /// </summary>
    public class ObjectPool<T> : ConcurrentBag<T>
    {
    }
}
