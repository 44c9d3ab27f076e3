/*
 * Holds the state of one splash particle. On reset it clears the fields and adds the struct to
 * Allocations.SplashParticles.
 */
using FensaLia.Darza;
using Microsoft.Xna.Framework;
using PoolSharp;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.Data
{
    public struct SplashParticleData : IParticle
    {
      public Vector3 Position;
      public Vector3 Vector;
      public Vector3 Scale;
      public Color Color;
      public float HeightOffset;

      public bool FromPool { get; set; }

      public bool Initialized { get; set; }

      public void Reset()
      {
        if (!Initialized)
          return;
        Initialized = false;
        Position = Vector3.Zero;
        Vector = Vector3.Zero;
        Scale = Vector3.Zero;
        Color = Color.White;
        HeightOffset = 0.0f;
        // The struct is a value, so what is added is a copy of the cleared state. The Initialized
        // guard keeps a repeat reset from adding it twice.
        Allocations.SplashParticles.Add(this);
      }

      Vector3 IParticle.Position
      {
        get => Position;
        set => Position = value;
      }
    }
}
