using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace JalbeVia.Tools
{
    /// <summary>
    /// String helpers for data files: hex or decimal shorts, split lists and paths beside the
    /// program.
    /// </summary>
    public static class StringUtils
    {
        /// <summary>
        /// The path taken relative to the folder the program runs from.
        /// </summary>
        public static string InnerFilePath(string path)
        {
            return Path.Combine(AppContext.BaseDirectory, path);
        }

        /// <summary>
        /// "0x"-prefixed text is read as hex, anything else as a decimal number. Hex above 0x7FFF
        /// wraps to a negative value, so "0xFFFF" gives -1.
        /// </summary>
        public static short ParseShort(string value)
        {
            value = value.Trim();
            if (value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                return unchecked((short)ushort.Parse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            return short.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Splits on commas and converts each part; an empty text gives no elements.
        /// For example "1,2,3" with int.Parse gives 1, 2, 3.
        /// </summary>
        public static IEnumerable<T> FromElementsSplitByComma<T>(this string value, Func<string, T> convert)
        {
            return FromElementsSplitByCharacter(value, ',', convert);
        }

        /// <summary>
        /// Splits on the given character and converts each part; an empty text gives no elements.
        /// </summary>
        public static IEnumerable<T> FromElementsSplitByCharacter<T>(this string value, char separator, Func<string, T> convert)
        {
            if (string.IsNullOrEmpty(value))
                return Enumerable.Empty<T>();
            return value.Split(separator).Select(a => convert(a.Trim())).ToList();
        }

        /// <summary>
        /// Joins the elements from startIndex on with the given character. For example
        /// {"/p", "hi", "all"} with ' ' from 1 gives "hi all".
        /// </summary>
        public static string ToElementsSplitByCharacter<T>(this IEnumerable<T> elements, char separator, int startIndex = 0)
        {
            return string.Join(separator.ToString(), elements.Skip(startIndex));
        }

        /// <summary>
        /// Joins the elements from startIndex on with the given text, for example ", ".
        /// </summary>
        public static string ToElementsSplitByCharacter<T>(this IEnumerable<T> elements, string separator, int startIndex = 0)
        {
            return string.Join(separator, elements.Skip(startIndex));
        }
    }
}
