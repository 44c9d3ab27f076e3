using System;
using System.Collections.Generic;

// Stand-in for the PoolSharp library (Pool<T>), not the library itself: PoolSharp is not served
// here, so this holds only the members the client calls, doing the real pooling.
namespace PoolSharp
{
    /// <summary>
    /// A thread-safe pool of reusable instances run by a PoolPolicy&lt;T&gt;: Take reuses a kept
    /// instance (or makes one with the policy's factory), Add keeps an instance for reuse up to the
    /// policy's maximum size. ReinitializeObject runs on Add or on Take, as the policy says.
    /// </summary>
    public class Pool<T> : IPool<T>
    {
        private readonly PoolPolicy<T> _policy;
        private readonly Stack<T> _items = new Stack<T>();
        private readonly object _lock = new object();

        public Pool(PoolPolicy<T> poolPolicy)
        {
            if (poolPolicy == null)
                throw new ArgumentNullException(nameof(poolPolicy));
            if (poolPolicy.Factory == null)
                throw new ArgumentException("The pool policy has no factory.", nameof(poolPolicy));
            _policy = poolPolicy;
        }

        public PoolPolicy<T> PoolPolicy => _policy;

        public T Take()
        {
            T value;
            bool taken;
            lock (_lock)
            {
                taken = _items.Count > 0;
                value = taken ? _items.Pop() : default(T);
            }

            if (!taken)
                return _policy.Factory(this);

            if (_policy.InitializationPolicy == PooledItemInitialization.Take)
                _policy.ReinitializeObject?.Invoke(value);
            return value;
        }

        public void Add(T value)
        {
            if (_policy.InitializationPolicy == PooledItemInitialization.Return)
                _policy.ReinitializeObject?.Invoke(value);

            lock (_lock)
            {
                if (_items.Count < _policy.MaximumPoolSize)
                {
                    _items.Push(value);
                    return;
                }
            }

            // The pool is full: the instance is not kept.
            (value as IDisposable)?.Dispose();
        }
    }
}
