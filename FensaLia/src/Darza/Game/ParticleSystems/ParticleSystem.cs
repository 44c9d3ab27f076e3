/*
 * An abstract scene node that owns a list of particle values of type T and drives them each frame.
 * Update passes each value to the subclass's UpdateParticle, writes the returned value back into
 * its slot, and drops entries the subclass flags for removal. Draw sorts the list through the
 * subclass and then asks it to render each entry using the node's combined alpha, position, scale
 * and rotation terms. Because entries are read and stored by index, only the value UpdateParticle
 * returns is kept. A static factory maps effect names to concrete systems.
 */
using System;
using System.Collections.Generic;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using FensaLia.Darza.Game.ParticleSystems.Effects.HatEffects;
using FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems {
	public abstract class ParticleSystem<T> : Node where T : IParticle {
		public const float Default_Particle_Size = 0.13f;

		protected List<T> _particles = new List<T>();
		public bool Finished;
		public bool GameObjectRender;
		public Action OnFinish;
		public bool UseWorldScale;

		protected ParticleSystem() { }

		protected abstract T UpdateParticle(T data, ClientTime time, out bool remove);
		protected abstract void SortParticles();

		protected virtual bool InWorldSpace => false;
		protected virtual void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, T data) { }

		/// <summary>
		/// Guarded by Finished, so OnFinish fires at most once however often this is called.
		/// </summary>
		protected void Finish() {
			if (Finished) return;
			Finished = true;
			OnFinish?.Invoke();
		}

		/// <summary>
		/// Counts this node's live particles plus those of every descendant, recursing through the
		/// children.
		/// </summary>
		public override int GetChildParticles() {
			int childParticles = 0;
			for (int i = 0, c = _children.Count; i < c; i++) {
				childParticles += _children[i].GetChildParticles();
			}
			return childParticles + _particles.Count;
		}

		#region Render and Update

		/// <summary>
		/// Position of the node at the end of the previous Update, used to measure how far the
		/// emitter moved this frame.
		/// </summary>
		private Vector3 _lastPos;

		public override void Update(ClientTime time) {
			base.Update(time);
			// A previous position exactly at the origin is treated as unset and seeded, which
			// makes that frame's movement delta zero.
			if (_lastPos == Vector3.Zero) {
				_lastPos = Position;
			}
			Vector3 distancePositioned = Position - _lastPos;
			for (int i = 0, c = _particles.Count; i < c; i++) {
				T data = _particles[i];
				T upd = UpdateParticle(data, time, out bool shouldRemove);
				// World-space particles are moved against the node's motion, divided by Scale to
				// convert to local units. For example, a node that moves +2 on X at scale 2 shifts
				// each particle by -1, so the particle stays put in the world.
				if (InWorldSpace) {
					upd.Position -= distancePositioned / Scale;
				}
				_particles[i] = upd;
				// The updated value is stored before removal. Decrementing both c and i makes the
				// element that shifts into slot i get processed in this same pass.
				if (shouldRemove) {
					if (upd.FromPool) upd.Reset();
					_particles.RemoveAt(i);
					c--;
					i--;
				}
			}
			_lastPos = Position;
		}

		public override void Draw(GameRenderer renderer, float alpha) {
			if (Hidden) {
				return;
			}
			// Sorting runs on every draw, before rendering, so the draw order always follows the
			// subclass's ordering rule.
			SortParticles();
			float generalAlpha = alpha * Alpha;
			for (int i = 0, c = _particles.Count; i < c; i++) {
				T data = _particles[i];
				DrawParticleGameObject(renderer, generalAlpha, ExactPosition, _exactScale, _sin, _cos, data);
			}
		}
		#endregion

		/// <summary>
		/// Matches exact, case-sensitive names and returns null for any name it does not recognise,
		/// so callers must check the result.
		/// </summary>
		public static ParticleSystem<ParticleData> GetParticleSystem(string effect) {
			switch (effect) {
				case "Hearts": return new HeartEffect();
				case "Money": return new MoneyEffect();
				case "Skulls": return new SkullEffect();
				case "Snow": return new SnowEffect();
				case "Revive": return new ReviveEffect();
				case "Rampant": return new RampantEffect();
				case "Welretix": return new WelretixEffect();
				case "ChestBeam": return new ChestBeamEffect();
				case "Gold": return new GoldEffect();
				case "Plat": return new PlatinumEffect();
				case "Hell": return new HellEffect();
				case "Puzzle": return new PuzzleEffect();
				case "Shiny": return new ShinyEffect();

				case "Himmahome": return new HimmahomeEffect();
				case "AxisDust": return new AxisDustEffect();
				case "CupidQuiver": return new CupidQuiverEffect();
				default: return null;
			}
		}
	}
}
