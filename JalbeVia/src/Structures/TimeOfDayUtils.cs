/*
 * Numbers ten periods of the day as separate bits. It also declares an interface for objects that
 * report the current period with a time and a colour.
 */
using System;

namespace JalbeVia.Structures
{
    [Flags]
    public enum TimeOfDay
    {
        /// <summary>
        /// Each period is its own bit, so a mask such as Dawn | Sunrise (12) can cover several
        /// periods. No member is 0, so 0 means no period.
        /// </summary>
        Midnight        = 0b0000_0000_0000_0001,
        LateNight       = 0b0000_0000_0000_0010,
        Dawn            = 0b0000_0000_0000_0100,
        Sunrise         = 0b0000_0000_0000_1000,
        Morning         = 0b0000_0000_0001_0000,
        Noon            = 0b0000_0000_0010_0000,
        Afternoon       = 0b0000_0000_0100_0000,
        Sunset          = 0b0000_0000_1000_0000,
        Dusk            = 0b0000_0001_0000_0000,
        Night           = 0b0000_0010_0000_0000,
    }

    public interface ITimeOfDay
    {
        TimeOfDay TimeOfDay { get; }
        float Time { get; }
        int Color { get; }
    }
}
