/*
 * Holds the state of one tether particle: start and end points, scales, timing values and phase
 * flags. Reset clears them all and adds a copy of the cleared struct to
 * Allocations.TetherParticles.
 */
using FensaLia.Darza;
using Microsoft.Xna.Framework;
using PoolSharp;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.Data
{
    public struct TetherParticleData : IParticle
    {
      public int Tag;
      public Vector3 Position;
      public Vector3 EndPosition;
      public Vector3 Scale;
      public Vector3 StartScale;
      public float Alpha;
      public Color Color;
      public float Index;
      public float TotalTime;
      public float StopDuration;
      public float AddedAngle;
      public Vector3 Tangent;
      public float DissipateTime;
      public bool Starting;
      public bool Growing;
      public float StartTime;
      public string State;

      public bool FromPool { get; set; }

      public bool Initialized { get; set; }

      public void Reset()
      {
        // Only an initialized particle is cleared and added, so calling Reset twice adds it once.
        if (!Initialized)
          return;
        Initialized = false;
        Tag = 0;
        Position = Vector3.Zero;
        EndPosition = Vector3.Zero;
        Scale = Vector3.Zero;
        StartScale = Vector3.Zero;
        Alpha = 1f;
        Color = Color.White;
        Index = 0.0f;
        TotalTime = 0.0f;
        StopDuration = 0.0f;
        AddedAngle = 0.0f;
        Tangent = Vector3.Zero;
        DissipateTime = 0.0f;
        Starting = false;
        Growing = false;
        StartTime = 0.0f;
        State = "";
        Allocations.TetherParticles.Add(this);
      }

      /// <summary>
      /// This explicit interface member maps onto the Position field. When the struct is reached
      /// through IParticle it is boxed, so a set changes the boxed copy and not the original
      /// variable.
      /// </summary>
      Vector3 IParticle.Position
      {
        get => Position;
        set => Position = value;
      }
    }
}
