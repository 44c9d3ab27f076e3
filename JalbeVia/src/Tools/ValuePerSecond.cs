/*
 * Keeps values that expire after a set time and caches their sum and mean. Add appends a value
 * and, at most once per 100 ms of client time, refreshes the cache. Update counts expiry times
 * down and drops items that reach zero.
 */
using System.Collections.Generic;

namespace JalbeVia.Tools
{
    public class ValuePerSecond
    {
        private List<PoolItem> _items { get; set; } = new List<PoolItem>();
        private float _currentTotal = 0;
        private float _currentAverage = 0;
        private int _timeSinceLastAverageMs = 0;

        public void Add(float value, float expireTime, int clientTime)
        {
            var item = new PoolItem
            {
                Value = value,
                ExpireTime = expireTime
            };

            _items.Add(item);

            // Calculate the average on the fly
            var total = 0f;
            foreach (var i in _items)
                total += i.Value;

            // Limit calculation of the average to run on intevals of only a 100ms
            if (total > 0 && clientTime - _timeSinceLastAverageMs > 100)
            {
                _timeSinceLastAverageMs = clientTime;
                _currentTotal = total;
                _currentAverage = total / _items.Count;
            }
        }

        public void Update(float dt)
        {
            for (int i = 0; i < _items.Count; i++)
            {
                var entry = _items[i];

                // The change persists because PoolItem is a class, so it lands on the stored item.
                entry.ExpireTime -= dt;

                if (entry.ExpireTime <= 0)
                {
                    _items.RemoveAt(i);
                    // Steps back so the item shifted into slot i is not skipped.
                    i--;
                }
            }
        }

        public float GetTotal()
        {
            return _currentTotal;
        }

        public float GetAverage()
        {
            return _currentAverage;
        }
    }

    public class PoolItem
    {
        public float Value { get; set; }
        public float ExpireTime { get; set; }
    }
}
