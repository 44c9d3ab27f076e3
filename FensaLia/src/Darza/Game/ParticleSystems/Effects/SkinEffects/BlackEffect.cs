/*
 * Runs a self-renewing stream of small black squares that start at random points above the owner
 * and sink while they fade. The constructor emits one particle. UpdateParticle lowers each
 * particle's alpha and height every frame, and on the one frame where alpha crosses
 * Alpha_Threshold it emits exactly one successor, so the chain keeps itself going without a timer.
 * DrawParticleGameObject places each particle relative to the owner's position and scale.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
	public class BlackEffect : ParticleSystem<ParticleData>
	{
		private const float Skull_Size = 0.25f;

		private const float Alpha_Threshold = 0.80f;

		private readonly GameTexture _texture;

		private readonly Rectangle _coords;

		private readonly Vector2 _size;

		protected override bool InWorldSpace => true;

		public BlackEffect()
		{
			var sprite = TextureManager.GetParticle(Particle.Square);
			_texture = sprite.Texture;
			_coords = sprite.Coords;
			_size = new Vector2(Skull_Size, Skull_Size);
			Emit(1, 0);
		}

		protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
		{
			// The particle offset is scaled by the owner scale, passed with sin and cos through
			// Node.RotateXYOrigin, and added to the owner position. The origin of minus half the
			// size centres the sprite on that point.
			var p = Node.RotateXYOrigin(data.Position * scale, sin, cos);
			var sz = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

			renderer.DrawGameObject(
				_texture,
				_coords,
				position + p,
				sz * -0.5f,
				sz,
				0f,
				1,
				data.Color * (alpha * data.Alpha),
				Microsoft.Xna.Framework.Color.Black * alpha * data.Alpha);
		}

		private void Emit(int amount, int tag)
		{
			for (var i = 0; i < amount; i++)
			{
				var angle = (float)dRandom.NextDouble() * MathHelper.Pi * 2;
				// Uniform scale factor in [0.65, 0.85).
				var s = (float)dRandom.NextDouble() * .2f + .65f;

				var particle = Allocations.BasicParticles.Take();
				particle.Initialized = true;
				particle.FromPool = true;
				particle.Tag = tag;
				// A random unit-circle direction with z in [2.3, 2.5), multiplied by a random
				// factor in [0, 0.6). So x and y stay within 0.6 of the centre, and z ranges from
				// 0 up to 1.5.
				particle.Position = new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle), 2.3f + (float)(dRandom.NextDouble() * .2)) * (float)dRandom.NextDouble() * .6f;
				particle.Scale = new Vector3(s, s, s);
				particle.Color = Microsoft.Xna.Framework.Color.Black;
				particle.Alpha = 1;
				_particles.Add(particle);
			}
		}

		protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
		{
			// Alpha falls 1 per second, so a particle lives about 1 s and reaches 0.80 after 0.2
			// s. That gives roughly five particles alive at once, each sinking at 1/1.5 units per
			// second.
			var alpha = data.Alpha - time.ElapsedSec;
			data.Position.Z -= (time.ElapsedSec / 1.5f);

			// Spawn new particle
			if (data.Alpha > Alpha_Threshold && alpha <= Alpha_Threshold)
			{
				Emit(1, 0);
			}

			data.Alpha = alpha;
			
			remove = alpha <= 0f;
			
			return data;
		}

		protected override void SortParticles()
		{
		}
	}
}
