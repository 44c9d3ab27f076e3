using System.Globalization;
using JalbeVia.Structures;

namespace JalbeVia.Data
{
    /// <summary>
    /// Reads colours written in the data files as hex, with or without a leading "#" or "0x".
    /// </summary>
    internal static class ColorParser
    {
        /// <summary>
        /// "RRGGBB" or "RRGGBBAA"; alpha defaults to 255. For example "FF8000" gives
        /// (255, 128, 0, 255).
        /// </summary>
        public static GameColor Parse(string text)
        {
            var hex = Strip(text);
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (hex.Length > 6)
                return new GameColor((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return new GameColor((byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        /// <summary>
        /// The colour as a 0xRRGGBB number, for example "#FF8000" gives 0xFF8000.
        /// </summary>
        public static int ParseInt(string text)
        {
            return unchecked((int)uint.Parse(Strip(text), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
        }

        private static string Strip(string text)
        {
            var hex = text.Trim().TrimStart('#');
            if (hex.StartsWith("0x") || hex.StartsWith("0X"))
                hex = hex.Substring(2);
            return hex;
        }
    }
}
