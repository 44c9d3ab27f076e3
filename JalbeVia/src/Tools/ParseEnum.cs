using System;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Parses enum text by member name, ignoring case, or by number; unknown text throws.
    /// </summary>
    public static class ParseEnum
    {
        public static T Parse<T>(string value) where T : struct, Enum
        {
            return (T)Enum.Parse(typeof(T), value, true);
        }
    }
}
