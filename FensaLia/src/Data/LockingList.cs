using System.Collections.Generic;

namespace FensaLia.Data
{
    /// <summary>
    /// A thread-safe queue of items: other threads Add, and the main thread takes everything added
    /// so far in one go, in the order it was added. Every call holds one lock.
    /// </summary>
    public class LockingList<T>
    {
        private readonly object _lock = new object();
        private readonly List<T> _items = new List<T>();

        public void Add(T value)
        {
            lock (_lock)
                _items.Add(value);
        }

        /// <summary>
        /// Adds every item of the array, in order.
        /// </summary>
        public void Add(T[] values)
        {
            lock (_lock)
                _items.AddRange(values);
        }

        /// <summary>
        /// Removes and returns every item added so far (an empty array when there is none).
        /// </summary>
        public T[] TakeAll()
        {
            lock (_lock)
            {
                if (_items.Count == 0)
                    return System.Array.Empty<T>();
                var items = _items.ToArray();
                _items.Clear();
                return items;
            }
        }

        /// <summary>
        /// Like TakeAll, but returns false (and a null array) when nothing was added.
        /// </summary>
        public bool TryTakeAll(out T[] items)
        {
            lock (_lock)
            {
                if (_items.Count == 0)
                {
                    items = null;
                    return false;
                }
                items = _items.ToArray();
                _items.Clear();
                return true;
            }
        }
    }
}
