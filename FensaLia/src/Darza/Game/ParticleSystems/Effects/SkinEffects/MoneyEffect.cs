/*
 * Shows green dollar sprites that appear in a square above the owner and sink while fading. The
 * constructor emits one particle. Each Tag 0 particle emits one Tag 0 successor on the frame its
 * alpha crosses Alpha_Threshold, so the stream never stops. Drawing places each sprite at the
 * owner position plus its rotated, scaled offset.
 */
using JalbeVia.Data;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects.SkinEffects
{
	public class MoneyEffect : ParticleSystem<ParticleData>
	{
		private const float Money_Size = 0.25f;

		private const float Alpha_Threshold = 0.6f;

		private readonly GameTexture _texture;

		private readonly Rectangle _coords;

		private readonly Vector2 _size;

		protected override bool InWorldSpace => true;

		public MoneyEffect()
		{
			GameObjectRender = true;
			var sprite = TextureManager.GetParticle(Particle.Dollar);
			_texture = sprite.Texture;
			_coords = sprite.Coords;
			_size = new Vector2(Money_Size, Money_Size);
			Emit(1, 0);
		}

		protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
		{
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
				var particle = Allocations.BasicParticles.Take();
				particle.Initialized = true;
				particle.FromPool = true;
				particle.Tag = tag;
				// X and y lie in [-0.5, 0.5), and z lies in [0.7, 1.1), so dollars start above the
				// owner.
				particle.Position = new Vector3((float)(dRandom.NextDouble() - .5), (float)(dRandom.NextDouble() - .5), 0.1f + (float) (dRandom.NextDouble() * 0.4 + 0.6));
				particle.Scale = new Vector3(1f, 1f, 1f);
				particle.Color = Microsoft.Xna.Framework.Color.Green;
				particle.Alpha = 1;
				_particles.Add(particle);
			}
		}

		protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
		{
			// Alpha falls 1 per second while z drops 1/1.5 per second. Over its 1 s life, a dollar
			// starting at z 0.7 ends near 0.03.
			var alpha = data.Alpha - time.ElapsedSec;
			data.Position.Z -= (time.ElapsedSec / 1.5f);

			// Spawn new particle
			if (data.Alpha > Alpha_Threshold && alpha <= Alpha_Threshold && data.Tag == 0)
			{
				// The single iteration passes i = 0 as the tag, so each successor qualifies to
				// spawn the next one.
				for (var i = 0; i < 1; i++)
				{
					Emit(1, i);
				}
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
