using System;

namespace JalbeVia.Geometry
{
    public struct Angle
    {
        #region Constants
        public const float PI = 3.1415927f;

        public const float Degrees_Per_Radian = 57.29578f;

        public const float Degrees_To_Radian = 0.017453292f;

        public const float Radian_To_Degrees = 57.295776f;

        public const float Float_PI_Half = PI / 2f;
        #endregion

        #region Members
        /// <summary>
        /// The angle in radian value.
        /// </summary>
        public float Radians;
        #endregion

        #region Properties
        /// <summary>
        /// The angle in degrees.
        /// </summary>
        public float Degrees
        {
            get { return Radians * Degrees_Per_Radian; }
            // The setter does not normalize, so assigning 400 degrees leaves Radians above two pi
            // until a constructor or Add call wraps it.
            set { Radians = value / Degrees_Per_Radian; }
        }

        /// <summary>
        /// Returns the GamePoint position from the angle.
        /// </summary>
        public GamePoint Position
        {
            // Unit-length direction vector: 0 radians gives (1, 0), and a quarter turn gives about
            // (0, 1).
            get { return new GamePoint((float)Math.Cos((double)Radians), (float)Math.Sin((double)Radians)); }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Takes an angle value in degrees or raidans and creates a new Angle instance.
        /// </summary>
        /// <param name="value">The angle in degrees or radians.(specify the type by isRadian's value)</param>
        /// <param name="isRadians">If true, the value will be treated as radians.</param>
        public Angle(float value, bool isRadians)
        {
            if (isRadians)
                Radians = value;
            else
                Radians = value / Degrees_Per_Radian;

            // Every constructed Angle is wrapped into the range 0 to two pi. Operations that build
            // a new Angle inherit this.
            Radians = Normalize(Radians);
        }

        /// <summary>
        /// Takes an angle in degrees.
        /// </summary>
        public Angle(float degrees) : this(degrees, false)
        {
        }

        public Angle(GamePoint point)
        {
            // Atan2 returns -pi to pi, so a point like (0, -1) becomes three halves pi.
            Radians = Normalize((float)Math.Atan2(point.Y, point.X));
        }
        #endregion

        public Angle AddRadians(float radians)
        {
            return new Angle(Radians + radians, true);
        }

        public Angle AddDegrees(float degrees)
        {
            return new Angle(Degrees + degrees, false);
        }

        public static float Normalize(float Radians)
        {
            // Uses > rather than >=, so exactly two pi is kept as is. Each loop pass moves one
            // turn, so very large inputs take many passes.
            while (Radians > PI * 2)
                Radians -= PI * 2;

            while (Radians < 0)
                Radians += (PI * 2);

            return Radians;
        }

        public static float Pi2Range(float radians)
        {
            while (radians > PI * 2)
                radians -= PI * 2;

            while (radians < 0)
                radians += (PI * 2);

            return radians;
        }

        /// <summary>
        /// Returns the difference in angle (in degrees) between the two specified angles.
        /// </summary>
        public static float AngleDifference(Angle a, Angle b)
        {
            float aDeg = a.Degrees;
            // Both degree values are in 0 to 360, so the raw difference is in -360 to 360.
            float diff = b.Degrees - aDeg;
            // The shorter way round is taken. With a at 350 and b at 10, the raw -340 becomes +20.
            // The result stays within -180 to 180.
            if (Math.Abs(diff) > 180)
            {
                if (diff > 0)
                {
                    diff -= 360;
                }
                else
                {
                    diff += 360;
                }
            }
            return diff;
        }

        /// <summary>
        /// NextDouble is below 1, so the value is in the range 0 to just under two pi.
        /// </summary>
        public static Angle Random => new Angle(
            (float)Tools.dRandom.NextDouble() * PI * 2,
            isRadians: true);
    }
}
