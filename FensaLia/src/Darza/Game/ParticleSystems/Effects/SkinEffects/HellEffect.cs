/*
 * Emits animated flame sprites around the owner at a rate that depends on whether the owner is
 * moving. Update runs the base update, emits on a timer, and then recomputes the moving flag from
 * the owner's position. Each particle rises, fades in, holds, fades out, and is removed at 0.8 s.
 * Meanwhile UpdateParticle steps its Tag through the three frames stored in coords, which
 * DrawParticleGameObject uses to pick the sprite rectangle.
 */
using System;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
	public class HellEffect : ParticleSystem<ParticleData>
	{
		private const float Particle_Size = 0.5f;

		private const float Alpha_Threshold = 0.6f;

		private readonly GameTexture _texture;

		/// <summary>
		/// These are the three animation frames, indexed by a particle's Tag. They are all assumed
		/// to lie on the texture of Particle.Hell.
		/// </summary>
		private readonly Rectangle[] coords = new Rectangle[3];

		private readonly Vector2 _size;

		protected override bool InWorldSpace => true;

		private float _time;
		private float _prevTime;

		private Vector3 _oldPosition;
		private bool _moving;

		public HellEffect()
		{
			var sprite = TextureManager.GetParticle(Particle.Hell);
			_texture = sprite.Texture;
			coords[0] = sprite.Coords;
			coords[1] = TextureManager.GetParticle(Particle.HellB).Coords;
			coords[2] = TextureManager.GetParticle(Particle.HellC).Coords;
			_size = new Vector2(Particle_Size, Particle_Size);
			Emit(1);
		}

		public override void Update(ClientTime time)
		{
			base.Update(time);
			_time += time.ElapsedSec;

			if (_moving)
			{
				// While moving, the effect emits every 0.0225 s (about 44 per second); while idle,
				// every 0.30 s. Since _moving is recomputed after this block, the rate uses the
				// previous frame's movement.
				if (_time - _prevTime > 0.0225f)
				{
					Emit(1);
					_prevTime = _time;
				}
			}
			else
			{
				if (_time - _prevTime > 0.30f)
				{
					Emit(1);
					_prevTime = _time;
				}
			}

			// Only a change in X or Y beyond Float_Tolerance counts as movement, and Z is ignored.
			// With no Owner the flag stays false, so the idle rate applies.
			_moving = false;
			if (Owner != null)
			{
				if (Math.Abs(_oldPosition.X - Owner.Position.X) > Float_Tolerance)
				{
					 _moving = true;
				}

				if (Math.Abs(_oldPosition.Y - Owner.Position.Y) > Float_Tolerance)
				{
					_moving = true;
				}

				// _oldPosition starts as the zero vector, so the first update with an owner away
				// from the origin counts as moving.
				_oldPosition = Owner.Position;
			}
		}

		protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
		{
			var p = Node.RotateXYOrigin(data.Position * scale, sin, cos);
			var sz = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

			// Unlike the other skin effects, the rectangle is chosen per particle by Tag, the
			// sprite uses the particle's Rotation, and it is drawn with point sampling.
			renderer.DrawGameObject(
				_texture,
				coords[data.Tag],
				position + p,
				sz * -0.5f,
				sz,
				(float)Math.Sin(data.Rotation),
				(float)Math.Cos(data.Rotation),
				data.Color * (alpha * data.Alpha),
				Microsoft.Xna.Framework.Color.Black * alpha * data.Alpha,
				false,
				0f,
				-1,
				-1,
				SampleStates.Point,
				0f,
				null,
				false,
				false,
				false);
		}

		private void Emit(int amount)
		{
			for (var i = 0; i < amount; i++)
			{
				var particle = Allocations.BasicParticles.Take();
				particle.Initialized = true;
				particle.FromPool = true;
				particle.Tag = 0;
				// X and y lie in [-0.375, 0.375) and z in [-0.1125, 0.1125) after the 0.75 factor.
				particle.Position = new Vector3((float)dRandom.NextDouble() - 0.5f, (float)dRandom.NextDouble() - 0.5f, (float)dRandom.NextDouble() * 0.3f - 0.15f) * .75f;
				particle.Scale = new Vector3((float)dRandom.NextDouble() * .75f + .5f);
				particle.Color = Microsoft.Xna.Framework.Color.White;
				// The particle starts invisible; UpdateParticle fades it in. Fps is the countdown
				// in seconds until the next frame.
				particle.Alpha = 0f;
				particle.Fps = 0.25f;
				_particles.Add(particle);
			}
		}

		protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
		{
			data.Duration += time.ElapsedSec;
			data.Position.Z += (time.ElapsedSec * 1.15f);
			data.Fps -= time.ElapsedSec;
			// Every 0.25 s Tag advances 0 → 1 → 2 → 0. The % 3 keeps it a valid index into coords.
			if ((data.Fps <= 0) && (data.Tag != 3))
			{
				data.Tag = (data.Tag + 1) % 3;
				data.Fps = 0.25f;
			}
			// Alpha eases in over the first 0.2 s, keeps its last value until 0.3 s, then eases
			// out over 0.5 s. For example, at Duration 0.55 the step is 1 - 0.25/0.5 = 0.5 before
			// easing.
			if (data.Duration < 0.2f)
			{
				data.Alpha = NodeAction.ModifyStep(data.Duration / 0.2f, StepModifier.EaseOut);
			}
			else if (data.Duration > 0.3f)
			{
				data.Alpha = NodeAction.ModifyStep(1f - (data.Duration - 0.3f) / 0.5f, StepModifier.EaseIn);
			}

			// Removal at 0.8 s coincides with the fade-out step reaching 0.
			remove = data.Duration >= 0.8f;
			
			return data;
		}

		protected override void SortParticles()
		{
		}
	}
}
