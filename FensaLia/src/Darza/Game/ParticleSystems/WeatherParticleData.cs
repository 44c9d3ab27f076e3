/*
 * Holds per-particle weather state by value for pooled use. The IParticle members expose position
 * and the pool flags to the generic particle system.
 */
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems
{
    public struct WeatherParticleData : IParticle
    {
        public Vector3 Position;
        public Vector2 Size;
        public Color Color;
        public float Life;
        public float Rotation;
        public float Speed;

        public int Sprite;
        public float Alpha;

        #region IParticle Imp
        public bool FromPool { get; set; }
        public bool Initialized { get; set; }
        Vector3 IParticle.Position { get { return Position; } set { Position = value; } }
        #endregion

        public void Reset()
        {
            // Reset only clears a particle that is initialized and also clears the flag, so a
            // second Reset does nothing. Alpha returns to 1 and Color to white, not to zero.
            if (!Initialized)
                return;

            Initialized = false;
            Position = Vector3.Zero;
            Size = Vector2.Zero;
            Color = Color.White;
            Life = 0f;
            Rotation = 0f;
            Speed = 0f;
            Sprite = 0;
            Alpha = 1f;
        }
    }
}
