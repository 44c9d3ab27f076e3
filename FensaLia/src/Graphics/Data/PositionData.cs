/*
 * Holds position, origin and rotation with a cached sine and cosine; the constructor sets Cos to 1
 * to match zero rotation, unlike default(PositionData).
 */
using Microsoft.Xna.Framework;

namespace FensaLia.Graphics.Data
{
    public struct PositionData
    {
        public Vector3 Position;
        public Vector2 Origin;
        public float Rotation, Sin, Cos;

        public PositionData(Vector3 position, Vector2 origin)
        {
            Position = position;
            Origin = origin;
            Rotation = 0;
            Sin = 0;
            Cos = 1;
        }
    }
}
