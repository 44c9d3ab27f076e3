/*
 * Pooled state for a guild banner particle, carrying a radius, an Angle and a Speed besides
 * position, scale, color and life. Reset zeroes these fields and returns the value to
 * Allocations.GuildBannerParticles.
 */
using Microsoft.Xna.Framework;

using PoolSharp;
using JalbeVia.Geometry;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.Data
{
    public struct GuildBannerParticle : IParticle
    {
        public bool End;

        public Vector3 Position;

        public Vector3 Vector;
        public Vector3 Scale;

        public Color Color;
        public float Alpha;
        public float Life;

        public float CurrentRadius;
        public Angle Angle;
        public float Speed;

        public int Tag;

        #region IParticle Members
        public bool FromPool { get; set; }
        public bool Initialized { get; set; }

        Vector3 IParticle.Position { get => Position; set => Position = value; }

        public void Reset()
        {
            // Returns early for values never marked Initialized, which keeps them out of the pool.
            if (!Initialized)
            {
                return;
            }

            Initialized = false;

            End = false;

            Position = Vector3.Zero;

            Vector = Vector3.Zero;
            Scale = Vector3.Zero;

            Color = Color.White;
            Alpha = 1f;
            Life = 0f;

            CurrentRadius = 0f;
            // The Angle field is cleared by writing 0 to its Degrees rather than by assigning a
            // new Angle.
            Angle.Degrees = 0f;
            Speed = 0f;

            Tag = 0;

            Allocations.GuildBannerParticles.Add(this);
        }
        #endregion
    }
}
