/*
 * Holds one blast particle's state as a pooled struct. Reset clears every field back to its
 * default and hands the value to Allocations.BlastParticles for reuse.
 */
using Microsoft.Xna.Framework;
using PoolSharp;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.Data
{
    public struct BlastParticleData : IParticle
    {
        public int Tag;

        public Vector3 Position;

        public Vector3 Vector;
        public Vector3 LastSpawn;
        public Vector3 Scale;

        public float Alpha;

        public Color Color;

        public float OriginalScale;

        public float Life;
        public float StartTime;
        public float Speed;

        public string State;

        #region IParticle Members
        public bool FromPool { get; set; }
        public bool Initialized { get; set; }

        Vector3 IParticle.Position { get => Position; set => Position = value; }

        public void Reset()
        {
            // Reset only acts on an initialized particle, and it clears Initialized first. A
            // second Reset on the same value therefore returns here instead of adding it to the
            // pool again.
            if (!Initialized)
            {
                return;
            }

            Initialized = false;

            Tag = 0;

            Position = Vector3.Zero;

            Vector = Vector3.Zero;
            LastSpawn = Vector3.Zero;
            Scale = Vector3.Zero;

            Alpha = 1f;

            Color = Color.White;

            OriginalScale = 0f;

            Life = 0f;
            StartTime = 0f;
            Speed = 0f;

            State = "";

            Allocations.BlastParticles.Add(this);
        }
        #endregion
    }
}
