/*
 * Shows a repeating loot-boost sparkle: the constructor emits one particle at once, and Update
 * adds another each time the running time crosses a whole second. Each particle rises, blinks
 * through three sprite frames chosen by Tag, eases in and out, and is removed after 3 s.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects;

public class LootBoostEffect : ParticleSystem<LootBoostParticleData>
{
	private static readonly Vector3 _leadParticleScale = new Vector3(2.5f);

	private const float Lead_Particle_Scale = 2.5f;

	private readonly GameTexture _texture;

	private readonly Vector2 _size;

	private readonly Rectangle[] coords = new Rectangle[3];

	private float _time;

	private int _prevTime;

	public LootBoostEffect()
	{
		Sprite particle = TextureManager.GetParticle(Particle.Sparkle1);
		_texture = particle.Texture;
		coords[0] = particle.Coords;
		// Tag indexes these three rectangles; UpdateParticle keeps it between 0 and 2.
		coords[1] = TextureManager.GetParticle(Particle.LootBoost).Coords;
		coords[2] = TextureManager.GetParticle(Particle.Sparkle2).Coords;
		_size = new Vector2(Default_Particle_Size, Default_Particle_Size);
		int amount = 1;
		Emit(amount);
	}

	protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, LootBoostParticleData data)
	{
		Vector2 vector = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
		// The position offset turns with the system's sin and cos, but the sprite itself is
		// unrotated; the black outline follows only system alpha.
		renderer.DrawGameObject(_texture, coords[data.Tag], position + Node.RotateXYOrigin(data.Position * scale, sin, cos), vector * -0.5f, vector, 0f, 1f, data.Color * alpha * data.Alpha, Color.Black * alpha, false, 0f, -1, -1, SampleState, 0f, null, true, false, true);
	}

	private void Emit(int amount)
	{
		for (int i = 0; i < amount; i++)
		{
			LootBoostParticleData lootBoostParticleData = Allocations.LootBoostParticles.Take();
			lootBoostParticleData.FromPool = true;
			lootBoostParticleData.Alpha = 0f;
			lootBoostParticleData.Position = new Vector3((float)dRandom.NextDouble() - 0.5f, (float)dRandom.NextDouble() - 0.5f, 0f);
			lootBoostParticleData.Scale = _leadParticleScale;
			lootBoostParticleData.Color = Color.White;
			lootBoostParticleData.Tag = 0;
			lootBoostParticleData.Fps = 0.25f;
			lootBoostParticleData.State = "Brighten";
			_particles.Add(lootBoostParticleData);
		}
	}

	public override void Update(ClientTime time)
	{
		base.Update(time);
		_time += time.ElapsedSec;
		// Truncating the running time fires once per whole second; _prevTime starts at 0, so
		// Update's first extra particle comes at one second.
		int num = (int)_time;
		if (num != _prevTime)
		{
			Emit(1);
		}
		_prevTime = num;
	}

	protected override void SortParticles()
	{
	}

	protected override LootBoostParticleData UpdateParticle(LootBoostParticleData data, ClientTime time, out bool remove)
	{
		data.Duration += time.ElapsedSec;
		// Rises 1.15 units per second, about 3.45 over its 3 s life.
		data.Position.Z += time.ElapsedSec * 1.15f;
		data.Fps -= time.ElapsedSec;
		if (data.Fps <= 0f)
		{
			// Every 0.25 s the frame steps. From Tag 0 the trace is 0, 1, 2 (switch to Dim), 1, 0,
			// then -1, which is reset to 0 (Brighten). Frame 0 therefore shows for two steps at
			// the bottom of each cycle.
			switch (data.State)
			{
			case "Brighten":
				data.Tag++;
				data.Fps = 0.25f;
				if (data.Tag == 2)
				{
					data.State = "Dim";
				}
				break;
			case "Dim":
				data.Tag--;
				data.Fps = 0.25f;
				if (data.Tag < 0)
				{
					data.Tag = 0;
					data.State = "Brighten";
				}
				break;
			}
		}
		// Alpha eases in over the first 0.5 s, keeps its last value until 2.5 s, then eases out
		// (Duration 2.75 feeds 0.5); the particle is removed at 3 s.
		if (data.Duration < 0.5f)
		{
			data.Alpha = NodeAction.ModifyStep(data.Duration / 0.5f, StepModifier.Step1);
		}
		else if (data.Duration > 2.5f)
		{
			data.Alpha = NodeAction.ModifyStep(1f - (data.Duration - 2.5f) / 0.5f, StepModifier.Step2);
		}
		remove = data.Duration >= 3f;
		return data;
	}
}
