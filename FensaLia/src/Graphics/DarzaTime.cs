using System;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace FensaLia.Graphics
{
    /// <summary>
    /// The world's clock for the day/night cycle. RealTime is the server's clock in real seconds
    /// (negative when the map has no time of day); one game day of 24 hours passes in one real
    /// hour, and Time is the game second of the current day (-1 when there is no time). The
    /// ambient light colour follows the hour.
    /// </summary>
    public class DarzaTime : ITimeOfDay
    {
        public const float Day_Length = 24 * 60 * 60;
        /// <summary>
        /// Game seconds that pass per real second: a game day lasts one real hour.
        /// </summary>
        public const float Game_Seconds_Per_Real_Second = 24f;
        /// <summary>
        /// In The Beyond, the clock is the player's depth: each this many tiles further south moves
        /// it one hour on from noon.
        /// </summary>
        public const float Beyond_Tiles_Per_Hour = 32f;

        /// <summary>
        /// Ambient light by hour; colours between two entries are blended.
        /// </summary>
        private static readonly (float Hour, int Color)[] Light_Keys =
        {
            (0f, 0x1E2440),
            (4f, 0x1E2440),
            (5f, 0x4A4A70),
            (6f, 0xC08070),
            (8f, 0xF0E8E0),
            (12f, 0xFFFFFF),
            (16f, 0xFFF4E0),
            (18f, 0xE09060),
            (19f, 0x6A5080),
            (20f, 0x303858),
            (24f, 0x1E2440),
        };

        /// <summary>
        /// Whether the current map runs the day/night cycle.
        /// </summary>
        public bool DayNightCycle;

        /// <summary>
        /// The server's clock in real seconds; negative means no time of day.
        /// </summary>
        public float RealTime;

        public DarzaTime(float realTime)
        {
            RealTime = realTime;
        }

        /// <summary>
        /// The game second of the current day, 0 to Day_Length, or -1 when there is no time.
        /// </summary>
        public float Time
        {
            get
            {
                if (RealTime < 0)
                    return -1;
                return RealTime * Game_Seconds_Per_Real_Second % Day_Length;
            }
        }

        public TimeOfDay TimeOfDay => GetTimeOfDay(Time);

        public int Color => GetColor();

        /// <summary>
        /// Moves the clock on by elapsed real seconds; timeOfDayChanged tells whether that crossed
        /// into another time-of-day band. A clock with no time stays as it is.
        /// </summary>
        public void Update(float elapsedSec, out bool timeOfDayChanged)
        {
            timeOfDayChanged = false;
            if (RealTime < 0)
                return;

            var before = GetTimeOfDay(Time);
            RealTime += elapsedSec;
            timeOfDayChanged = before != GetTimeOfDay(Time);
        }

        /// <summary>
        /// Sets the clock from the player's depth in The Beyond: noon at the top (y 0), an hour
        /// later every Beyond_Tiles_Per_Hour tiles further south, wrapping round the day.
        /// </summary>
        public void SetBeyondTime(float yLevel)
        {
            var hours = 12f + Math.Max(0f, yLevel) / Beyond_Tiles_Per_Hour;
            var gameSeconds = hours * 60 * 60 % Day_Length;
            RealTime = gameSeconds / Game_Seconds_Per_Real_Second;
        }

        /// <summary>
        /// The ambient light colour (0xRRGGBB) for the current time, blended between the hourly
        /// keys; full light when there is no time.
        /// </summary>
        public int GetColor()
        {
            var time = Time;
            if (time < 0)
                return 0xFFFFFF;

            var hour = time / (60 * 60);
            for (var i = 1; i < Light_Keys.Length; i++)
            {
                var to = Light_Keys[i];
                if (hour > to.Hour)
                    continue;

                var from = Light_Keys[i - 1];
                var step = (hour - from.Hour) / (to.Hour - from.Hour);
                return Utils.LerpColor(from.Color, to.Color, step);
            }

            return Light_Keys[Light_Keys.Length - 1].Color;
        }

        /// <summary>
        /// The time-of-day band of a game second of the day. A negative time counts as midnight.
        /// </summary>
        public TimeOfDay GetTimeOfDay(float time)
        {
            var hour = Math.Max(0f, time) / (60 * 60);
            if (hour < 2) return TimeOfDay.Midnight;
            if (hour < 5) return TimeOfDay.LateNight;
            if (hour < 6) return TimeOfDay.Dawn;
            if (hour < 7) return TimeOfDay.Sunrise;
            if (hour < 11) return TimeOfDay.Morning;
            if (hour < 14) return TimeOfDay.Noon;
            if (hour < 17) return TimeOfDay.Afternoon;
            if (hour < 19) return TimeOfDay.Sunset;
            if (hour < 20) return TimeOfDay.Dusk;
            return TimeOfDay.Night;
        }

        /// <summary>
        /// Splits a game second of the day into the hour (0 to 23) and the minute (0 to 59).
        /// </summary>
        public static void SecondsToHoursAndMinutes(float seconds, out float hours, out float minutes)
        {
            var totalMinutes = (int)(Math.Max(0f, seconds) / 60);
            hours = totalMinutes / 60 % 24;
            minutes = totalMinutes % 60;
        }
    }
}
