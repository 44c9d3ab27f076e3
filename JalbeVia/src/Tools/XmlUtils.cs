using System;
using System.Globalization;
using System.Xml.Linq;

namespace JalbeVia.Tools
{
    /// <summary>
    /// Each helper reads a direct child element, or an attribute, by name. A missing one throws
    /// unless a default is given. Text that is present but empty or malformed still throws, from
    /// Parse.
    /// </summary>
    public static class XmlUtils
    {
        /// <summary>
        /// Checks if the input parameter exists as an already set element value
        /// </summary>
        public static bool Exists(XElement e, string value)
        {
            return e.Element(value) != null;
        }

        /// <summary>
        /// Parses a byte value from an element and throws an exception if it does not exist
        /// </summary>
        public static byte Byte(XElement e, string value)
        {
            var element = e.Element(value)?.Value;

            if (element == null)
                throw new Exception("Failed to parse element " + value);

            return byte.Parse(element);
        }

        /// <summary>
        /// Parses a short value from an element and throws an exception if it does not exist
        /// </summary>
        public static short Short(XElement e, string value)
        {
            var element = e.Element(value)?.Value;

            if (element == null)
                throw new Exception("Failed to parse element " + value);

            return short.Parse(element);
        }

        /// <summary>
        /// Parses a hexadecimal short value from an element and throws an exception if it does not exist
        /// </summary>
        public static short ShortHex(XElement e, string value)
        {
            var element = e.Element(value)?.Value;

            if (element == null)
                throw new Exception("Failed to parse element " + value);

            // Only a lowercase "0x" prefix is stripped. HexNumber accepts no prefix, so "0X1F"
            // throws.
            if (element.StartsWith("0x"))
                element = element.Substring(2);

            // Values above 0x7FFF come out negative; for example, "FFFF" gives -1.
            return short.Parse(element, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Parses an int value from an element
        /// </summary>
        public static int Int(XElement e, string value, int? defaultValue = null)
        {
            var element = e.Element(value)?.Value;

            if (element == null)
            {
                // The default covers only a missing element. An empty element still reaches
                // int.Parse and throws.
                if (defaultValue == null)
                    throw new Exception("Failed to parse element " + value);

                return (int)defaultValue;
            }

            return int.Parse(element);
        }

        /// <summary>
        /// Parses a hexadecimal int value from an element
        /// </summary>
        public static int IntHex(XElement e, string value)
        {
            var element = e.Element(value)?.Value;

            if (element == null)
                throw new Exception("Failed to parse element " + value);

            if (element.StartsWith("0x"))
                element = element.Substring(2);

            // Like ShortHex, values above 0x7FFFFFFF come out negative; for example, "FFFFFFFF"
            // gives -1.
            return int.Parse(element, System.Globalization.NumberStyles.HexNumber);
        }

        /// <summary>
        /// Parses a long value from an element
        /// </summary>
        public static long Long(XElement e, string value)
        {
            var element = e.Element(value)?.Value;

            if (element == null)
                throw new Exception("Failed to parse element " + value);

            return long.Parse(element);
        }

        /// <summary>
        /// Parses a float from an element
        /// </summary>
        public static float Float(XElement e, string value, float? defaultValue = null)
        {
            var element = e.Element(value)?.Value;

            if (element == null)
            {
                if (defaultValue == null)
                    throw new Exception("Failed to parse element " + value);

                return (float) defaultValue;
            }

            return float.Parse(element, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a double from an element
        /// </summary>
        public static double Double(XElement e, string value)
        {
            var element = e.Element(value)?.Value;

            if (element == null)
                throw new Exception("Failed to parse element " + value);

            return double.Parse(element, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses a string from an element
        /// </summary>
        public static string String(XElement e, string value, bool exceptOnNull = true)
        {
            var element = e.Element(value)?.Value;

            // With exceptOnNull false, a missing element returns null.
            if (exceptOnNull && element == null)
                throw new Exception("Failed to parse element " + value);

            return element;
        }

        /// <summary>
        /// Parses a string from an element's attribute
        /// </summary>
        public static string Attribute(XElement e, string value, bool exceptOnNull = true)
        {
            var attributeValue = e.Attribute(value)?.Value;

            if (exceptOnNull && attributeValue == null)
                throw new Exception("Failed to parse attribute " + value);
            else if (!exceptOnNull && attributeValue == null)
                return 0.ToString();

            return attributeValue;
        }
    }
}
