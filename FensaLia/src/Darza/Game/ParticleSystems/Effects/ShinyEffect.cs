/*
 * Loops a six-frame sparkle at a small random offset. The constructor schedules the first Emit
 * after a random delay, and LateUpdate then spawns another every 1.55 s. UpdateParticle steps each
 * particle through frames by Tag, fades it from frame 3 and removes it when alpha reaches zero.
 */
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects;

public class ShinyEffect : ParticleSystem<ParticleData>
{
	private const float LifeTime = 0.2f;

	private readonly GameTexture _texture;

	private readonly Rectangle[] _coords;

	private readonly Vector2 _size;

	private float _timer;

	private bool _started;

	public ShinyEffect()
	{
		_coords = new Rectangle[6];
		_size = new Vector2(1.25f) * 0.4f;
		for (int i = 0; i < 6; i++)
		{
			// Six consecutive Particle values form the frames; all are drawn with the first
			// sprite's texture.
			Sprite particle = TextureManager.GetParticle((Particle)(96 + i));
			_coords[i] = particle.Coords;
			if (i == 0)
			{
				_texture = particle.Texture;
			}
		}
		base.AddDelayedAction(dRandom.NextFloat() * 2f, Emit);
	}

	private void Emit()
	{
		_started = true;
		ParticleData item = Allocations.BasicParticles.Take();
		item.Initialized = true;
		item.FromPool = true;
		item.Position = new Vector3(0f, 0f, 1f);
		item.Scale = new Vector3(1f);
		item.Alpha = 1f;
		item.Color = Color.White;
		item.Tag = 0;
		item.Duration = 0.3f;
		// This second assignment is the spawn offset; a draw of 0.5 for both values puts it at (0,
		// 0.5, 0).
		item.Position = new Vector3(dRandom.NextFloat() - 0.5f, (dRandom.NextFloat() + 0.5f) * 0.5f, 0f);
		_particles.Add(item);
	}

	protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
	{
		Vector2 vector = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
		renderer.DrawGameObject(_texture, _coords[data.Tag], position + Node.RotateXYOrigin(data.Position * scale, sin, cos), vector * -0.5f, vector, 0f, 1f, data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, 0f, -1, -1, SampleState, 0f, null, false, false, true);
	}

	protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
	{
		// Frame 0 lasts 0.3 s and the others 0.2 s each. Tag 3 arrives at 0.7 s and tag 5 at 1.1
		// s, where stepping stops. Fading at 1.25 per second from 0.7 s empties alpha at 1.5 s.
		data.Duration -= time.LogicElapsedSec;
		if (data.Tag >= 3)
		{
			data.Alpha -= time.ElapsedSec * 1.25f;
		}
		if (data.Tag != 5 && data.Duration <= 0f)
		{
			data.Duration = 0.2f;
			data.Tag = (data.Tag + 1) % 6;
		}
		remove = data.Alpha <= 0f;
		return data;
	}

	protected override void SortParticles()
	{
	}

	public override void LateUpdate(ClientTime time)
	{
		base.LateUpdate(time);
		if (_started)
		{
			_timer += time.ElapsedSec;
			// Counting starts only after the first delayed Emit; the 1.55 s gap lets the previous
			// sparkle finish its roughly 1.5 s run first.
			if (_timer > 1.55f)
			{
				_timer = 0f;
				Emit();
			}
		}
	}
}
