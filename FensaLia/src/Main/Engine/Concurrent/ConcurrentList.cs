/*
 * Wraps a List<T> so that each member except Count does its work while holding one lock object,
 * and keeps a cached array snapshot that is rebuilt only after a change. Each locked mutating
 * member sets dataChanged inside the lock. The Array getter checks that flag to decide whether to
 * copy the list again, so readers that poll Array often pay for a copy only once per batch of
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Main.Engine.Concurrent
{
    public class ConcurrentList<T>
    {
        private List<T> _list = new List<T>();
        private object _sync = new object();

        /// <summary>
        /// Reads go through Get, so they take the same lock as writers; an index outside 0..Count-1
        /// throws as List&lt;T&gt; does.
        /// </summary>
        public T this[int index]
        {
            get
            {
                return this.Get(index);
            }
            set
            {
                lock (_sync)
                {
                    dataChanged = true;
                    _list[index] = value;
                }
            }
        }
        public void Sort(Comparison<T> comparison)
        {
            lock (_sync)
            {
                dataChanged = true;
                _list.Sort(comparison);
            }
        }
        public void Clear()
        {
            lock (_sync)
            {
                dataChanged = true;
                _list.Clear();
            }
        }
        public T Get(int i)
        {
            lock (_sync)
            {
                return _list[i];
            }
        }

        public void Insert(int index, T value)
        {
            if (_ignore)
            {
                dataChanged = true;
                _list.Insert(index, value);
                return;
            }
            lock (_sync)
            {
                dataChanged = true;
                _list.Insert(index, value);
            }
        }

        /// <summary>
        /// Reads and removes the item in one locked step, so no other thread can shift the list
        /// between the read and the removal; the removed item is returned.
        /// </summary>
        public T RemoveAt(int index)
        {
            lock (_sync)
            {
                dataChanged = true;
                var item = _list[index];
                _list.RemoveAt(index);
                return item;
            }
        }

        public void Add(T[] values)
        {
            lock (_sync)
            {
                dataChanged = true;
                _list.AddRange(values);
            }
        }

        public void Add(T value)
        {
            if (_ignore)
            {
                dataChanged = true;
                _list.Add(value);
                return;
            }
            lock (_sync)
            {
                dataChanged = true;
                _list.Add(value);
            }
        }

        /// <summary>
        /// Removing a value that is not present leaves the list unchanged but still marks it
        /// changed, so the next Array call copies again.
        /// </summary>
        public void Remove(T value)
        {
            lock (_sync)
            {
                dataChanged = true;
                _list.Remove(value);
            }
        }

        public bool Contains(T value)
        {
            bool result;
            lock (_sync)
            {
                result = _list.Contains(value);
            }
            return result;
        }

        public int IndexOf(T value)
        {
            lock (_sync)
                return _list.IndexOf(value);
        }

        /// <summary>
        /// Copies the items into other while holding this list's lock; other itself is not locked
        /// here.
        /// </summary>
        public void AddTo(List<T> other)
        {
            lock (_sync)
            {
                other.AddRange(_list);
            }
        }

        /// <summary>
        /// Last snapshot handed out by Array; it starts as an empty array with dataChanged false,
        /// which matches the empty list, so Array never returns null.
        /// </summary>
        private T[] lastArray = new T[0];
        private bool _ignore;
        private bool dataChanged = false;

        /// <summary>
        /// While nothing has changed, every call returns the same array instance, so all callers
        /// share it; e.g. after Add(x) the next call builds a new array, and later calls reuse it
        /// until the next change.
        /// </summary>
        public T[] Array
        {
            get
            {
                lock (_sync)
                {
                    if (dataChanged == false)
                    {
                        return lastArray;
                    }
                    else
                    {
                        lastArray = _list.ToArray();
                        dataChanged = false;
                        return lastArray;
                    }
                }
            }
        }

        /// <summary>
        /// Copies and empties the list under a single lock, so an item added by another thread
        /// lands either in the returned array or in the emptied list and is never lost between the
        /// two steps.
        /// </summary>
        public T[] ArrayAndClear()
        {
            lock (_sync)
            {
                var tempArray = _list.ToArray();
                _list.Clear();
                dataChanged = true;
                return tempArray;
            }
        }

        public int Count
        {
            get
            {
                return _list.Count;
            }
        }
    }
}
