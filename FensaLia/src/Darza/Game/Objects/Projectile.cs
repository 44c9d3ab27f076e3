/*
 * Drives one client-side projectile from launch to removal. Set reads the per-type data and
 * records the start time, ProcessProjectileData fixes the launch state, and every LateUpdate
 * places the projectile at its start point plus the offset Desc.GetPosition gives for the elapsed
 * time. Each update then checks terrain before entities, sends the hit packets and removes the
 * projectile. Reset puts an initialized projectile back into Allocations.Projectiles for reuse.
 * LateUpdate needs World set, and Draw skips the projectile while it is outside Tilemap.Sight.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Data.Affixes;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets.Game.Client;
using FensaLia.Darza;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.Objects;

public class Projectile : GameObject
{
	/// <summary>
	/// Glow colour keyed by status effect, looked up in ProcessProjectileData.
	/// </summary>
	private static readonly Dictionary<StatusEffect, Color> ProjectileGlowColors =
		new Dictionary<StatusEffect, Color>
		{
			{
				StatusEffect.Curse,
				ColorUtils.GetColor("#711DAB")
			},
			{
				StatusEffect.Exposed,
				ColorUtils.GetColor("#5C0011")
			},
			{
				StatusEffect.Weak,
				ColorUtils.GetColor("#030852")
			},
			{
				StatusEffect.Quiet,
				ColorUtils.GetColor("#002766")
			},
			{
				StatusEffect.Dazed,
				ColorUtils.GetColor("#520339")
			},
			{
				StatusEffect.Slowed,
				ColorUtils.GetColor("#092B00")
			},
			{
				StatusEffect.Sick,
				ColorUtils.GetColor("#614700")
			},
			{
				StatusEffect.Bleeding,
				ColorUtils.GetColor("#612500")
			},
			{
				StatusEffect.Armored,
				ColorUtils.GetColor("#FFFFFF")
			}
		};

	/// <summary>
	/// Sine and cosine of the launch angle, computed once and passed to Desc.GetPosition on every
	/// update.
	/// </summary>
	private float _angleCos;

	/// <summary>
	/// Facing angle, launch or travel direction plus the data's AngleFix. Spin is added on top of
	/// it.
	/// </summary>
	private float _angleRotation;

	private float _angleSin;

	/// <summary>
	/// Set once the path reports its end. After that the projectile still follows its path while it
	/// shrinks and fades, but it no longer checks collisions.
	/// </summary>
	private bool _dead;

	private FensaLia.Graphics.Light _light;

	private Entity _owner;

	private float _rotationSpeed;

	/// <summary>
	/// Spin in radians gathered since the last Reset.
	/// </summary>
	private float _spin;

	private Vector3 _startPosition;

	/// <summary>
	/// LateUpdate subtracts this from World.ClientTime to get the path time.
	/// </summary>
	private int _startTime;

	public float Angle;

	public int Damage;

	public ProjDesc Desc;

	public bool HitsPlayer;

	/// <summary>
	/// GameIds already hit. A target that overlaps for several frames takes only one hit. Reset
	/// clears the list.
	/// </summary>
	private readonly List<int> hits = new List<int>();

	private bool lockRotation;

	public bool PlayerOwned;

	public JalbeVia.Data.Affixes.AffixData Affix;

	public Projectile()
	{
	}

	public Projectile(GameObjectData data)
		: base(data)
	{
		Set(data);
	}

	public override void Set(GameObjectData data)
	{
		base.Set(data);
		_startTime = (int)DarzaWindow.Time.LogicTotal;
		ProjectileData projectileData = (ProjectileData)(object)data;
		// SpinSpeed is turns per second, turned into radians per second. For example 0.5 gives π,
		// which LateUpdate scales by elapsed seconds.
		_rotationSpeed = (float)projectileData.SpinSpeed * (float)Math.PI * 2f;
		lockRotation = projectileData.LockRotation;
		AlphaOutline = true;
		Scale = new Vector3(0.3f);
		OnlyRenderInSight = true;
	}

	public override void Reset()
	{
		// Read before base.Reset so the pool check uses the state the object had before the reset.
		bool initialized = Initialized;
		base.Reset();
		_dead = false;
		_spin = 0f;
		hits.Clear();
		GlowColor = Color.Black;
		if (initialized)
		{
			// Clearing Initialized means a second Reset without a new Set does not add this object
			// to the pool again.
			Initialized = false;
			Allocations.Projectiles.Add(this);
		}
	}

	public void ProcessProjectileData(float angle, ushort damage, float damageHealthPercent, Vector3 position, ProjDesc desc, bool hitsPlayer, bool playerOwned, Entity owner, AffixData affix, bool shiny)
	{
		Affix = affix;
		// Height is forced to 0.6 whatever the caller passes.
		position.Z = 0.6f;
		if (shiny)
		{
			// Shiny projectiles use animation 1 and the second light entry, others use the first
			// entry. If the data has too few lights, no light is added.
			SetAnimation(1);
			CurrentAnimation.SetState(AnimationState.Attack, force: false);
			if (this.Data is ProjectileData projectileData && ((GameObjectData)projectileData).Lights.Length >= 2)
			{
				LightDesc lightDesc = ((GameObjectData)projectileData).Lights[1];
				LightNode obj = LightNode.FromData(GameData.Shared.LightIds[lightDesc.Id]);
				obj.Position = new Vector3(lightDesc.X, lightDesc.Y, lightDesc.Z);
				obj.Origin = base.Origin;
				AddLight(obj);
			}
		}
		else if (this.Data is ProjectileData projectileData2 && ((GameObjectData)projectileData2).Lights.Length >= 1)
		{
			LightDesc lightDesc2 = ((GameObjectData)projectileData2).Lights[0];
			LightNode lightNode = LightNode.FromData(GameData.Shared.LightIds[lightDesc2.Id]);
			lightNode.Position = new Vector3(lightDesc2.X, lightDesc2.Y, lightDesc2.Z);
			lightNode.Origin = base.Origin;
			AddLight(lightNode);
		}
		_owner = owner;
		_startPosition = position;
		Position = _startPosition;
		_angleSin = (float)Math.Sin(angle);
		_angleCos = (float)Math.Cos(angle);
		Desc = desc;
		Damage = damage;
		Angle = angle;
		HitsPlayer = hitsPlayer;
		PlayerOwned = playerOwned;
		// Only projectiles that hit players glow. The first effect picks the colour, and an effect
		// missing from the table gives no glow.
		if (((desc.Effects.Length != 0) & hitsPlayer) ? true : false)
		{
			if (ProjectileGlowColors.TryGetValue(desc.Effects[0].Effect, out Color glowColor))
			{
				GlowColor = glowColor;
			}
		}
		// Affix scales the drawn size. Size 100 with ProjectileSize 1.5 gives 150.
		float num = (float)desc.Size;
		if (affix != null)
		{
			num *= affix.ProjectileSize;
		}
		SetSize(num, false);
		_angleRotation = angle + new Angle((float)((ProjectileData)this.Data).AngleFix, false).Radians;
		Rotation = _angleRotation;
		// Keeps the draw rotation in step at once. SetPosition only recomputes these when the
		// combined rotation changes.
		_sin = (float)Math.Sin(Rotation);
		_cos = (float)Math.Cos(Rotation);
	}

	protected override void OnRemoveFromScene(Scene scene)
	{
		base.OnRemoveFromScene(scene);
		Remove();
		ChildrenLights.Clear();
	}

	private void Remove()
	{
		RemoveFromParent();
		RemovedFromWorld(World);
		World = null;
	}

	public override void LateUpdate(ClientTime time)
	{
		base.LateUpdate(time);
		int num = World.ClientTime - _startTime;
		float x = 0f;
		float y = 0f;
		if (_dead)
		{
			// The phase is 0 for even GameIds and π for odd ones.
			Desc.GetPosition(num, _angleSin, _angleCos, ref x, ref y, (GameId % 2 == 0) ? 0f : ((float)Math.PI));
			Position = _startPosition + new Vector3(x, y, 0f);
			return;
		}
		// A true result means the path has ended. The projectile shrinks over 0.09 and then
		// removes itself. The fade and the shadow shrink take 0.075 × 5 / speed, so a speed of 10
		// gives 0.0375, and MaxSpeed −1 falls back to Speed.
		if (Desc.GetPosition(num, _angleSin, _angleCos, ref x, ref y, (GameId % 2 == 0) ? 0f : ((float)Math.PI)))
		{
			_dead = true;
			RemoveAllActions();
			RunAction(NodeAction.Sequence(NodeAction.ScaleTo(0.1f, StepModifier.EaseInOut, 0.09f), NodeAction.RunAction(Remove)));
			double num2 = ((Desc.MaxSpeed != -1.0) ? Desc.MaxSpeed : Desc.Speed);
			RunAction(NodeAction.FadeOut(0.075f * (float)(5.0 / Math.Abs(num2)), StepModifier.EaseInOut, Math.Min(base.Alpha, 0.75f)));
			Shadow?.RunAction(NodeAction.Sequence(NodeAction.ScaleTo(0.1f, StepModifier.EaseInOut, 0.075f * (float)(5.0 / Math.Abs(num2))), NodeAction.RunAction(Remove)));
			Position = _startPosition + new Vector3(x, y, 0f);
			return;
		}
		// The previous position lets curved paths face their direction of travel, unless
		// LockRotation holds the launch facing.
		Vector3 position = Position;
		Position = _startPosition + new Vector3(x, y, 0f);
		if (!lockRotation && (!JalbeVia.Tools.Utils.Equals(Position.X, position.X) || !JalbeVia.Tools.Utils.Equals(Position.Y, position.Y)))
		{
			float num3 = MathF.Atan2(Position.Y - position.Y, Position.X - position.X) + new Angle((float)((ProjectileData)this.Data).AngleFix, false).Radians;
			if (Math.Abs(_angleRotation - num3) > 0f)
			{
				_angleRotation = num3;
				Rotation = _angleRotation;
			}
		}
		// Terrain is tested first at truncated coordinates. An obstacle reported on top stops even
		// an IgnoreTerrain projectile. Only projectiles that hit players report the obstacle with
		// GmAllyHit.
		StaticObject staticObject = World.ProjectileCollides((int)Position.X, (int)Position.Y, out var l_on_top);
		if (staticObject != null)
		{
			if (l_on_top || !Desc.IgnoreTerrain)
			{
				if (HitsPlayer)
				{
					Client.SendPacket(new GmAllyHit
					{
						Time = World.ClientTime,
						ProjectileId = GameId,
						ObjectId = staticObject.GameId
					});
				}
				World?.CreateHitEffect(staticObject, this);
				Remove();
			}
		}
		else if (Hit() && !Desc.IgnoreEntity)
		{
			Remove();
		}
		// Spin builds up over time and is applied on top of the facing, so travel direction and
		// spin combine.
		if (_rotationSpeed != 0f)
		{
			_spin += _rotationSpeed * time.ElapsedSec;
			Rotation = _angleRotation + _spin;
		}
	}

	private bool Hit()
	{
		if (!HitsPlayer)
		{
			return HitEnemy();
		}
		return HitCharacter();
	}

	/// <summary>
	/// The local player is tested first and always gets a GmHit. Other characters take HitBy, but
	/// GmAllyHit goes out only when the first one is hit by a non-piercing projectile, which then
	/// returns at once. The result is true if anything was hit.
	/// </summary>
	private bool HitCharacter()
	{
		bool result = false;
		if (World.Player != null && !hits.Contains(World.Player.GameId) && Distance(World.Player.Position) < World.Player.Radius + Radius)
		{
			result = true;
			hits.Add(World.Player.GameId);
			World.Player.HitBy(this);
			if (Prefs.close_menus_on_damage)
			{
				Scene?.OnDamage();
			}
			Client.SendPacket(new GmHit
			{
				Time = World.ClientTime,
				ProjectileId = GameId,
				ObjectId = World.Player.GameId,
				PlayerProj = PlayerOwned
			});
			if (!Desc.IgnoreEntity)
			{
				return true;
			}
		}
		foreach (Entity item in World.GetCharactersNoNpc())
		{
			if (!hits.Contains(item.GameId) && Distance(item.Position) < item.Radius + Radius)
			{
				result = true;
				hits.Add(item.GameId);
				item.HitBy(this);
				if (!Desc.IgnoreEntity)
				{
					Client.SendPacket(new GmAllyHit
					{
						Time = World.ClientTime,
						ProjectileId = GameId,
						ObjectId = item.GameId
					});
					return true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Invincible, paused and NPC enemies are skipped. GmHit is sent only for player-owned shots,
	/// and a non-piercing projectile stops at its first new target.
	/// </summary>
	private bool HitEnemy()
	{
		bool result = false;
		foreach (Enemy enemy in World.GetEnemies())
		{
			if (enemy.HasEffect(StatusEffect.Invincible) || enemy.HasEffect(StatusEffect.Paused) || enemy.Npc)
			{
				continue;
			}
			float num = Distance(enemy.Position);
			if (!hits.Contains(enemy.GameId) && num < enemy.Radius + Radius)
			{
				result = true;
				hits.Add(enemy.GameId);
				enemy.HitBy(this);
				if (PlayerOwned)
				{
					Client.SendPacket(new GmHit
					{
						Time = World.ClientTime,
						ProjectileId = GameId,
						ObjectId = enemy.GameId,
						PlayerProj = PlayerOwned
					});
				}
				if (!Desc.IgnoreEntity)
				{
					return true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The hit radius is a fifth of Size, scaled by the affix. Size 80 gives 16, and with
	/// ProjectileSize 1.5 it gives 24.
	/// </summary>
	protected override void UpdateRadius()
	{
		if (Desc != null)
		{
			Radius = (float)Desc.Size * 0.2f;
		}
		if (Affix != null)
		{
			Radius *= Affix.ProjectileSize;
		}
	}

	/// <summary>
	/// Planar distance only, so Z is ignored.
	/// </summary>
	private float Distance(Vector3 from)
	{
		float num = from.X - Position.X;
		float num2 = from.Y - Position.Y;
		return (float)Math.Sqrt(num * num + num2 * num2);
	}

	/// <summary>
	/// Builds the world transform. The local position is rotated by the parent's sine and cosine
	/// and scaled. The same combined rotation and scale are then passed on to child nodes and
	/// lights.
	/// </summary>
	public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
	{
		ExactPosition = position + Node.RotateXYOrigin(Position, rotateSin, rotateCos) * scale;
		_exactScale = scale * Scale;
		float num = rotation + Rotation;
		if (!JalbeVia.Tools.Utils.Equals(num, _exactRotation))
		{
			_exactRotation = num;
			_sin = (float)Math.Sin(num);
			_cos = (float)Math.Cos(num);
		}
		int count = _children.Count;
		for (int i = 0; i < count; i++)
		{
			_children[i].SetPosition(ExactPosition, num, _sin, _cos, _exactScale);
		}
		count = ChildrenLights.Count;
		for (int j = 0; j < count; j++)
		{
			ChildrenLights[j].SetPosition(ExactPosition, num, _sin, _cos, _exactScale);
		}
	}

	public override void Draw(GameRenderer renderer, float alpha)
	{
		if (Hidden)
		{
			return;
		}
		// The truncated position, taken relative to the tilemap focus, must be in the sight set.
		// Otherwise the skin effect is hidden too and nothing is drawn.
		if (OnlyRenderInSight)
		{
			if (World == null)
			{
				return;
			}
			if (Tilemap.Sight != null)
			{
				IntPoint intPoint = World.Tilemap.GetFocus();
				IntPoint point = new IntPoint((int)Position.X - intPoint.X, (int)Position.Y - intPoint.Y);
				if (!Tilemap.Sight.Contains(point))
				{
					if (CurrentSkinEffect != null)
					{
						CurrentSkinEffect.Hidden = true;
					}
					return;
				}
				if (CurrentSkinEffect != null)
				{
					CurrentSkinEffect.Hidden = false;
				}
				InSight = true;
			}
		}
		float num = alpha * Alpha;
		Sprite current = CurrentAnimation.Current;
		// Sprite size times world scale. The negative origin term offsets the sprite around its
		// pivot.
		Vector2 vector = new Vector2((float)Size.X * _exactScale.X, (float)Size.Y * _exactScale.Y);
		renderer.DrawGameObject(current.Texture, current.Coords, ExactPosition, vector * Origin * -1f, vector, _sin, _cos, Color * num, GlowColor, CurrentAnimation.Direction == Direction.Left, 0f, -1, -1, SampleState, 0f, null, AlphaOutline, false, true);
		DrawChildren(renderer, num);
	}

	/// <summary>
	/// Grows from its current scale to full size, more slowly (0.4) for projectiles that hit
	/// players than for others (0.1).
	/// </summary>
	public override void AddedToWorld(World world)
	{
		base.AddedToWorld(world);
		RemoveAllActions();
		if (HitsPlayer)
		{
			RunAction(NodeAction.ScaleTo(1f, StepModifier.EaseOut, 0.4f));
		}
		else
		{
			RunAction(NodeAction.ScaleTo(1f, StepModifier.EaseOut, 0.1f));
		}
	}

	public override void RemovedFromWorld(World world)
	{
		base.RemovedFromWorld(world);
	}
}
