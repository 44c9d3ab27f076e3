/*
 * Plays a level-up burst that follows an owner object. LateUpdate keeps the system on the owner
 * and adds seven upward streaks (Tag 1) every 0.1 s. After 1.5 s it lowers the system alpha and
 * detaches once that alpha reaches zero. Emit1 adds a ring of orbiting points (Tag 0).
 * UpdateParticle handles the ring and streak motion separately by Tag, and each one fades in
 * through State "1".
 */
using System;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects;

public class LevelUpEffect : ParticleSystem<ParticleData>
{
	private Vector2 _size;

	private GameTexture _texture1;

	private Rectangle _coords1;

	private GameTexture _texture2;

	private Rectangle _coords2;

	/// <summary>
	/// Countdown to the next streak burst; LateUpdate resets it to 0.1, so seven streaks are added
	/// about ten times a second.
	/// </summary>
	private float _explosionTime = 0.1f;

	/// <summary>
	/// Seconds the system stays at full alpha before LateUpdate starts fading it at one unit per
	/// second.
	/// </summary>
	private float _lifetime = 1.5f;

	private GameObject _owner;

	public LevelUpEffect(GameObject owner)
	{
		_owner = owner;
		Sprite particle = TextureManager.GetParticle(Particle.Star);
		_texture1 = particle.Texture;
		_coords1 = particle.Coords;
		Sprite particle2 = TextureManager.GetParticle(Particle.Square);
		_texture2 = particle2.Texture;
		_coords2 = particle2.Coords;
		_size = new Vector2(0.5f, 0.5f);
	}

	protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, ParticleData data)
	{
		GameTexture gameTexture = ((data.Tag == 0) ? _texture2 : _texture2);
		Rectangle coords = ((data.Tag == 0) ? _coords2 : _coords2);
		// Base size 0.5 times particle and system scale: a streak (scale 0.2 by 0.5) at system
		// scale 1 draws 0.1 wide and 0.25 tall, and the -0.5 offset centres it.
		Vector2 vector = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
		// The offset uses sin 0 and cos 1, so the particle position is not rotated and only the
		// sprite turns by data.Rotation; fill and black outline both fade with system and particle
		// alpha.
		renderer.DrawGameObject(gameTexture, coords, position + Node.RotateXYOrigin(data.Position * scale, 0f, 1f), vector * -0.5f, vector, MathF.Sin(data.Rotation), MathF.Cos(data.Rotation), data.Color * (alpha * data.Alpha), Color.Black * alpha * data.Alpha, false, 0f, -1, -1, SampleState, 0f, null, false, false, true);
	}

	public void Emit1(int amount = 100)
	{
		for (int i = 0; i < amount; i++)
		{
			// Duration holds the particle's fraction of the ring, which UpdateParticle turns back
			// into an angle; with 100 particles they sit 3.6 degrees apart on a unit circle at
			// height 0.5.
			float num = (float)i / (float)amount;
			float num2 = (float)Math.PI * 2f * num;
			float num3 = 1f;
			ParticleData item = Allocations.BasicParticles.Take();
			item.Tag = 0;
			item.FromPool = true;
			item.Color = new Color(0f, dRandom.NextFloat(0.9f, 1f), dRandom.NextFloat(0.9f, 1f), 1f);
			item.Position = new Vector3(MathF.Cos(num2) * num3, MathF.Sin(num2) * num3, 0.5f);
			item.Scale = new Vector3(0.2f, 0.2f, 0.2f);
			item.Alpha = 0f;
			item.Fps = dRandom.NextFloat(0.2f, 3f);
			item.State = "1";
			item.Duration = num;
			_particles.Add(item);
		}
	}

	public void Emit2(int amount = 20)
	{
		for (int i = 0; i < amount; i++)
		{
			// Angles run from π/4 up to just under 3π/4, an upward fan; with 7 particles, i = 6
			// gives about 2.13 rad.
			float num = (float)Math.PI / 2f * ((float)i / (float)amount) + (float)Math.PI / 4f;
			ParticleData item = Allocations.BasicParticles.Take();
			item.Tag = 1;
			item.FromPool = true;
			item.Color = new Color(0f, dRandom.NextFloat(0.9f, 1f), dRandom.NextFloat(0.9f, 1f), 1f);
			item.Position = new Vector3((dRandom.NextFloat() - 0.5f) * 2f, (dRandom.NextFloat() - 0.5f) * 2f, 0f);
			item.Scale = new Vector3(0.2f, 0.5f, 0.25f);
			item.Alpha = 0f;
			item.Fps = dRandom.NextFloat(0.5f, 1f);
			// Y and Z share the sine, so streaks climb and rise together; Rotation turns the tall
			// sprite to point along its travel.
			item.Vector = new Vector3(MathF.Cos(num), MathF.Sin(num), MathF.Sin(num));
			item.Rotation = num - (float)Math.PI / 2f;
			item.State = "1";
			_particles.Add(item);
		}
	}

	protected override ParticleData UpdateParticle(ParticleData data, ClientTime time, out bool remove)
	{
		if (data.Tag == 0)
		{
			// Ring points recompute X and Y from Duration each frame, keeping radius 1 while
			// Duration grows 0.3 per second, one turn about every 3.3 s.
			float num = (float)Math.PI * 2f * data.Duration;
			data.Position.X = MathF.Cos(num);
			data.Position.Y = MathF.Sin(num);
			data.Duration += time.ElapsedSec * 0.3f;
			switch (data.State)
			{
			case "2":
				break;
			case "1":
				// Fades in at 7 per second, full in about 0.14 s, then holds in state "2".
				data.Alpha += 7f * time.ElapsedSec;
				if (data.Alpha >= 1f)
				{
					data.State = "2";
				}
				break;
			}
		}
		else
		{
			data.Duration += time.ElapsedSec;
			// Speed grows with age: with Fps 0.5 it is 2.5 units per second at birth and 5 after
			// one second.
			data.Position += data.Vector * 5f * time.ElapsedSec * data.Fps * (data.Duration + 1f);
			switch (data.State)
			{
			case "1":
				if (data.Alpha < 1f)
				{
					data.Alpha += 7f * time.ElapsedSec;
				}
				if (data.Alpha > 1f)
				{
					data.State = "2";
				}
				break;
			case "2":
				// Streaks fade out at one unit per second; remove is false on every path, so
				// particles stay until the whole effect detaches.
				data.Alpha -= time.ElapsedSec;
				break;
			}
		}
		remove = false;
		return data;
	}

	protected override void SortParticles()
	{
	}

	public override void LateUpdate(ClientTime time)
	{
		base.LateUpdate(time);
		// Copied each frame after base.LateUpdate so the effect tracks its owner.
		Position = _owner.Position;
		_lifetime -= time.ElapsedSec;
		_explosionTime -= time.ElapsedSec;
		if (_explosionTime <= 0f)
		{
			Emit2(7);
			_explosionTime = 0.1f;
		}
		if (_lifetime <= 0f)
		{
			Alpha -= time.ElapsedSec;
		}
		// Streaks keep coming during the fade; detachment happens once system alpha hits zero.
		if (Alpha <= 0f)
		{
			RemoveFromParent();
		}
	}
}
