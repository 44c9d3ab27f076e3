/*
 * Pooled state for one bomb particle. Reset restores the defaults, with Alpha at 1 and Color white
 * rather than zero, and returns the value to Allocations.BombParticles.
 */
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.Data
{
    public struct BombParticleData : IParticle
    {
        public int Tag;

        public Vector3 Position;

        public Vector3 Vector;
        public Vector3 Scale;

        public float Alpha;

        public Color Color;

        public float Life;
        public float Rotation;

        #region IParticle Members
        public bool FromPool { get; set; }
        public bool Initialized { get; set; }

        Vector3 IParticle.Position { get => Position; set => Position = value; }

        public void Reset()
        {
            // An uninitialized value is left as it is, so only particles that their emitter marked
            // Initialized reach the pool.
            if (!Initialized)
            {
                return;
            }

            Initialized = false;

            Tag = 0;

            Position = Vector3.Zero;

            Vector = Vector3.Zero;
            Scale = Vector3.Zero;

            Alpha = 1f;

            Color = Color.White;

            Life = 0;
            Rotation = 0;

            Allocations.BombParticles.Add(this);
        }
        #endregion
    }
}
