/*
 * Shows red hearts that appear at random points around the owner and float upward as they fade.
 * The constructor emits one heart. UpdateParticle fades and raises each heart, and on the frame
 * its alpha crosses Alpha_Threshold it emits exactly one new heart, forming an endless chain.
 * Unlike the sibling effects, Emit builds each particle with a new ParticleData instance instead
 * of taking one from Allocations.BasicParticles.
 */
using System;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
	public class HeartEffect : ParticleSystem<ParticleData>
	{
		private const float Heart_Size = 0.25f;

		private const float Alpha_Threshold = 0.7f;

		private readonly GameTexture _texture;

		private readonly Rectangle _coords;

		private readonly Vector2 _size;

		protected override bool InWorldSpace => true;

		public HeartEffect()
		{
			GameObjectRender = true;
			var sprite = TextureManager.GetParticle(Particle.Heart);
			_texture = sprite.Texture;
			_coords = sprite.Coords;
			_size = new Vector2(Heart_Size, Heart_Size);
			Emit(1, 0);
		}

		protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
		{
			var p = Node.RotateXYOrigin(data.Position * scale, sin, cos);
			var sz = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);

			// Passing 0 and 1 where HellEffect passes the sine and cosine of a rotation draws the
			// heart unrotated.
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
				var posX = (float)Math.Cos(angle);
				var posY = (float)Math.Sin(angle);
				var posZ = (float)(dRandom.NextDouble() * .4);
				var particle = new ParticleData
				{
					Initialized = true,
					FromPool = true,
					Tag = tag,
					Position = new Vector3(posX, posY, posZ) * (float)dRandom.NextDouble() * .8f,
					Scale = new Vector3(1f, 1f, 1f),
					Color = Microsoft.Xna.Framework.Color.Red,
					Alpha = 1
				};
				_particles.Add(particle);
			}
		}

		protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
		{
			// Alpha drops 1 per second, giving a 1 s life. The 0.7 threshold is crossed after 0.3
			// s, so a new heart appears about every 0.3 s.
			var alpha = data.Alpha - time.ElapsedSec;
			data.Position.Z += (time.ElapsedSec / 1.5f);

			// Spawn new heart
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
