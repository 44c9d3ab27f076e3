using System;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Engine
{
    /// <summary>
    /// An angle kept in radians, made from radians, degrees or a direction; position is the unit
    /// vector pointing that way, so 0 points along +X and PI / 2 along +Y.
    /// </summary>
    public class Angle
    {
        public const float PI = (float)Math.PI;

        public float radians;

        /// <summary>
        /// The value is in degrees when the flag is set, in radians otherwise.
        /// </summary>
        public Angle(float value, bool degrees = false)
        {
            radians = degrees ? toRadians(value) : value;
        }

        /// <summary>
        /// The direction of the vector; (0, 1) gives PI / 2.
        /// </summary>
        public Angle(Vector2 direction)
        {
            radians = (float)Math.Atan2(direction.Y, direction.X);
        }

        /// <summary>
        /// Degrees from 0 up to 360, whatever turn the radians are on: -PI / 2 gives 270.
        /// </summary>
        public float degrees
        {
            get
            {
                float d = radians * 180f / PI % 360f;
                return d < 0 ? d + 360f : d;
            }
            set { radians = toRadians(value); }
        }

        public Vector2 position
        {
            get { return new Vector2((float)Math.Cos(radians), (float)Math.Sin(radians)); }
        }

        public static float toRadians(float degrees)
        {
            return degrees * PI / 180f;
        }
    }
}
