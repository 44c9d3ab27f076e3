/*
 * Emits a continuous column of pale-to-dark blue squares that rise quickly above the owner while
 * swaying sideways. Like the other skin effects, it keeps itself going: the constructor emits one
 * particle, and each particle emits one successor when its fading alpha crosses Alpha_Threshold.
 * Emit stores each particle's starting position and two random polarities in its State string.
 * UpdateParticle parses that string every frame to compute the sway from the starting point.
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
	public class ChestBeamEffect : ParticleSystem<ParticleData>
	{
		private const float Skull_Size = 0.2f;

		private const float Alpha_Threshold = 0.95f;

		private readonly GameTexture _texture;

		private readonly Rectangle _coords;

		private readonly Vector2 _size;

		protected override bool InWorldSpace => true;

		/// <summary>
		/// Emit picks one of these three colours at random for each particle.
		/// </summary>
		private static Microsoft.Xna.Framework.Color[] Colors = new Microsoft.Xna.Framework.Color[]
		{
			ColorUtils.GetColor("#cdeaed", 1f),
			ColorUtils.GetColor("#7c9cbc", 1f),
			ColorUtils.GetColor("#4c4c7c", 1f)
		};

		public ChestBeamEffect()
		{
			var sprite = TextureManager.GetParticle(Particle.Square);
			_texture = sprite.Texture;
			_coords = sprite.Coords;
			_size = new Vector2(Skull_Size, Skull_Size);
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
				Microsoft.Xna.Framework.Color.Black * alpha * data.Alpha
			);
		}

		private void Emit(int amount, int tag)
		{
			for (var i = 0; i < amount; i++)
			{
				var angle = (float)dRandom.NextDouble() * MathHelper.Pi * 2;
				// Scale lies in [0.65, 0.85), because Skull_Size doubles here as the random range.
				var s = (float)dRandom.NextDouble() * Skull_Size + .65f;

				var particle = Allocations.BasicParticles.Take();
				particle.Initialized = true;
				particle.FromPool = true;
				particle.Tag = tag;
				// The circle radius is 1.5 and z lies in (-2.5, -2.3]. Multiplying by a random
				// factor in (-0.6, 0] flips the direction, puts x and y within 0.9 of the centre,
				// and makes z positive, from 0 up to 1.5.
				particle.Position = new Vector3((float)Math.Cos(angle) * 1.5f, (float)Math.Sin(angle) * 1.5f, -2.3f + (float)(dRandom.NextDouble() * -.2)) * (float)dRandom.NextDouble() * -.6f;
				particle.Scale = new Vector3(s, s, s);
				particle.Color = Colors[dRandom.Next(Colors.Length)];
				particle.Alpha = 1;
				// The fields are the start x, y, z and then the x and y polarities, joined with
				// "|". UpdateParticle reads them back by index 0 to 4, so the order here and there
				// must match.
				particle.State =  particle.Position.X + "|" + particle.Position.Y + "|" + particle.Position.Z + "|" + dRandom.Polarity() + "|" + dRandom.Polarity();
				_particles.Add(particle);
			}
		}

		protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
		{
			// Alpha falls 0.5 per second, so a particle lives 2 s and crosses 0.95 after 0.1 s.
			// That keeps about twenty particles alive.
			var alpha = data.Alpha - time.ElapsedSec * .5f;

			var stateData = data.State.Split("|");
			var x = float.Parse(stateData[0]);
			var y = float.Parse(stateData[1]);
			var z = float.Parse(stateData[2]);
			var xMult = float.Parse(stateData[3]);
			var yMult = float.Parse(stateData[4]);
			
			
			// Z rises 3 units per second. X and Y are recomputed from the stored start, not the
			// current value, so the sway is sin(z - z0) × 0.33 × polarity and never drifts. Both
			// axes swing in the same phase.
			data.Position.Z += (time.ElapsedSec * 3);
			data.Position.X = x + (float)Math.Sin(data.Position.Z - z) * .33f * xMult;
			data.Position.Y = y + (float)Math.Sin(data.Position.Z - z) * .33f * yMult;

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
