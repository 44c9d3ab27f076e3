/*
 * Bursts an object into spinning triangle shards coloured from its sprite palette. The constructor
 * samples the palette, sizes the shards from the size argument and emits them once. UpdateParticle
 * moves each shard through Burst, Rise, Fade Away and Despawn, using StartTime as the timer for
 * each phase. When Prefs.sao is set or the object is a Character, drawing shows white shards with
 * a cyan outline.
 */
using System;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects;

public class SAODeathEffect : ParticleSystem<BlastParticleData>
{
	private static readonly Vector3 _leadParticleSize = new Vector3(2f);

	private const float Splash_Fly_Time = 0.75f;

	private const float Splash_Fly_Height = 0.5f;

	private const float Trail_Particle_Lifetime = 1f;

	private const float Trail_Speed_Min = 0.4f;

	private const float Trail_Speed_Range = 0.4f;

	private const float Lead_Particle_Scale = 2f;

	private readonly GameTexture _texture;

	private readonly Rectangle _coords;

	private readonly Rectangle _coords2;

	private readonly Vector2 _size;

	private readonly Vector3 _targetVector;

	private float _time;

	private float _angle;

	private GameObject _obj;

	/// <summary>
	/// Sampled once in the constructor; each shard picks one entry at random.
	/// </summary>
	private Color[] _colors;

	private static Color[] DefaultColors = new Color[2]
	{
		Color.Red,
		Color.DarkRed
	};

	public SAODeathEffect(GameObject obj, float size)
	{
		_obj = obj;
		_colors = GetColors();
		Sprite particle = TextureManager.GetParticle(Particle.Triangle);
		Sprite particle2 = TextureManager.GetParticle(Particle.Square);
		_texture = particle.Texture;
		_coords = particle.Coords;
		_coords2 = particle2.Coords;
		// Shard size never goes below twice the default: size 1 gives 2×, size 3 gives 3×. Count
		// is 5 per unit of size, truncated, so size 1 gives 5 and anything under 0.2 gives none.
		_size = new Vector2(Default_Particle_Size, Default_Particle_Size) * Math.Max(size, 2f);
		Emit((int)(5f * size), size * 0.75f);
	}

	private Color[] GetColors()
	{
		Color[] result = null;
		Sprite sprite;
		// An Object3d supplies a random sprite, any other object its current animation frame. A
		// null object or a missing palette falls back to red and dark red, and Emit catches an
		// empty palette.
		if (_obj is Object3d obj)
		{
			sprite = obj.GetRandomSprite();
		}
		else
		{
			sprite = _obj?.CurrentAnimation.Current;
		}
		if (sprite != null)
		{
			result = sprite.Colors;
		}
		if (result == null)
		{
			result = new Color[2]
			{
				Color.Red,
				Color.DarkRed
			};
		}
		return result;
	}

	private void Emit(int amount, float speed)
	{
		for (int i = 0; i < amount; i++)
		{
			Color[] array = _colors;
			if (array == null || array.Length == 0)
			{
				array = DefaultColors;
			}
			BlastParticleData blastParticleData = Allocations.BlastParticles.Take();
			blastParticleData.Initialized = true;
			blastParticleData.FromPool = true;
			blastParticleData.Position = new Vector3(0f, 0f, 0.5f);
			blastParticleData.Scale = new Vector3(1f);
			blastParticleData.State = "Burst";
			blastParticleData.Alpha = 1f;
			blastParticleData.Color = array[dRandom.Next(array.Length)];
			// X comes from a full-circle cosine while Y and Z use separate sines of angles in
			// [-π/4, 5π/4], so shards lean upward and the vector is not unit length.
			blastParticleData.Vector = new Vector3(MathF.Cos(dRandom.NextFloat(0f, (float)Math.PI * 2f)), MathF.Sin(dRandom.NextFloat(-(float)Math.PI / 4f, 5f * (float)Math.PI / 4f)), MathF.Sin(dRandom.NextFloat(-(float)Math.PI / 4f, 5f * (float)Math.PI / 4f)));
			// Life serves as the sprite's rotation angle and OriginalScale as its spin rate.
			blastParticleData.StartTime = 1f;
			blastParticleData.Speed = dRandom.NextFloat(1f, 2f) * speed;
			blastParticleData.Life = dRandom.NextFloat(0f, (float)Math.PI);
			blastParticleData.OriginalScale = dRandom.NextFloat(0f, (float)Math.PI / 4f);
			// Drawing divides Tag by 10, so Tag 10 is full size and Tag 9 is 90%.
			blastParticleData.Tag = dRandom.Next(9, 12);
			_particles.Add(blastParticleData);
		}
	}

	protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, BlastParticleData data)
	{
		Rectangle coords = ((data.Tag == 0) ? _coords : _coords);
		Color black = Color.Black;
		Color color = data.Color;
		if (Prefs.sao || _obj is Character)
		{
			black = Color.Cyan * 0.5f;
			color = Color.White;
		}
		Vector2 vector = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y) * ((float)data.Tag / 10f);
		renderer.DrawGameObject(_texture, coords, position + Node.RotateXYOrigin(data.Position * scale, sin, cos), vector * -0.5f, vector, MathF.Sin(data.Life), MathF.Cos(data.Life), color * alpha * data.Alpha, black * alpha * data.Alpha, false, 0f, -1, -1, SampleState, 0f, null, true, false, true);
	}

	protected override BlastParticleData UpdateParticle(BlastParticleData data, ClientTime time, out bool remove)
	{
		remove = false;
		switch (data.State)
		{
		case "Burst":
		{
			// Burst lasts 0.5 s as StartTime drops 2 per second. The eased factor slows the shard
			// but never below 20% of its speed, and it spins five times faster than in later
			// phases.
			float num2 = NodeAction.ModifyStep(data.StartTime, StepModifier.Step2);
			data.StartTime -= time.ElapsedSec * 2f;
			data.Position += data.Vector * time.ElapsedSec * 2f * data.Speed * MathF.Max(0.2f, num2);
			data.Life += data.OriginalScale * time.ElapsedSec * 5f;
			if (data.StartTime <= 0f)
			{
				data.State = "Rise";
				data.StartTime = 1f;
			}
			break;
		}
		case "Rise":
		{
			// Rise lasts one second, lifting Z at three times speed through an eased ramp floored
			// at 0.2, while sideways drift drops to a fifth of speed.
			float num4 = 1f - NodeAction.ModifyStep(data.StartTime, StepModifier.Step1);
			data.Position.Z += time.ElapsedSec * data.Speed * MathF.Max(0.2f, num4) * 3f;
			data.Position.X += data.Vector.X * time.ElapsedSec * data.Speed * 0.2f;
			data.Position.Y += data.Vector.Y * time.ElapsedSec * data.Speed * 0.2f;
			data.Life += data.OriginalScale * time.ElapsedSec;
			data.StartTime -= time.ElapsedSec;
			if (data.StartTime <= 0f)
			{
				data.State = "Fade Away";
				data.StartTime = 1f;
			}
			break;
		}
		case "Fade Away":
		{
			data.Position.Z += time.ElapsedSec * data.Speed * 3f;
			data.Position.X += data.Vector.X * time.ElapsedSec * data.Speed * 0.2f;
			data.Position.Y += data.Vector.Y * time.ElapsedSec * data.Speed * 0.2f;
			data.Life += data.OriginalScale * time.ElapsedSec;
			// Alpha takes the eased value from before this frame's decrement. StartTime falls at
			// twice Speed per second, so a shard with Speed 1.5 fades in about a third of a
			// second.
			float num = NodeAction.ModifyStep(data.StartTime, StepModifier.Step2);
			data.StartTime -= time.ElapsedSec * data.Speed * 2f;
			data.Alpha = num;
			if ((double)data.StartTime <= 0.0)
			{
				data.State = "Despawn";
			}
			break;
		}
		// Removal comes one update after the state switch, so the shard is drawn once more at its
		// last alpha.
		case "Despawn":
			remove = true;
			break;
		}
		return data;
	}

	protected override void SortParticles()
	{
	}
}
