/*
 * Holds the state of one loot boost particle as a mutable struct, and Reset returns it to default
 * values for reuse.
 */
using FensaLia.Darza;
using Microsoft.Xna.Framework;
using PoolSharp;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.Data
{
    public struct LootBoostParticleData : IParticle
    {
      public int Tag;
      public Vector3 Position;
      public Vector3 Scale;
      public Vector3 Vector;
      public float Alpha;
      public Color Color;
      public float Duration;
      public float Fps;
      public string State;
      public float Rotation;
      public int Frame;

      public bool FromPool { get; set; }

      public bool Initialized { get; set; }

      public void Reset()
      {
        // A second Reset does nothing until Initialized is set true again.
        if (!Initialized)
          return;
        Initialized = false;
        Tag = 0;
        Position = Vector3.Zero;
        Scale = Vector3.Zero;
        // After a reset, Alpha is 1, Color is white and Fps is 0.5, while Vector, Rotation and
        // Frame keep their values.
        Alpha = 1f;
        Color = Color.White;
        Duration = 0.0f;
        Fps = 0.5f;
        State = "";
      }

      Vector3 IParticle.Position
      {
        get => Position;
        set => Position = value;
      }
    }
}
