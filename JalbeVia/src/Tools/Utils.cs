/*
 * Static helper extensions used across the program, with no shared state apart from the public
 * SmallestUnit field and the dRandom generator that Shuffle and Randomize draw from. The helpers
 * parse and name enum values, map a few game enums to display text and boss numbers, shuffle or
 * compare collections, compare floating values within a tolerance, and do small interpolation and
 * geometry math. Every method is independent, so they can be called in any order.
 */
namespace JalbeVia.Tools
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using JalbeVia.Data;
    
    public static class Utils
    {
        /// <summary>
        /// Matching ignores case. An unknown name throws, and numeric text parses even when no
        /// member has that value.
        /// </summary>
        public static T ToEnum<T>(this string @this) => (T)Enum.Parse(typeof(T), @this, true);
        
        /// <summary>
        /// Same case-insensitive parse as ToEnum, but it returns false on failure instead of
        /// throwing.
        /// </summary>
        public static bool TryToEnum<T>(this string @this, out T result) where T : struct => Enum.TryParse(@this, true, out result);
        
        /// <summary>
        /// In-place Fisher–Yates shuffle. Each step swaps slot n with a slot k drawn from 0..n, so
        /// with three items slot 2 takes one of slots 0–2, then slot 1 takes slot 0 or 1. Lists of
        /// zero or one item are left as they are.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            var n = list.Count;
            while (n > 1) 
            {
                n--;
                var k = dRandom.Next(n + 1);
                T value = list[k];
                list[k] = list[n];
                list[n] = value;
            }
        }

        /// <summary>
        /// Runs the same Fisher–Yates loop as Shuffle, but on a shallow copy with its own seeded
        /// Random. The input list is left unchanged, and the same seed on the same input gives the
        /// same order.
        /// </summary>
        public static List<T> CopyAndShuffle<T>(this List<T> list, int seed)
        {
            var cpy = new List<T>(list);
            var rand = new Random(seed);
            
            var n = cpy.Count;
            while (n > 1) 
            {
                n--;
                var k = rand.Next(n + 1);
                T value = cpy[k];
                cpy[k] = cpy[n];
                cpy[n] = value;
            }
            return cpy;
        }
        
        /// <summary>
        /// Returns null when the value matches no single member name, such as an undefined number
        /// or a flag combination, or when that member has no DescriptionAttribute.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            var type = value.GetType();
            var name = Enum.GetName(type, value);
            if (name != null)
            {
                var field = type.GetField(name);
                if (field != null)
                {
                    var attr = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) 
                               as DescriptionAttribute;
                    return attr?.Description;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Name of the first member declared with this value. Where an enum gives one value
        /// several names (aliases declared after the main name), ToString may return any of
        /// them; this returns the main one. A value with no member gives the number as text.
        /// </summary>
        public static string GetDeclaredName(this Enum value)
        {
            var type = value.GetType();
            // On an enum, the public static fields are exactly its members, and they come back in
            // declaration order. The comparison below is the inherited object.Equals(object,
            // object), so a boxed member matches only when both type and value are equal.
            foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (Equals(field.GetValue(null), value))
                    return field.Name;
            }
            return value.ToString("D");
        }

        public static string GetStatusEffectName(StatusEffect effect)
        {
            // Only the listed effects get spaced wording. Any other value falls back to its enum
            // name.
            switch (effect)
            {
                case StatusEffect.ArmorBroken: return "Armor Broken";
                case StatusEffect.DamageDown: return "Damage Down";
                case StatusEffect.FearOfTheBull: return "Fear of the Bull";
                case StatusEffect.TradeBacking: return "Trade Backing";
                case StatusEffect.AgriculturalBacking: return "Agricultural Backing";
                case StatusEffect.CityBacking: return "City Backing";
                case StatusEffect.ResidentialBacking: return "Residential Backing";
                default:
                    return effect.ToString();
            }
        }
        
        public static string GetEssenceName(EssenceType essenceType)
        {
            // Listed types get readable names. Any type not listed, such as Reaper, falls back to
            // ToString, which keeps underscores.
            switch (essenceType)
            {
                case EssenceType.Mushroom_Forest: return "Mushroom Forest";
                case EssenceType.Trembling_Giant: return "Trembling Giant";
                case EssenceType.Flower_Thicket: return "Flower Thicket";
                case EssenceType.Frost_Cavern: return "Frost Cavern";
                case EssenceType.River_Maze: return "River Maze";
                case EssenceType.Chasm_Of_Dread: return "Chasm of Dread";
                case EssenceType.Harbingers_Oblivion: return "Harbinger's Oblivion";
                case EssenceType.Great_Eagle: return "Great Eagle";
                case EssenceType.Corrupted_Skull: return "Corrupted Skull";
                case EssenceType.Crimson_Lord: return "Crimson Lord";
                case EssenceType.Thiefs_Cave: return "Thief's Cave";
                case EssenceType.Primal_Marsh: return "Primal Marsh";
                case EssenceType.Rampant_Citadel: return "Rampant Citadel";
                case EssenceType.Infested_Cellar: return "Infested Cellar";
                case EssenceType.Butterfly_Woods: return "Butterfly Woods";
                case EssenceType.Ancient_Ruins: return "Ancient Ruins";
                case EssenceType.Love: return "Love";
                case EssenceType.Axis_Of_Trade: return "Axis of Trade";
                case EssenceType.Ravana: return "Ravana";
                case EssenceType.Darza:
                    return "Darza";
                default:
                    return essenceType.ToString();
            }
        }

        public static short GetEssenceBoss(EssenceType essenceType)
        {
            // Any type not listed returns 1532, the same value as Thiefs_Cave.
            switch (essenceType)
            {
                case EssenceType.Reaper: return 875;
                case EssenceType.Trembling_Giant: return 1504;
                case EssenceType.Flower_Thicket: return 1331;
                case EssenceType.Frost_Cavern: return 1257;
                case EssenceType.River_Maze: return 819;
                case EssenceType.Chasm_Of_Dread: return 879;
                case EssenceType.Harbingers_Oblivion: return 888;
                case EssenceType.Great_Eagle: return 825;
                case EssenceType.Corrupted_Skull: return 822;
                case EssenceType.Crimson_Lord: return 836;
                case EssenceType.Primal_Marsh: return 1204;
                case EssenceType.Rampant_Citadel: return 1103;
                case EssenceType.Infested_Cellar: return 1079;
                case EssenceType.Butterfly_Woods: return 1276;
                case EssenceType.Ancient_Ruins: return 1091;
                case EssenceType.Asuras: return 849;
                case EssenceType.Legion: return 1050;
                case EssenceType.Corruption: return 1052;
                case EssenceType.Conquest: return 1051;
                case EssenceType.Mushroom_Forest: return 831;
                case EssenceType.Thiefs_Cave: return 1532;
                case EssenceType.Void: return 1049;
                case EssenceType.Love: return 1488;
                case EssenceType.Axis_Of_Trade: return 1570;
                case EssenceType.Ravana: return 845;
                case EssenceType.Darza: return 812;
                default: return 1532;
            }
        }

        /// <summary>
        /// This decimal constructor sets a mantissa of 1 and a scale of 28, so the value is 1e-28,
        /// the smallest positive step a decimal can hold.
        /// </summary>
        public static decimal SmallestUnit = new decimal(1, 0, 0, false, 28);

        public static string GetRomanNumeral(byte number)
        {
            // Only 1–5 are mapped. Zero and anything above 5 give the text "Unsupported".
            switch (number)
            {
                case 1: return "I";
                case 2: return "II";
                case 3: return "III";
                case 4: return "IV";
                case 5: return "V";
                default: return "Unsupported";
            }
        }
        
        /// <summary>
        /// With min 0 and max 10, -3 gives 0, 12 gives 10, and 7 stays 7. The min test runs first,
        /// so if min exceeds max, values below min still return min.
        /// </summary>
        public static T Clamp<T>(this T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            else if (val.CompareTo(max) > 0) return max;
            else return val;
        }

        /// <summary>
        /// Returns the clamped linear position of value between min and max, so 15 in 10–20 gives
        /// 0.5 and 25 gives 1. When min equals max, 0/0 gives NaN, which CompareTo ranks below 0,
        /// so the result is 0, while a nonzero numerator gives infinity, which clamps to 1.
        /// </summary>
        public static float SmoothStep(float value, float min, float max) =>
            Clamp((value - min) / (max - min), 0.0f, 1.0f);

        /// <summary>
        /// Each loop takes a random remaining element and removes it, so every element appears
        /// exactly once. The input array is left unchanged, and an empty array gives an empty
        /// array.
        /// </summary>
        public static T[] Randomize<T>(T[] values)
        {
            var output = new List<T>();
            var valueList = values.ToList();

            while (valueList.Count > 0)
            {
                var idx = dRandom.Next(valueList.Count);
                output.Add(valueList[idx]);
                valueList.RemoveAt(idx);
            }
            return output.ToArray();
        }

        /// <summary>
        /// Throws if either array is null. Elements are compared with
        /// EqualityComparer&lt;T&gt;.Default, so this checks value equality for types that override
        /// Equals and reference equality otherwise.
        /// </summary>
        public static bool ArrayEquals<T>(this T[] a, T[] b)
        {
            if (a.Length != b.Length)
                return false;

            var comparer = EqualityComparer<T>.Default;

            for (var i = 0; i < a.Length; i++)
            {
                if (!comparer.Equals(a[i], b[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Both bounds are inclusive.
        /// </summary>
        public static bool InRange(int value, int min, int max) => value >= min && value <= max;
        
        /// <summary>
        /// Only a difference that rounds to zero is below float.Epsilon, so this works as exact
        /// equality. NaN, and infinities of the same sign, never pass.
        /// </summary>
        public static bool Equals(float a, float b) => Math.Abs(a - b) < float.Epsilon;
        
        public static bool Equals(double a, double b) => Math.Abs(a - b) < double.Epsilon;

        public static bool Equals(float a, float b, float maxDiff) => Math.Abs(a - b) < maxDiff;
        
        public static bool Equals(double a, double b, double maxDiff) => Math.Abs(a - b) < maxDiff;

        /// <summary>
        /// Uses the same 1e-28 as SmallestUnit, so only equal values pass, though 1.0 and 1.00
        /// still count as equal.
        /// </summary>
        public static bool Equals(decimal a, decimal b) => Math.Abs(a - b) < new decimal(1, 0, 0, false, 28);

        public static bool AllEquals(params int[] a)
        {
            // A null or empty list counts as all equal.
            if (a == null || a.Length == 0) return true;

            var first = a[0];
            foreach (var item in a) if (first != item) return false;
            return true;
        }

        public static bool IsSpecialFloat(this float value) => float.IsNaN(value) || float.IsInfinity(value);

        public static bool IsSpecialDouble(this double value) => double.IsNaN(value) || double.IsInfinity(value);

        /// <summary>
        /// The cast truncates toward zero, so Lerp(0, 10, 0.25f) gives 2 and Lerp(0, -10, 0.25f)
        /// gives -2. A t outside 0–1 extrapolates.
        /// </summary>
        public static int Lerp(int a, int b, float t) => (int)(a + (b - a) * t);

        public static float Lerp(float a, float b, float t) => a + (b - a) * t;

        /// <summary>
        /// Treats each color as packed 0xRRGGBB and drops any bits above the low 24. Blending
        /// 0x000000 toward 0xFF0000 at step 0.5 gives 127.5, which truncates to 0x7F0000. Channels
        /// stay within 0–255 only when step is in 0–1.
        /// </summary>
        public static int LerpColor(int color1, int color2, float step)
        {
            int r1, g1, b1, r2, g2, b2;
            r1 = color1 >> 0x10 & 0xff;
            g1 = color1 >> 0x08 & 0xff;
            b1 = color1 & 0xff;
            r2 = color2 >> 0x10 & 0xff;
            g2 = color2 >> 0x08 & 0xff;
            b2 = color2 & 0xff;

            int r3 = (int)(r1 + (r2 - r1) * step);
            int g3 = (int)(g1 + (g2 - g1) * step);
            int b3 = (int)(b1 + (b2 - b1) * step);

            return (r3 << 0x10) | (g3 << 0x08) | b3;
        }

        /// <summary>
        /// Returns the larger real root, or NaN when the discriminant is negative. For a=1, b=-3,
        /// c=2, d is 1, the roots are 2 and 1, and the result is 2. Picking the larger one works
        /// whichever sign a has.
        /// </summary>
        public static float QuadraticFormula(float a, float b, float c)
        {
            var d = b * b - 4 * a * c;

            if (d < 0)
                return float.NaN;

            var sol = (float)Math.Sqrt(d);
            var x1 = (-b + sol) / (2 * a);
            var x2 = (-b - sol) / (2 * a);

            return x1 > x2 ? x1 : x2;
        }

        /// <summary>
        /// Euclidean length of the vector (x, y), so (3, 4) gives 5.
        /// </summary>
        public static float Length(float x, float y) => (float)Math.Sqrt(x * x + y * y);
    }
}
