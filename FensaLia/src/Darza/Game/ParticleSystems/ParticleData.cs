/*
 * A per-particle value record that a particle system keeps in a list and rewrites each frame.
 * FromPool marks values that get Reset on removal. Initialized gates Reset so an already-cleared
 * value is not cleared twice.
 */
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems {
	public struct ParticleData : IParticle {
		public int Tag;
		public Vector3 Position;
		public Vector3 Scale;
		public float Alpha;
		public Color Color;

		public float Fps;
		public float Duration;

		public float Rotation;
		public string State;

		public Vector3 Vector;

		public bool FromPool { get; set; }
		public bool Initialized { get; set; }

		public void Reset() {
			// Does nothing unless Initialized is set, and clears that flag first, so a second call
			// is a no-op until the value is initialized again.
			if (!Initialized) return;
			Initialized = false;
			Tag = 0;
			Position = Vector3.Zero;
			Scale = Vector3.Zero;
			Alpha = 1;
			Color = Color.White;
			Fps = 0.5f;
			Duration = 0;
			Rotation = 0;
			State = "";
			Vector = Vector3.Zero;
		}

		/// <summary>
		/// Explicit interface member that maps IParticle.Position onto the public field, so generic
		/// particle code reads and writes the same value.
		/// </summary>
		Vector3 IParticle.Position { get => Position; set => Position = value; }
	}
}
