/*
 * Holds per-frame rendering statistics and a list of draw-call end markers for a debug readout,
 * and formats byte counts as readable sizes. Callers fill it through UpdateInfo and the draw-call
 * methods, and the list grows until ClearDrawCallEnds is called.
 */
using System;
using System.Collections.Generic;
using System.Text;
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.UI
{
    public class DebugInformation : Node
    {
        public int DrawCalls;
        public int ChildCount;
        public int Triangles;
        public int Vertices;
        public int ChildParticles;
        public int FPS;
        public long Memory;

        private readonly List<string> drawCallEnds;
        private static readonly string[] SizeSuffixes = { "b", "kb", "mb", "gb", "tb", "pb", "eb", "zb", "yb" };

        public DebugInformation()
        {
            drawCallEnds = new List<string>();
        }

        public void AddDrawCallEnd(string endCall)
        {
            drawCallEnds.Add(endCall);
        }

        public void ClearDrawCallEnds()
        {
            drawCallEnds.Clear();
        }

        /// <summary>
        /// Returns each recorded entry on its own line, in insertion order; an empty list gives an
        /// empty string.
        /// </summary>
        public string GetDrawCallEnds()
        {
            StringBuilder builder = new StringBuilder();
            foreach (string end in drawCallEnds)
            {
                builder.AppendLine(end);
            }

            return builder.ToString();
        }

        public static string GetMemory(long memory)
        {
            return SizeSuffix(memory, 2);
        }

        /// <summary>
        /// Negative values format their magnitude with a leading minus, and zero is handled before
        /// the logarithm. Example: 1,536,000 bytes gives mag 2 and "1.46mb". 1,023,999 bytes gives
        /// mag 1 and 999.999, which rounds to 1000.00, so the value moves up to "0.98mb".
        /// </summary>
        private static string SizeSuffix(long value, int decimalPlaces = 2)
        {
            if (decimalPlaces < 0) { throw new ArgumentOutOfRangeException("decimalPlaces"); }
            if (value < 0) { return "-" + SizeSuffix(-value, decimalPlaces); }
            if (value == 0) { return string.Format("{0:n" + decimalPlaces + "}b", 0); }

            // mag is 0 for bytes, 1 for KB, 2, for MB, etc.
            int mag = (int)Math.Log(value, 1024);

            // 1L << (mag * 10) == 2 ^ (10 * mag) 
            // [i.e. the number of bytes in the unit corresponding to mag]
            decimal adjustedSize = (decimal)value / (1L << (mag * 10));

            // make adjustment when the value is large enough that
            // it would round up to 1000 or more
            if (Math.Round(adjustedSize, decimalPlaces) >= 1000)
            {
                mag += 1;
                adjustedSize /= 1024;
            }

            return string.Format("{0:n" + decimalPlaces + "}{1}",
                adjustedSize,
                SizeSuffixes[mag]);
        }

        /// <summary>
        /// These are plain field assignments; nothing here derives or formats the values.
        /// </summary>
        public void UpdateInfo(int drawCalls, int childCount, int triangles, int vertices, int childParticles, int fps, long memory)
        {
            DrawCalls = drawCalls;
            ChildCount = childCount;
            Triangles = triangles;
            ChildParticles = childParticles;
            FPS = fps;
            Vertices = vertices;
            Memory = memory;
        }
    }
}
