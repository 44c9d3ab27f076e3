/*
 * Converts hex strings and packed integers to XNA Color values and back, and derives new colors by
 * scaling, multiplying or interpolating channels. Both GetColor overloads parse through
 * HexToColor, and ColorToHex writes the same six-digit form back out. LerpColors walks a fixed
 * rainbow table that starts and ends on red, so steps near 0 and near 1 meet without a jump.
 */
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using System;
using System.Globalization;

namespace FensaLia
{
    public static class ColorUtils
    {
        public static float DimAmount = 0.4117f;

        public static Color GetColor(string hex, float alpha = 1)
        {
            HexToColor(hex, out var r, out var g, out var b);
            return new Color(r, g, b, (int)(255 * alpha));
        }

        public static Color GetColor(int hex)
        {
            // X6 pads to at least six digits, so small values keep their zero channels: 0x0000FF
            // becomes "0000FF", giving r=0, g=0, b=255.
            HexToColor(hex.ToString("X6"), out byte r, out byte g, out byte b);
            return new Color(r, g, b);
        }


        public static Color DarkenColor(this Color color, float amount = 0.1f)
        {
            return new Color(
                (color.R / 255f) * amount,
                (color.G / 255f) * amount,
                (color.B / 255f) * amount,
                color.A / 255f);
        }

        public static Color BrightenColor(Color color, float amount = 2f)
        {
            float r = color.R * amount;
            float g = color.G * amount;
            float b = color.B * amount;
            // Each channel is capped at 255, so with amount 2 a channel of 100 becomes 200 while
            // 200 becomes 255; alpha passes through unchanged.
            return new Color(
            (int)Math.Min(255f, r),
            (int)Math.Min(255f, g),
            (int)Math.Min(255f, b), color.A);
        }

        public static void HexToColor(string hexString, out byte r, out byte g, out byte b)
        { //This is a commonly stored format for colors, but isn't directly usable by XNA
            // Every '#' is stripped, then the first six hex digits are read as red, green and blue
            // pairs; anything after them, such as an alpha pair, is ignored.
            if (hexString.IndexOf('#') != -1)
                hexString = hexString.Replace("#", "");
            r = byte.Parse(hexString.Substring(0, 2), NumberStyles.AllowHexSpecifier);
            g = byte.Parse(hexString.Substring(2, 2), NumberStyles.AllowHexSpecifier);
            b = byte.Parse(hexString.Substring(4, 2), NumberStyles.AllowHexSpecifier);
        }

        public static string ColorToHex(Color color)
        {
            string hexString;
            hexString = color.R.ToString("X2");
            hexString += color.G.ToString("X2");
            hexString += color.B.ToString("X2");
            return hexString;
        }
        private static readonly Color[] RainbowColors = new Color[]
            {
                Color.Red,
                Color.Magenta,
                Color.Blue,
                Color.Turquoise,
                Color.Green,
                Color.Yellow,
                Color.Red
            };
        public static Color LerpColors(float step)
        {
            if (RainbowColors.Length == 0) throw new InvalidOperationException("Rainbow color array is empty.");

            step = MathHelper.Clamp(step, 0f, 1f);

            // Seven entries give six segments: step 0.25 scales to 1.5, so index1 is 1 (Magenta),
            // index2 is 2 (Blue) and localStep is 0.5.
            int index1 = (int)Math.Floor(step * (RainbowColors.Length - 1));
            // The modulo keeps index2 in range when step is exactly 1: index1 is 6, index2 wraps
            // to 0, and localStep 0 returns red.
            int index2 = (index1 + 1) % RainbowColors.Length;

            float localStep = step * (RainbowColors.Length - 1) - index1;

            var color1 = RainbowColors[index1];
            var color2 = RainbowColors[index2];

            return Color.Lerp(color1, color2, localStep);
        }

        public static Color LerpBetweenColors(Color color1, Color color2, float step)
        {


            float r = MathHelper.Lerp(color1.R, color2.R, step);
            float g = MathHelper.Lerp(color1.G, color2.G, step);
            float b = MathHelper.Lerp(color1.B, color2.B, step);
            float a = MathHelper.Lerp(color1.A, color2.A, step);
            return new Color((int)r, (int)g, (int)b, (int)a);
        }


        /// <summary>
        /// Multiplies normalized channels, so 255 and 128 give 128/255; the three-float constructor
        /// makes the result opaque whatever either input's alpha is.
        /// </summary>
        public static Color CombineColor(Color x, Color y)
        {
            float r = (float)x.R / 255 * y.R / 255;
            float g = (float)x.G / 255 * y.G / 255;
            float b = (float)x.B / 255 * y.B / 255;
            return new Color(r, g, b);
        }
    }
}
