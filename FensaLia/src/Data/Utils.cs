/*
 * Converts between comma-separated strings and arrays. The plain versions parse decimal numbers,
 * while the Hex and generic versions take hexadecimal or a converter supplied by the caller.
 * itemsSplitByComma and itemsToString map item lists to and from the packed int form that Item
 * uses. Each entry is parsed on its own, so one bad entry makes the whole call throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FensaLia.Data
{
    public delegate T ConvertString<T>(String s);

    static class Utils
    {
        /// <summary>
        /// Unlike the generic overload, an empty string here yields one empty component, and
        /// int.Parse throws on it.
        /// </summary>
        public static int[] componentsSplitByComma(String value)
        {
            String[] components = value.Split(',');
            int[] ret = new int[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                ret[i] = int.Parse(components[i]);
            }
            return ret;
        }

        public static short[] componentsSplitByCommaShort(String value)
        {
            String[] components = value.Split(',');
            short[] ret = new short[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                ret[i] = short.Parse(components[i]);
            }
            return ret;
        }

        /// <summary>
        /// Each entry has the form type, optional count, optional third part, joined by
        /// underscores: "544_3_1" packs type 544, count 3 and soulbound, while "544" packs count 0,
        /// not soulbound.
        /// </summary>
        public static int[] itemsSplitByComma(String value)
        {
            String[] components = value.Split(',');
            int[] ret = new int[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                String[] details = components[i].Split('_');
                short type = short.Parse(details[0]);
                byte count = 0;
                if (details.Length > 1)
                {
                    count = byte.Parse(details[1]);
                }
                // Any third part marks the item soulbound whatever its text, so "544_3_0" is
                // soulbound too.
                bool soulbound = details.Length > 2;
                List<byte> ThisWay = new List<byte>();
                ThisWay.AddRange(BitConverter.GetBytes(type));
                ThisWay.Add(count);
                ThisWay.Add((byte)(soulbound ? 0x01 : 0x00));
                ret[i] = BitConverter.ToInt32(ThisWay.ToArray(), 0);
            }
            return ret;
        }

        /// <summary>
        /// Writes the inverse of itemsSplitByComma. Count and flag are left out when both are zero,
        /// and a soulbound item always carries its count, so a soulbound item with count 0 prints
        /// "544_0_1".
        /// </summary>
        public static String itemsToString(int[] items)
        {
            String ret = "";
            for(int i=0; i< items.Length; i++)
            {
                Byte[] deItem = BitConverter.GetBytes(items[i]);

                ret += BitConverter.ToInt16(deItem, 0);
                Byte deCount = deItem[2];
                if (deCount > 0)
                {
                    ret += "_";
                    ret += deCount;
                    if (deItem[3] > 0)
                    {
                        ret += "_";
                        ret += 1;
                    }
                }
                else if (deItem[3] > 0)
                {
                    ret += "_";
                    ret += deCount;
                    ret += "_";
                    ret += 1;
                }
                if(i != items.Length - 1)
                {
                    ret += ",";
                }
            }
            return ret;
        }

        /// <summary>
        /// Parses decimal bytes; an entry above 255 throws an OverflowException.
        /// </summary>
        public static byte[] componentsSplitByCommaByte(this String value)
        {
            String[] components = value.Split(',');
            byte[] ret = new byte[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                ret[i] = byte.Parse(components[i]);
            }
            return ret;
        }

        public static T[] componentsSplitByComma<T>(this String value, ConvertString<T> c)
        {
            // An empty string gives an empty array rather than one empty component.
            if (value.Equals(""))
            {
                return new T[0];
            }
            String[] components = value.Split(',');
            T[] ret = new T[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                ret[i] = c(components[i]);
            }
            return ret;
        }

        public static int[] componentsSplitByCommaHex(this String value)
        {
            String[] components = value.Split(',');
            int[] ret = new int[components.Length];
            for (int i = 0; i < components.Length; i++)
            {
                // -1 is matched as text because hexadecimal parsing rejects a minus sign, so
                // "1A,-1" gives {26, -1}.
                if(components[i] == "-1")
                {
                    ret[i] = -1;
                }else{
                    ret[i] = int.Parse(components[i], System.Globalization.NumberStyles.HexNumber);
                }
            }
            return ret;
        }

        /// <summary>
        /// Joins each element's ToString with sep and adds no trailing separator; an empty array
        /// gives an empty string.
        /// </summary>
        public static String stringFromComponents<T>(T[] comps, String sep = ",")
        {
            String ret = "";
            for (int i = 0; i < comps.Length; i++)
            {
                ret += comps[i].ToString();
                if (i != comps.Length - 1)
                {
                    ret += sep;
                }
            }
            return ret;
        }
    }
}
