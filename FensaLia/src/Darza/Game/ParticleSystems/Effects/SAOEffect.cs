/*
 * Sprays a one-time burst of particles from the object's position, coloured from the given array
 * or from the object's sprite. The constructor picks the colours, sets the drawn size and emits
 * every particle at once; the shown code never emits again. Each particle then moves through the
 * string states Burst, Rise, Fade Away and Despawn in UpdateParticle. DrawParticleGameObject spins
 * each particle by its Life angle and scales it by its Tag.
 */
using System;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects;

/// <summary>
/// Colour burst like SAODeathEffect but with colours from the caller and no special drawing style;
/// it is used for shard bursts.
/// </summary>
public class SAOEffect : ParticleSystem<BlastParticleData>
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

	private Color[] _colors;

	public SAOEffect(GameObject obj, Color[] colors, float size)
	{
		_obj = obj;
		// Given colours take priority over the sprite's; an empty array passed in would make Emit
		// fail at dRandom.Next(0).
		if (colors != null)
		{
			_colors = colors;
		}
		else
		{
			// GetColors reads _obj, so _obj has to be assigned before this call.
			_colors = GetColors();
		}
		Sprite particle = TextureManager.GetParticle(Particle.Triangle);
		Sprite particle2 = TextureManager.GetParticle(Particle.Square);
		_texture = particle.Texture;
		_coords = particle.Coords;
		_coords2 = particle2.Coords;
		// The drawn size has a minimum of 2, but the count and speed use the raw size: size 3
		// gives 15 particles whose Speed is from 2.25 to 4.5.
		_size = new Vector2(Default_Particle_Size, Default_Particle_Size) * Math.Max(size, 2f);
		Emit((int)(5f * size), size * 0.75f);
	}

	private Color[] GetColors()
	{
		Color[] result = null;
		Sprite sprite;
		// An Object3d gives a random sprite, and any other object gives its current animation
		// frame; a null object gives a null sprite.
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
		// Both a missing sprite and a sprite with null Colors fall back to the red pair.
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
		// Always emits at least one particle, even when a size below 0.2 truncates the count to
		// zero.
		if (amount == 0)
		{
			amount = 1;
		}
		for (int i = 0; i < amount; i++)
		{
			BlastParticleData blastParticleData = Allocations.BlastParticles.Take();
			blastParticleData.Initialized = true;
			blastParticleData.FromPool = true;
			blastParticleData.Position = new Vector3(0f, 0f, 0.5f);
			blastParticleData.Scale = new Vector3(1f);
			blastParticleData.State = "Burst";
			blastParticleData.Alpha = 1f;
			// _colors comes from the caller or from GetColors, and is never replaced when it is
			// empty.
			blastParticleData.Color = _colors[dRandom.Next(_colors.Length)];
			// X is the cosine of any angle. Y and Z are sines of angles from -π/4 to 5π/4, so they
			// range from about -0.71 to 1 and lean upward.
			blastParticleData.Vector = new Vector3(MathF.Cos(dRandom.NextFloat(0f, (float)Math.PI * 2f)), MathF.Sin(dRandom.NextFloat(-(float)Math.PI / 4f, 5f * (float)Math.PI / 4f)), MathF.Sin(dRandom.NextFloat(-(float)Math.PI / 4f, 5f * (float)Math.PI / 4f)));
			blastParticleData.StartTime = 1f;
			blastParticleData.Speed = dRandom.NextFloat(1f, 2f) * speed;
			// Life is the angle used for the drawn rotation, and OriginalScale is its spin rate of
			// up to π/4 per second, which is five times faster during Burst.
			blastParticleData.Life = dRandom.NextFloat(0f, (float)Math.PI);
			blastParticleData.OriginalScale = dRandom.NextFloat(0f, (float)Math.PI / 4f);
			// Dividing Tag by 10 when drawing scales each particle by 0.9, 1.0 or 1.1.
			blastParticleData.Tag = dRandom.Next(9, 12);
			_particles.Add(blastParticleData);
		}
	}

	protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, BlastParticleData data)
	{
		// Both branches pick the triangle coords, so _coords2 is not drawn here.
		Rectangle coords = ((data.Tag == 0) ? _coords : _coords);
		Color black = Color.Black;
		Color color = data.Color;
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
			// StartTime falls from 1 at 2 per second, so Burst lasts about 0.5 s. The eased factor
			// slows the spray as it shrinks but never goes below 0.2.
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
			// Climb speed grows as StartTime runs down over one second, while sideways drift stays
			// at 0.2 of Speed.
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
			// Alpha takes the eased value from before the decrement. StartTime drops at 2 × Speed
			// per second, so a particle at Speed 3 fades in about 0.17 s.
			float num = NodeAction.ModifyStep(data.StartTime, StepModifier.Step2);
			data.StartTime -= time.ElapsedSec * data.Speed * 2f;
			data.Alpha = num;
			if ((double)data.StartTime <= 0.0)
			{
				// The particle is removed on the next update, when the Despawn case sets remove.
				data.State = "Despawn";
			}
			break;
		}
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
