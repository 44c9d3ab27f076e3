/*
 * Runs an endless chain of Welretix item icons that sink and fade in world space. The constructor
 * resolves the sprite from game data and emits the first icon. Each UpdateParticle call lowers and
 * fades an icon, removes it at zero alpha and emits a successor once its alpha passes 0.6. Every
 * icon is drawn with the same texture at a size of 0.25 times the particle and system scale.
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
	/// <summary>
	/// Falling item icon, looked up by object name. That name must exist in GameData.
	/// </summary>
	public class WelretixEffect : ParticleSystem<ParticleData>
	{
		private const float Welretix_Size = 0.25f;

		private const float Alpha_Threshold = 0.6f;

		private readonly GameTexture _texture;

		private readonly Rectangle _coords;

		private readonly Vector2 _size;

		protected override bool InWorldSpace => true;

		public WelretixEffect()
		{
			GameObjectRender = true;
			var info = GameData.Shared.ObjectsId["Welretix"];
			var sprite = TextureManager.GetSprite(info.File, (int)info.Index);
			_texture = sprite.Texture;
			_coords = sprite.Coords;
			_size = new Vector2(Welretix_Size, Welretix_Size);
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
				// Y is fixed at 1. Z is 1.1 plus a value from -2.0 to -1.0, so it starts between
				// -0.9 and 0.1.
				particle.Position = new Vector3((float)(dRandom.NextDouble() - 0.5), 1, 1.1f + (float)(dRandom.NextDouble() - 1.4 - .6));
				particle.Scale = new Vector3(1f, 1f, 1f);
				particle.Color = Microsoft.Xna.Framework.Color.White;
				particle.Alpha = 1;
				_particles.Add(particle);
			}
		}

		protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
		{
			// Fades at 1 per second while sinking 0.67 units over its 1s life.
			var alpha = data.Alpha - time.ElapsedSec;
			// Over its 1s life, an icon that starts at Z -0.9 ends near -1.57.
			data.Position.Z -= (time.ElapsedSec / 1.5f);

			// Spawn new particle
			if (data.Alpha > Alpha_Threshold && alpha <= Alpha_Threshold && data.Tag == 0)
			{
				// Emits one icon with tag 0, so the chain continues. For example, an alpha of 0.65
				// with a 0.1s step gives 0.55, which crosses 0.6 and emits once.
				for (var i = 0; i < 1; i++)
				{
					Emit(1, i);
				}
			}

			data.Alpha = alpha;
			
			// A step that takes alpha to zero or below removes the icon in that same frame.
			remove = alpha <= 0f;
			
			return data;
		}

		protected override void SortParticles()
		{
		}
	}
}
