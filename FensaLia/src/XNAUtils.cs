/*
 * Small vector helpers: lengths, conversions between Vector2 and Vector3, component-wise equality,
 * and step easing that forwards to NodeAction.ModifyStep.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia
{
    public static class XNAUtils
    {
        public static float VectorLength(Vector2 vector)
        {
            return (float)Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
        }

        public static float VectorLength(Vector3 vector)
        {
            return (float)Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y + vector.Z * vector.Z);
        }

        /// <summary>
        /// Measures only the XY plane, so (3, 4, 12) gives 5.
        /// </summary>
        public static float VectorLengthIgnoreZ(Vector3 vector)
        {
            return (float)Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
        }

        /// <summary>
        /// Drops Z; the extension syntax lets callers write v.Vector2().
        /// </summary>
        public static Vector2 Vector2(this Vector3 vector)
        {
            return new Vector2(vector.X, vector.Y);
        }

        /// <summary>
        /// Z is set to 0, so a Vector3 converted to Vector2 and back loses its depth.
        /// </summary>
        public static Vector3 Vector3(this Vector2 vector)
        {
            return new Vector3(vector.X, vector.Y, 0);
        }

        /// <summary>
        /// Compares each component through Utils.Equals rather than ==, and every component must
        /// match.
        /// </summary>
        public static bool Equals(Vector3 a, Vector3 b)
        {
            return Utils.Equals(a.X, b.X) && Utils.Equals(a.Y, b.Y) && Utils.Equals(a.Z, b.Z);
        }

        public static bool Equals(Vector2 a, Vector2 b)
        {
            return Utils.Equals(a.X, b.X) && Utils.Equals(a.Y, b.Y);
        }

        /// <summary>
        /// Eases a 0 to 1 step by the modifier's curve, the same curve node actions use.
        /// </summary>
        public static float ModifyStep(float step, StepModifier modifier)
        {
            return NodeAction.ModifyStep(step, modifier);
        }
    }
}
