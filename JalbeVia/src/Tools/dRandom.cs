using System;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Shared random source. Each thread has its own generator, so calls need no lock; SetSeed
    /// makes the calling thread's sequence repeatable (the same seed gives the same draws).
    /// </summary>
    public static class dRandom
    {
        [ThreadStatic] private static Random _random;

        private static Random Random => _random ??= new Random();

        /// <summary>
        /// Restarts the calling thread's sequence from the given seed.
        /// </summary>
        public static void SetSeed(int seed)
        {
            _random = new Random(seed);
        }

        /// <summary>
        /// A non-negative int below int.MaxValue.
        /// </summary>
        public static int Next() => Random.Next();

        /// <summary>
        /// 0 up to, but not including, max.
        /// </summary>
        public static int Next(int max) => Random.Next(max);

        /// <summary>
        /// min up to, but not including, max.
        /// </summary>
        public static int Next(int min, int max) => Random.Next(min, max);

        /// <summary>
        /// 0 up to, but not including, 1.
        /// </summary>
        public static double NextDouble() => Random.NextDouble();

        /// <summary>
        /// min up to, but not including, max.
        /// </summary>
        public static double NextDouble(double min, double max) => min + Random.NextDouble() * (max - min);

        /// <summary>
        /// 0 up to, but not including, 1.
        /// </summary>
        public static float NextFloat() => (float)Random.NextDouble();

        /// <summary>
        /// min up to, but not including, max.
        /// </summary>
        public static float NextFloat(float min, float max) => min + (float)Random.NextDouble() * (max - min);

        /// <summary>
        /// True or false, each half of the time.
        /// </summary>
        public static bool NextBool() => Random.Next(2) == 0;

        /// <summary>
        /// -1 or 1, each half of the time.
        /// </summary>
        public static int NextSign() => Random.Next(2) == 0 ? -1 : 1;

        /// <summary>
        /// -1 or 1, each half of the time; the same draw as NextSign.
        /// </summary>
        public static int Polarity() => NextSign();

        /// <summary>
        /// A value from -range up to, but not including, range.
        /// </summary>
        public static double Offset(double range) => (Random.NextDouble() * 2 - 1) * range;
    }
}
