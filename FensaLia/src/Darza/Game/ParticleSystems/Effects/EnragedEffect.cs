/*
 * Shows a timed "enraged" aura around an owner object: a ring of grey squares circles the owner,
 * and a sword sprite rises from a random point on the ring every half second. Each late update
 * moves the aura to the owner. It then registers non-NPC enemies that come within the radius,
 * adding this effect and an orange colour override to them, and unregisters any that drift beyond
 * it. Update fades the aura in over AnimationTime, counts down the duration, and then fades it out
 * and detaches it. OnRemoveFromScene undoes the registrations on whatever is still tracked.
 */
using System;
using System.Collections.Generic;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.ParticleSystems.Effects.Data;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.ParticleSystems.Effects
{
public class EnragedEffect : ParticleSystem<LootBoostParticleData>	{
		public const string BaseColor = "#cccccc";
		
		/// <summary>
		/// Countdown to the next sword. It starts at 0.5, so the first sword appears half a second
		/// in, and Update resets it to TimePerStar after each one.
		/// </summary>
		private float _time = 0.5f;
		private const float TimePerStar = 0.5f;
		private const float AnimationTime = 0.3f;
		
		private readonly GameObject _owner;
		private readonly GameTexture _texture;
		private readonly Rectangle _coords;
		private readonly Color _color;
		private readonly Vector2 _size;
		private readonly float _radius;
		private readonly GameTexture _swordTexture;
		/// <summary>
		/// Index 0 holds the first sword frame and index 1 the second; a particle's Frame selects
		/// between them.
		/// </summary>
		private readonly Rectangle[] _swordCoords = new Rectangle[2];

		private float _duration;
		private bool _ending;
		/// <summary>
		/// Seconds of fade progress. It rises to AnimationTime while starting and falls back to 0
		/// while ending, and it also scales the ring radius in UpdateParticle.
		/// </summary>
		private float _animation;
		private bool _starting = true;

		/// <summary>
		/// Objects that currently carry this effect's registration and colour override; removals
		/// must undo both.
		/// </summary>
		private List<GameObject> _affectedObjects;

		/// <summary>
		/// Builds a new Color from the same hex on every read. Remove on the target's list
		/// therefore works by value equality, not by reference.
		/// </summary>
		public Color ColorOverride { get { return ColorUtils.GetColor("#ffaf70", 1f); } }

		public EnragedEffect(GameObject owner, float radius, float duration)
		{
			_affectedObjects = new List<GameObject>();
			_owner = owner;
			_radius = radius;
			_duration = duration;

			var particle = TextureManager.GetParticle(Particle.Square);
			_texture = particle.Texture;
			_coords = particle.Coords;
			_size = new Vector2(0.1625f, 0.1625f);
			_color = ColorUtils.GetColor(BaseColor, 1f);

			var enraged = TextureManager.GetParticle(Particle.Enraged);
			_swordTexture = enraged.Texture;
			_swordCoords[0] = enraged.Coords;
			_swordCoords[1] = TextureManager.GetParticle(Particle.EnragedFrame2).Coords;
			// Ring density is 10 squares per world unit of radius, so radius 3.6 gives 36 squares,
			// or 18 with Fast_Graphics.
			var count = (int)(36f * (radius / 3.6f));
			if (GameRenderer.Fast_Graphics)
				count = (int)(18f * (radius / 3.6f));

			Emit(count, 0);
		}

		protected override void DrawParticleGameObject(GameRenderer renderer, float alpha, Vector3 position, Vector3 scale, float sin, float cos, LootBoostParticleData data)
		{
			var tex = _texture;
			var rect = _coords;
			// Tag 1 marks sword particles; every other tag draws the plain square.
			if (data.Tag == 1)
			{
				tex = _swordTexture;
				rect = _swordCoords[data.Frame];
			}
			// The offset of -0.5 × size centres the sprite on the particle position.
			var siz = _size * new Vector2(data.Scale.X * scale.X, data.Scale.Y * scale.Y);
			renderer.DrawGameObject(tex, rect, position + RotateXYOrigin(data.Position * scale, sin, cos),
				siz * -.5f, siz, 0f, 1f,
				data.Color * (alpha * data.Alpha),
				Color.Black * alpha * data.Alpha,
				false, 0, -1, -1, SampleStates.Point, 0f);
		}


		public override void Update(ClientTime time)
		{
			base.Update(time);
			_time -= time.ElapsedSec;
			_duration -= time.ElapsedSec;

			if (_starting)
			{
				_animation += time.ElapsedSec;

				Alpha = NodeAction.ModifyStep(
					_animation / AnimationTime,
					StepModifier.EaseOut);
				if (_animation >= AnimationTime)
					_starting = false;
			}

			// While ending, alpha eases from 1 down to 0, and the ring collapses toward the centre
			// at the same rate.
			if (_ending)
			{
				_animation -= time.ElapsedSec;

				Alpha = NodeAction.ModifyStep(
					_animation / AnimationTime,
					StepModifier.EaseIn);
				if (_animation <= 0)
				{
					RemoveFromParent();
					return;
				}
			}

			// Once the duration runs out this returns every frame, so no further swords are
			// emitted during the fade-out.
			if (_duration <= 0)
			{
				_ending = true;
				return;
			}
			if (_time <= 0)
			{
				Emit(1, 1);
				_time = TimePerStar;
			}
		}

		public override void LateUpdate(ClientTime time)
		{
			base.LateUpdate(time);
			if (_owner != null)
			{
				Position = _owner.Position;

				var world = _owner.World;
				if (world != null)
				{
					var objs = world.GetGameObjects();
					var center = new GamePoint(Position.X, Position.Y);

					// The Contains check keeps an object from being registered twice across
					// frames.
					foreach (var go in objs)
					{
						if (go is Enemy en && !en.Npc)
						{
							var goPos = new GamePoint(go.Position.X, go.Position.Y);
							if (center.Distance(goPos) < _radius && !_affectedObjects.Contains(go))
							{
								_affectedObjects.Add(go);
								go.EnragedEffects.Add(this);
								go.ColorOverrides.Add(ColorOverride);
							}
						}
					}

					// Walks backwards so RemoveAt does not shift entries that have not been
					// checked yet. Entry needs a distance strictly below the radius and exit
					// strictly above it, so an object exactly on the edge stays registered.
					for (int i = _affectedObjects.Count - 1; i >= 0; i--)
					{
						var go = _affectedObjects[i];
						var goPos = new GamePoint(go.Position.X, go.Position.Y);

						if (center.Distance(goPos) > _radius)
						{
							_affectedObjects.RemoveAt(i);
							go.EnragedEffects.Remove(this);
							go.ColorOverrides.Remove(ColorOverride);
						}
					}
				}
			}
		}

		/// <summary>
		/// Drops the object from tracking only; its own EnragedEffects and ColorOverrides lists are
		/// not touched here.
		/// </summary>
		public void RemoveAffectedObject(GameObject go)
		{
			_affectedObjects.Remove(go);
		}

		protected override void OnRemoveFromScene(Nodes.Scene scene)
		{
			base.OnRemoveFromScene(scene);
			foreach (var go in _affectedObjects)
			{
				go.ColorOverrides.Remove(ColorOverride);
				go.EnragedEffects.Remove(this);
			}
		}

		private void Emit(int amount, int tag)
		{
			// A sword emission always adds exactly one particle, whatever amount is passed.
			if (tag == 1)
			{
				var radians = (float)dRandom.NextDouble() * ((float)Math.PI * 2);
				var angle = new Angle(radians, true);
				var particle = Allocations.LootBoostParticles.Take();
				particle.Initialized = true;
				particle.FromPool = true;
				particle.Tag = tag;
				// Places the sword on the ring's edge at a random angle.
				particle.Position = new Vector3(angle.Position.X, angle.Position.Y, 0) * _radius;
				particle.Scale = new Vector3(3, 3, 3) + new Vector3((float)dRandom.NextDouble());
				particle.Color = Color.White;
				particle.Alpha = 0;
				particle.Fps = 0.25f;
				particle.State = "Brighten";
				particle.Frame = dRandom.Next(0);
				_particles.Add(particle);
			}
			else
			{
				for (var i = 0; i < amount; i++)
				{
					// Spreads the squares at even angles. With 4 squares the angles are 0, π/2, π
					// and 3π/2, and every even index gets the larger 1.5 scale.
					var radians = i / (float)amount * ((float)Math.PI * 2);
					var particle = Allocations.LootBoostParticles.Take();
					particle.Initialized = true;
					particle.FromPool = true;
					particle.Tag = tag;
					particle.Position = Vector3.Zero;
					particle.Scale = new Vector3(1f, 1f, 1f);
					particle.Color = ColorUtils.DarkenColor(_color, (float)dRandom.NextDouble(0.7, 1.0));
					particle.Alpha = 1f;
					particle.Rotation = radians;
					if (i % 2 == 0)
						particle.Scale = new Vector3(1.5f, 1.5f, 1.5f);

					_particles.Add(particle);
				}
			}
		}

		protected override LootBoostParticleData UpdateParticle(LootBoostParticleData data, ClientTime time, out bool remove)
		{
			if (data.Tag == 1)
			{
				data.Duration += time.ElapsedSec;
				// Over 3 seconds the sword rises to a height of 1.15 with an overshooting ease. It
				// fades in during the first 0.5 s and out during the last 0.5 s, and is removed at
				// 3 s.
				data.Position.Z = NodeAction.ModifyStep(data.Duration / 3f, StepModifier.EaseOutBack) * 1.15f;

				if (data.Duration < 0.5f)
					data.Alpha = NodeAction.ModifyStep(data.Duration / 0.5f, StepModifier.EaseOut);
				else if (data.Duration > 2.5f)
					data.Alpha = NodeAction.ModifyStep(1 - (data.Duration - 2.5f) / 0.5f, StepModifier.EaseIn);

				remove = data.Duration >= 3;
			}
			else
			{
				var move = 1f * time.ElapsedSec;
				var anim = _animation / AnimationTime;
				// Reduces to elapsed / radius radians, so each square travels one world unit per
				// second along the circle. With radius 2 that is 0.5 rad/s.
				var speed = move / (_radius * ((float)Math.PI * 2)) * ((float)Math.PI * 2);
				var ang = new Angle(data.Rotation, true);
				ang = ang.AddRadians(speed);
				data.Rotation = ang.Radians;
				// The ring radius follows the fade progress, so the squares spread out from the
				// centre while fading in.
				var point = ang.Position * _radius * anim;
				data.Position = new Vector3(point.X, point.Y, 0f);
				remove = false;
			}

			return data;
		}

		/// <summary>
		/// An empty override, so no sorting step runs for this system.
		/// </summary>
		protected override void SortParticles()
		{
		}

	}
}
