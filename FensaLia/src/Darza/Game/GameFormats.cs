/*
 * Helpers that turn game data into display values: colour conversion and blending, stat and
 * resource label text, and a colour chosen by how a value compares with its cap and bonus.
 */
using JalbeVia.Structures;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game
{
    public static class GameFormats
    {
        public static Color ConvertColor(GameColor color)
        {
            return new Color(color.R, color.G, color.B, color.A);
        }

        public static Color LerpColor(Color a, Color b, float scalar)
        {
            // Channels become 0..1 floats and are blended linearly, so scalar 0 gives a and 1
            // gives b; a.R 0 to b.R 255 at 0.5 gives about 128.
            float r1 = (float)a.R / 255, g1 = (float)a.G / 255, b1 = (float)a.B / 255, a1 = (float)a.A / 255;
            float r2 = (float)b.R / 255, g2 = (float)b.G / 255, b2 = (float)b.B / 255, a2 = (float)b.A / 255;

            return new Color(r1 + (r2 - r1) * scalar, g1 + (g2 - g1) * scalar, b1 + (b2 - b1) * scalar, a1 + (a2 - a1) * scalar);
        }

        public static string StatLabel(int stat, int addition)
        {
            // The total comes first, then the bonus in brackets: 10 and 3 give "13 (+3)", 10 and
            // -2 give "8 (-2)", and 10 and 0 give plain "10".
            return string.Format("{0}{1}", stat + addition, addition == 0 ? "" : addition > 0 ? string.Format(" (+{0})", addition) : string.Format(" ({0})", addition));
        }

        public static string ResourceLabel(int value, int max, int addition)
        {
            // n0 adds the culture's group separators, so 1200, 1500 and 250 give "1,200 / 1,750
            // (+250)" under an English culture.
            return string.Format("{0:n0} / {1:n0}{2}", value, max + addition, addition == 0 ? "" : addition > 0 ? string.Format(" (+{0:n0})", addition) : string.Format(" ({0:n0})", addition));
        }

        public static string ExperienceLabel(int value, int max, int level)
        {
            return string.Format("{0:n0}", value);
        }

        /// <summary>
        /// Health and mana have no bonus of their own to show, so they colour by the cap alone.
        /// </summary>
        public static Color StatColor(int value, int max, StatType type) => StatColor(value, max);

        public static Color StatColor(int value, int max, int add = 0)
        {
            // Reaching the cap outranks the bonus sign, so value 50, max 50 and add -5 come out
            // yellow, not red.
            if (value >= max)
                return new Color(254, 223, 54);
            else if (add < 0)
                return new Color(255, 0, 0);
            else if (add > 0)
                return new Color(0, 255, 0);
            else
                return Color.White;
        }
    }
}
