/*
 * Turns server stat and position updates into health, status overlays, facing and animation for
 * living game objects, and spawns projectiles and resolves hits on the client. Set builds the
 * per-entity overlays (status effects, marks, tethers, health bar). AddedToWorld attaches them to
 * world layers and RemovedFromWorld detaches them, so Set has to run before the entity enters a
 * world. Each frame, Update counts down attack timers and picks the still, move or attack
 * animation and the facing. LateUpdate then records LastPosition, handles sinking and splash
 * effects, and shows, recolors or fades the health bar from HpPercent. ProcessStat keeps Health,
 * MaxHealth and HpPercent in step, and the hit methods use GetDamageTaken to turn raw damage into
 * shown numbers, sounds and hit effects.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Data.Affixes;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Data.Map;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex;
using WelleMex.Packets;
using WelleMex.Packets.Stats;
using WelleMex.Structures;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Desktop;
using Structures = WelleMex.Structures;

namespace FensaLia.Darza.Game.Objects.Entities;

public class Entity : GameObject
{
    /// <summary>
    /// Seconds between splash effects while moving on sinking or sliding tiles; it is also passed
    /// to PlaySfx when snow steps play.
    /// </summary>
    public const float Splash_Cooldown_Time = 0.15f;
    /// <summary>
    /// Seconds between snow step sounds. The same value is reused as the attack animation time for
    /// characters, as the fallback when an animation has no attack frame rates, and as the alpha of
    /// invisible non-enemies.
    /// </summary>
    public const float Snow_Run_Cooldown = 0.4f;

    /// <summary>
    /// Debug switches read in LateUpdate; when set, an entity relabels itself every frame with its
    /// health or its display type.
    /// </summary>
    public static bool ShowHealth;
    public static bool ShowType;

    /// <summary>
    /// Tile under the entity, refreshed by UpdateTile only when the integer tile coordinate
    /// changes; it is null when off the map. LateUpdate reads it for splash effects.
    /// </summary>
    protected TileData _currentTile;
    public int Armor;

    public BossHealthBar BossHealthBar;

    public bool CanTeleport;
    public bool CanReforge;

    /// <summary>
    /// Remaining attack animation time in seconds, keyed by slot. ShootProjectile writes key 0, and
    /// Update counts each positive entry down, holding the attack animation while any entry is
    /// above zero.
    /// </summary>
    public Dictionary<int, float> _attackDelay = [];
    public StatusEffects Effects;
    public Marks Marks;
    /// <summary>
    /// Set from stats in ProcessStat; quest entities receive it as a long value, others as an int.
    /// </summary>
    public double Health;
    public StatBar HealthBar;
    /// <summary>
    /// True while the full-health fade-out runs, so LateUpdate does not restart it every frame; the
    /// fade's final action clears it.
    /// </summary>
    protected bool _healthbarFading;
    /// <summary>
    /// Direction the sprite faces, before camera rotation; it starts along +X, so a new entity
    /// faces right.
    /// </summary>
    protected Vector3 _lastFacingVector = new (1f, 0, 0);
    /// <summary>
    /// Position at the end of the previous LateUpdate; Update compares the current position against
    /// it to choose between the still and move animations.
    /// </summary>
    public Vector3 LastPosition;
    protected HealthBarStatuses HealthBarStatus = HealthBarStatuses.Green;
    public double MaxHealth;
    public bool NoSink;
    public bool Npc;
    protected bool _noFlip;
    protected int _projectileCount;
    public bool Dead;
    private float _snowRunCooldown;
    private float _splashCooldown;
    public Dictionary<string, TetherEffect> Tethers;
    /// <summary>
    /// Health divided by MaxHealth, 1 at full health. Below 1 the health bar is shown and
    /// recolored; at 1 it fades out.
    /// </summary>
    public float HpPercent = 1f;

    public Entity()
    {
    }

    public Entity(GameObjectData data) : base(data)
    {
    }

    /// <summary>
    /// Creates one TetherEffect per key the first time the key is seen, and forwards later data for
    /// that key to the existing effect. The effect's RemoveCallback deletes its own dictionary
    /// entry, so a key whose tether has ended is created fresh next time. Tethers is built in Set
    /// and must exist before this runs.
    /// </summary>
    public void UpdateTether(Tether tetherData)
    {
        if (!Tethers.ContainsKey(tetherData.Key))
        {
            var tether = new TetherEffect (tetherData.ChildId, tetherData.ParentId, tetherData.Duration, Vector2.Zero, tetherData.Colors, tetherData.Scale)
            {
                RemoveCallback = (TetherEffect t) => { Tethers.Remove(tetherData.Key); }
            };
            tether.Position = Position;
            World.TopParticleLayer.AddChild(tether);
            Tethers[tetherData.Key] = tether;
        }
        else
        {
            Tethers[tetherData.Key].UpdateTether(tetherData);
        }
    }

    /// <summary>
    /// Asks the tether to break instead of deleting it here; the entry leaves Tethers through its
    /// RemoveCallback. Unknown keys are ignored.
    /// </summary>
    public void RemoveTether(string key)
    {
        if (!Tethers.ContainsKey(key))
            return;
        Tethers[key].ForceBreak = true;
    }

    public override void Reset()
    {
        // Initialized is captured before base.Reset runs, so the check reflects the state before
        // resetting; an entity that was never initialized skips the rest.
        var init = Initialized;
        base.Reset();
        if (!init)
            return;
        Dead = false;
        Health = 100;
        MaxHealth = 100;
        // The bar is detached, hidden, cleared of actions and set back to green, so a reset entity
        // starts with no visible bar and no pending fade.
        if (HealthBar != null)
        {
            HealthBar.RemoveFromParent();
            HealthBar.Reset();
            HealthBar.RemoveAllActions();
            HealthBar.Hidden = true;
            SetHealthBarColor(HealthBarStatuses.Green);
            _healthbarFading = false;
        }

        // Overlays are kept but emptied and detached; AddedToWorld reattaches them.
        Tethers?.Clear();
        Marks?.RemoveFromParent();
        Marks?.Reset();
        Effects?.RemoveFromParent();
        Effects?.Reset();
        HpPercent = 1f;
        HealthBarStatus = HealthBarStatuses.Green;
    }

    public virtual short DisplayType => Data.Type;

    public virtual Sprite DisplaySprite => TextureManager.GetSprite(Data.File, (int)Data.Index);

    /// <summary>
    /// The setter is empty, so assigning Name has no effect in this class; the getter returns the
    /// data id.
    /// </summary>
    public virtual string Name
    {
        get => Data.Id;
        set {}
    }

    public override void Set(GameObjectData data)
    {
        base.Set(data);
        NoSink = data.NoSink;

        // Fresh data always starts from the still animation.
        CurrentAnimation.State = AnimationState.Still;
        if (data is EntityData e)
        {
            Armor = e.Armor;

            Npc = e.Npc;
            // Only NPC enemies get a name label, and only when their data does not hide the name.
            if (Npc)
            {
                if (data is EnemyData d && !d.HideName)
                    AddLabel(e.Id);
            }

            _noFlip = e.NoFlip;
        }

        if (data is EnemyData n)
        {
            CanTeleport = n.CanTeleport;
            CanReforge = n.Reforge;
        }

        // ??= keeps existing instances across repeated Set calls, so the overlays and health bar
        // are built once per object.
        Effects ??= new StatusEffects(this);

        Marks ??= new Marks(this);

        Tethers ??= [];

        if (HealthBar == null)
        {
            // The bar starts green, hidden and fully transparent, anchored at its bottom center
            // and following this entity; LateUpdate fades it in once health drops below full.
            HealthBar = new StatBar((Sprite)TextureManager.LocalSprites.Small_Health_Bar_Green_Background,
                (Sprite)TextureManager.LocalSprites.Small_Health_Bar_Green,
                (Sprite)TextureManager.LocalSprites.Small_Health_Bar_Green_Hit,
                (Sprite)TextureManager.LocalSprites.Small_Health_Bar_White,
                (Sprite)TextureManager.LocalSprites.Invisible, false)
            {
                Follow = this,
                Origin = new Vector2(0.5f, 1f),
                Scale = new Vector3(0.025f, 0.025f, 0.025f),
                Hidden = true,
                Alpha = 0
            };
            HealthBarStatus = HealthBarStatuses.Green;
        }

        // Characters other than the player get a larger vertical origin, which moves the bar's
        // anchor point relative to the followed entity.
        if (this is Character && this is not Player)
            HealthBar.Origin = new Vector2(0.5f, 1.55f);
    }

    public override void AddedToWorld(World world)
    {
        // Effects, Marks and HealthBar come from Set, so Set must have run before the entity is
        // added to a world.
        base.AddedToWorld(world);
        world.StatusEffectLayer.AddChild(Effects);
        world.StatusEffectLayer.AddChild(Marks);
        world.HealthBarLayer.AddChild(HealthBar);
    }

    public override void RemovedFromWorld(World world)
    {
        // Detaches the overlays added in AddedToWorld; the objects themselves stay allocated on
        // the entity.
        base.RemovedFromWorld(world);
        Effects?.RemoveFromParent();
        HealthBar?.RemoveFromParent();
        Marks?.RemoveFromParent();
    }

    /// <summary>
    /// Sets up interpolation toward a server position. On the first update the entity is placed
    /// directly; afterwards it starts from its current drawn position and moves at a per-second
    /// velocity. Example: moving from (10, 10) to (12, 10) with dt 200 ms gives a _moveVector of
    /// (10, 0) units per second.
    /// </summary>
    public override void UpdatePosition(GamePoint point, bool first, int dt, int tick)
    {
        if (first)
        {
            _lastPos = new Vector3(point.X, point.Y, 0);
            base.UpdatePosition(point, true, dt, tick);
        }

        _targetPosition = new Vector3(point.X, point.Y, 0);
        _moveOrigin = Position;

        // dt arrives in milliseconds, so dividing by dt / 1000 yields units per second.
        _moveVector = (_targetPosition - _moveOrigin) / (dt / 1000f);
        if (World != null)
            _lastMoveTime = World.LastClientTime;

        _lastMoveTick = tick;
    }

    public override void ProcessStat(Stat stat, bool first, int dt, int tick)
    {
        base.ProcessStat(stat, first, dt, tick);
        switch (stat.Type)
        {
            // The overlay is updated first, then ParseEffects reacts to the new effect set, for
            // example by changing alpha for invisibility.
            case StatsType.Effects:
                var effData = (StatusPacketData)stat.Value;
                Effects.UpdateEffects(effData);
                ParseEffects(effData);
                break;
            case StatsType.Health:
                if (Data is EntityData d)
                {
                    if (d.Quest)
                        Health = (long)stat.Value;
                    else
                        Health = (int)stat.Value;
                }

                // The local player skips the small bar. HpPercent is mapped onto 7.8 to 92 percent
                // of the bar. Example: HpPercent 0.5 gives (0.078 + 0.421) × 100 = 49.9, truncated
                // to 49; full health gives 92 and zero health gives 7.
                if (this is not Player)
                {
                    HpPercent = (float)(Health / MaxHealth);
                    var scale = (int)((0.078 + HpPercent * 0.842) * 100);
                    HealthBar?.SetValue(100, scale);

                    BossHealthBar?.SetValue(MaxHealth, Health);
                }

                break;
            case StatsType.MaxHealth:
                if (Data is EntityData d2)
                {
                    if (d2.Quest)
                        MaxHealth = (long)stat.Value;
                    else
                        MaxHealth = (int)stat.Value;
                }

                // When maximum health changes, HpPercent is refreshed for every entity, including
                // the player; the bar update below still skips the player, as in the Health case.
                HpPercent = (float)(Health / MaxHealth);
                if (this is not Player)
                {
                    HpPercent = (float)(Health / MaxHealth);
                    var scale = (int)((0.078 + HpPercent * 0.842) * 100);

                    HealthBar?.SetValue(100, scale);

                    BossHealthBar?.SetValue(MaxHealth, Health);
                }

                break;
            case StatsType.Mark:
                var markData = (MarkedPacketData)stat.Value;
                Marks.SetData(markData);
                break;
            case StatsType.Condition:
                break;
        }

        if (Name == "K")
        {
            Logger.Log("Data", $"{Health}/{MaxHealth}", ConsoleColor.Gray);
        }
    }

    /// <summary>
    /// Returns the damage to show for a hit and the color of its number. NPCs take nothing.
    /// Negative values are heals, shown green and returned unchanged. Invincible, invulnerable or
    /// paused entities take nothing. Penetrating hits, or Bloodlust, skip armor.
    /// </summary>
    public int GetDamageTaken(int baseDamage, bool penetrates, out Color color)
    {
        color = Color.Red;
        if (Npc)
            return 0;

        if (baseDamage < 0)
        {
            color = Color.Green;
            return baseDamage;
        }

        if (HasEffect(StatusEffect.Invincible) || HasEffect(StatusEffect.Invulnerable) || HasEffect(StatusEffect.Paused))
            return 0;

        if (penetrates || HasEffect(StatusEffect.Bloodlust))
        {
            color = Color.Red;
            return baseDamage;
        }

        // Armor reduction computes 15·base / (25/base · defense + 15) but never goes below a floor
        // of base·(0.7 − 0.007·min(defense, 100)). Example: base 100 and defense 20 give a floor
        // of 56 and a formula result of 1500 / 20 = 75, so 75. Armored doubles defense to 40:
        // floor 42, formula 1500 / 25 = 60.
        var defense = GetArmor();
        if (HasEffect(StatusEffect.Armored))
            defense *= 2;

        var min = (int)(baseDamage * (0.7 - 0.007 * Math.Min(defense, 100)));
        // Max(baseDamage, 1) keeps the divisor's fraction finite when base damage is 0.
        var d = 15 * baseDamage / ((25.0 / Math.Max(baseDamage, 1)) * defense + 15);
        d = Math.Max(min, (int)d);

        // ArmorRendSlow raises the reduced damage by its tier value as a fraction; for example, a
        // value of 0.25 turns 60 into 75. The floor is applied again on return.
        if (HasEffect(StatusEffect.ArmorRendSlow, out var tierRend))
        {
            var reduce = StatusEffectValues.GetValue(StatusEffect.ArmorRendSlow, tierRend);
            d = (int)(d * (1 + reduce));
        }

        return Math.Max(min, (int)d);
    }

    /// <summary>
    /// Invisible enemies become fully transparent and other invisible entities are drawn at alpha
    /// 0.4; when the effect is absent, full opacity returns.
    /// </summary>
    protected virtual void ParseEffects(StatusPacketData data)
    {
        if (Effects.ContainsEffect(StatusEffect.Invisible))
        {
            Alpha = this is Enemy ? 0f : Snow_Run_Cooldown;
        }
        else
        {
            Alpha = 1f;
        }
    }

    public bool HasEffect(StatusEffect effect)
    {
        return Effects.HasEffect(effect);
    }

    public bool HasEffect(StatusEffect effect, out byte tier)
    {
        return Effects.HasEffect(effect, out tier);
    }

    /// <summary>
    /// The local player returns right after the base update and skips all animation and facing
    /// logic here.
    /// </summary>
    public override void Update(ClientTime time)
    {
        base.Update(time);
        if (this is Player)
            return;

        //Update animation state
        var ani = CurrentAnimation;

        var attacking = false;

        // The loop reads keys 0 to Count − 1 as indices; ShootProjectile only writes key 0.
        for (var i = 0; i < _attackDelay.Count; i++)
        {
            var d = _attackDelay[i];

            if (!(d > 0))
                continue;

            d -= time.LogicElapsedSec;
            attacking = true;
            _attackDelay[i] = (float)d;
        }

        // _lastMoveVector is the step since the previous frame's LastPosition, updated only when
        // the entity has moved since the last LateUpdate.
        if (!XNAUtils.Equals(Position, _lastPos))
            _lastMoveVector = Position - LastPosition;

        // Attack timers take priority: while any timer is running, the animation is left in its
        // attack state.
        if (!attacking)
        {
            if (World == null || XNAUtils.Equals(Position, LastPosition))
            {
                if (ani.State != AnimationState.Still)
                {
                    ani.SetState(AnimationState.Still);
                    ani.Reset();
                }
            }
            else
            {
                // Facing and the move state change at most every 0.1 s, so small movement jitter
                // does not flip the sprite every frame.
                if (_moveDelay > 0)
                {
                    _moveDelay -= time.LogicElapsedSec;
                }
                else
                {
                    _moveDelay = .1f;
                    _lastFacingVector = _lastMoveVector;
                    if (ani.State != AnimationState.Move)
                    {
                        ani.SetState(AnimationState.Move);
                        ani.Reset();
                    }
                }
            }
        }

        //Face direction
        if (_noFlip)
            ani.SetDirection(Direction.Right);
        else if (World == null)
            ani.SetDirection(GetDirection(Node.RotateXYOrigin(_lastFacingVector, 0, 1)));
        else
        {
            // Facing is rotated by the world's camera sine and cosine, so left or right matches
            // the screen; with no world, the identity rotation (sin 0, cos 1) is used above.
            var dir = GetDirection(Node.RotateXYOrigin(_lastFacingVector, World.WorldSin, World.WorldCos));
            ani.SetDirection(dir);
        }

        //tile check
        UpdateTile();
    }

    /// <summary>
    /// Runs after Update. It stores LastPosition for the next frame's movement test, applies debug
    /// labels, sinking and splash effects, then drives the health bar.
    /// </summary>
    public override void LateUpdate(ClientTime time)
    {
        base.LateUpdate(time);
        LastPosition = Position;

        if (ShowHealth)
            AddLabel($"{(int)Health}");

        if (ShowType)
            AddLabel($"{DisplayType}");

        if (World != null)
        {
            // NoSink entities are never cropped. NPCs recompute sinking from the tile under them
            // every frame, while other entities rely on UpdateTile, which does so only when the
            // tile changes. A sink above 0.3 hides the shadow.
            if (NoSink)
            {
                BottomCrop = 0;
                if (Shadow != null) Shadow.Hidden = false;
            }
            else if (Npc && !NoSink)
            {
                var _tile = World.Tilemap.GetTile((int)Position.X, (int)Position.Y);
                if (_tile != null)
                {
                    BottomCrop = _tile.Sink;
                    if (BottomCrop > .3f)
                    {
                        if (Shadow != null) Shadow.Hidden = true;
                    }
                    else
                    {
                        if (Shadow != null) Shadow.Hidden = false;
                    }
                }
                else
                {
                    BottomCrop = 0;
                    if (Shadow != null) Shadow.Hidden = false;
                }
            }

            // Cooldowns run on ElapsedSec and count down only while the entity is in a world.
            if (_splashCooldown > 0)
                _splashCooldown -= time.ElapsedSec;
            if (_snowRunCooldown > 0)
                _snowRunCooldown -= time.ElapsedSec;

            // Splashes appear on sinking tiles or sliding tiles; sliding tiles draw them at half
            // alpha.
            if (BottomCrop > 0 || _currentTile != null && _currentTile.Slides)
            {
                var alpha = 1f;

                if (_currentTile != null)
                    if (_currentTile.Slides)
                        alpha = .5f;

                if (Prefs.show_splash_effects)
                {
                    var isMoving = _moveVector.Length() > 0;
                    var moveVec = _moveVector;
                    // The local player's movement comes from game input rather than from the
                    // interpolation vector, so its splashes follow the input direction.
                    if (this is Player p)
                    {
                        if (Scene is GameScene gameScene)
                        {
                            var moveAngle = gameScene.GameInput.MoveAngle.Position;
                            isMoving = gameScene.GameInput.Moving;
                            moveVec = new Vector3(moveAngle.X, moveAngle.Y, Position.Z);
                        }
                    }

                    if (isMoving && _splashCooldown <= 0)
                    {
                        _splashCooldown = Splash_Cooldown_Time;
                        // angle is the negated movement angle, so splashDir = (−cos θ, −sin θ),
                        // one unit opposite to the movement. The effect starts 0.1 units ahead of
                        // the entity and travels toward pos behind it. Example: moving along +X
                        // gives a splashDir of (−1, 0).
                        var angle = -(float)Math.Atan2(moveVec.Y, moveVec.X);
                        var splashDir = new Vector3(-(float)Math.Cos(angle), (float)Math.Sin(angle), Position.Z);
                        var pos = new Vector3(Position.X + splashDir.X, Position.Y + splashDir.Y, Position.Z);
                        CapacityContainer.Add(new SplashEffect(Position, pos, _currentTile.Index, alpha) {Position = Position - splashDir * .1f},
                            (Node n) => { World?.GameObjectLayer.AddChild(n); }
                        );

                        // Snow steps sound only for the local player, at most once every 0.4 s,
                        // with a small random offset.
                        if (this == World.Shared?.Player && _currentTile.Id == "Snow")
                        {
                            if (_snowRunCooldown <= 0)
                            {
                                _snowRunCooldown = Snow_Run_Cooldown;

                                SoundManager.PlaySfx(SoundEffects.walkSnow, Splash_Cooldown_Time, dRandom.Next(-15, 5) * .01f);
                            }
                        }
                    }
                }
            }
        }

        _lastPos = Position;
        if (HpPercent < 1)
        {
            if (this is Character c)
                HealthBar.Hidden |= c.PlayerHidden;

            // A hidden bar below full health is unhidden and faded in over 0.3 s, and any pending
            // fade-out is cancelled.
            if (HealthBar.Hidden)
            {
                _healthbarFading = false;
                HealthBar.Hidden = false;
                HealthBar.RemoveAllActions();
                HealthBar.RunAction(NodeAction.FadeIn(.3f, StepModifier.Decelerate));
            }

            // Unhittable overrides the health colors with blue. Otherwise the thresholds are:
            // above 0.66 green, above 0.33 orange, else red; for example, HpPercent 0.5 is orange.
            // Each branch returns early when that color is already set, so sprites are swapped
            // only on a change; nothing follows these branches in the method.
            if (Effects.Unhittable())
            {
                if (HealthBarStatus == HealthBarStatuses.Blue)
                    return;

                SetHealthBarColor(HealthBarStatuses.Blue);
            }
            else if (HpPercent > .66)
            {
                if (HealthBarStatus == HealthBarStatuses.Green)
                    return;

                SetHealthBarColor(HealthBarStatuses.Green);
            }
            else if (HpPercent > .33 && HpPercent <= .66)
            {
                if (HealthBarStatus == HealthBarStatuses.Orange)
                    return;

                SetHealthBarColor(HealthBarStatuses.Orange);
            }
            else
            {
                if (HealthBarStatus == HealthBarStatuses.Red)
                    return;

                SetHealthBarColor(HealthBarStatuses.Red);
            }
        }
        else
        {
            // At full health the bar fades out over 0.31 s and is hidden by the final action;
            // _healthbarFading stops the fade from restarting each frame.
            if (!_healthbarFading && !HealthBar.Hidden)
            {
                _healthbarFading = true;
                HealthBar.RemoveAllActions();
                HealthBar.RunAction(NodeAction.Sequence(NodeAction.FadeOut(.31f, StepModifier.Accelerate),
                    NodeAction.RunAction(() =>
                    {
                        _healthbarFading = false;
                        HealthBar.Hidden = true;
                    })
                ));
            }
        }
    }

    /// <summary>
    /// Swaps the bar's sprite set and records the status; LateUpdate compares against
    /// HealthBarStatus to avoid repeated swaps.
    /// </summary>
    protected void SetHealthBarColor(HealthBarStatuses status)
    {
        switch (status)
        {
            case HealthBarStatuses.Green:
                HealthBar.SetCoords(TextureManager.LocalSprites.Small_Health_Bar_Green_Background,
                    TextureManager.LocalSprites.Small_Health_Bar_Green,
                    TextureManager.LocalSprites.Small_Health_Bar_Green_Hit,
                    TextureManager.LocalSprites.Small_Health_Bar_White,
                    TextureManager.LocalSprites.Invisible);
                HealthBarStatus = HealthBarStatuses.Green;
                break;
            case HealthBarStatuses.Orange:
                HealthBar.SetCoords(TextureManager.LocalSprites.Small_Health_Bar_Orange_Background,
                    TextureManager.LocalSprites.Small_Health_Bar_Orange,
                    TextureManager.LocalSprites.Small_Health_Bar_Orange_Hit,
                    TextureManager.LocalSprites.Small_Health_Bar_White,
                    TextureManager.LocalSprites.Invisible);
                HealthBarStatus = HealthBarStatuses.Orange;
                break;
            case HealthBarStatuses.Red:
                HealthBar.SetCoords(TextureManager.LocalSprites.Small_Health_Bar_Red_Background,
                    TextureManager.LocalSprites.Small_Health_Bar_Red,
                    TextureManager.LocalSprites.Small_Health_Bar_Red_Hit,
                    TextureManager.LocalSprites.Small_Health_Bar_White,
                    TextureManager.LocalSprites.Invisible);
                HealthBarStatus = HealthBarStatuses.Red;
                break;
            case HealthBarStatuses.Blue:
                HealthBar.SetCoords(TextureManager.LocalSprites.Small_Health_Bar_Blue_Background,
                    TextureManager.LocalSprites.Small_Health_Bar_Blue,
                    TextureManager.LocalSprites.Small_Health_Bar_Blue_Hit,
                    TextureManager.LocalSprites.Small_Health_Bar_White,
                    TextureManager.LocalSprites.Invisible);
                HealthBarStatus = HealthBarStatuses.Blue;
                break;
        }
    }
    
    /// <summary>
    /// Refreshes _currentTile and sinking only when the truncated position enters a new tile;
    /// _lastX and _lastY hold the previous tile coordinate. Example: moving from X 4.9 to 5.1
    /// changes x from 4 to 5 and triggers a lookup.
    /// </summary>
    protected void UpdateTile()
    {
        if (World == null)
            return;

        var x = (int)Position.X;
        var y = (int)Position.Y;

        //check for sink and speed change
        if (_lastX != x || _lastY != y)
        {
            _lastX = x;
            _lastY = y;

            _currentTile = World.Tilemap.GetTile(x, y);
            if (_currentTile != null)
            {
                BottomCrop = _currentTile.Sink;

                if (BottomCrop > .3f)
                {
                    if (Shadow != null) Shadow.Hidden = true;
                }
                else
                {
                    if (Shadow != null) Shadow.Hidden = false;
                }
            }
            else
            {
                BottomCrop = 0;
                if (Shadow != null) Shadow.Hidden = false;
            }
        }
    }
    
    /// <summary>
    /// Chooses only left or right; an X of exactly zero counts as right.
    /// </summary>
    protected virtual Direction GetDirection(Vector3 vector)
    {
        return vector.X < 0 ? Direction.Left : Direction.Right;
    }

    /// <summary>
    /// Spawns the client-side volley for a shot and returns how many projectiles it made; their ids
    /// run projId, projId + 1 and onward, one per projectile. A null equip returns 0 and spawns
    /// nothing.
    /// </summary>
    public int ShootProjectile(Item item, EquipmentData equip, int index, Vector3 position, float angle,
        int projId = 0, float damageMod = 1)
    {
        if (equip == null)
            return 0;

        var proj = equip.Projectiles[index];
        var projProps = DataManager.Data.ObjectsId[proj.Id];

        var numProjs = equip.NumProj;
        var gapAngle = equip.AngleGap;

        // A projectile's own NumProj overrides the equipment's count and gap unless it is −1;
        // item.ProjectileCount then adds extra projectiles.
        var num = proj.NumProj;

        if (num != -1)
        {
            numProjs = (byte)num;
            gapAngle = proj.AngleGap;
        }

        if (item.ProjectileCount > 0)
        {
            numProjs += (byte)item.ProjectileCount;
        }

        // The volley is centered on angle. With 3 projectiles and a 10° gap, the angles are angle
        // − 10°, angle and angle + 10°, in radians.
        var gapRadian = (float)gapAngle * MathF.PI / 180;
        var spreadAngle = angle - (gapRadian * (numProjs - 1) / 2);
        for (var i = 0; i < numProjs; i++)
        {
            var projectile = new Projectile(projProps)
            {
                World = World
            };
            projectile.AddedToWorld(World);
            projectile.GameId = projId + i;
            World.GameObjectLayer.AddChild(projectile);
            var minDamage = proj.MinDamage;
            var maxDamage = proj.MaxDamage;
            var damageHealthPercent = proj.DamageHealthPercent;

            var affix = item.Affix;

            // The affix damage multiplier applies only when the item's affix type is above 0; the
            // results are truncated to short.
            if (item.AffixType > 0)
            {
                minDamage = (short)(minDamage * affix.Damage);
                maxDamage = (short)(maxDamage * affix.Damage);
            }
            
            // Damage is rolled per projectile from the possibly affixed range, scaled by
            // damageMod, then truncated to ushort.
            projectile.ProcessProjectileData(spreadAngle,
                (ushort)(dRandom.Next(minDamage, maxDamage) * damageMod), (float)damageHealthPercent, position,
                proj, this is Enemy, this is Player, this, affix, item.Shiny);
            spreadAngle += gapRadian;
        }

        return numProjs;
    }

    /// <summary>
    /// Replays a shot described by a packet: count, gap, angle, damage and start id come from the
    /// packet rather than from item data. Projectiles drawn at alpha below 1 lose their shadow.
    /// Nothing spawns when no projectile description is found.
    /// </summary>
    public void ShootProjectile(
        GameProjectile projectile,
        float alpha = 1)
    {
        var proj = GetProjectileInfo(projectile.OwnerType, projectile.Index, projectile.SlotIndex);

        if (proj == null)
            return;

        var projProps = DataManager.Data.ObjectsId[proj.Id];
        var pos = new Vector3(projectile.Position.X, projectile.Position.Y, 0);

        var numProjs = projectile.Amount;
        var gapAngle = projectile.AngleGap;
        var angle = projectile.Angle;

        var gapRadian = (float)gapAngle * MathF.PI / 180;
        var spreadAngle = angle - (gapRadian * (numProjs - 1) / 2);
        for (var i = 0; i < numProjs; i++)
        {
            var p = new Projectile(projProps)
            {
                World = World
            };
            p.AddedToWorld(World);
            p.GameId = projectile.StartId + i;
            p.Alpha = alpha;
            p.AlphaOutline = true;
            World.GameObjectLayer.AddChild(p);
            if (p.Alpha < 1)
                p.Shadow.Alpha = 0;

            // Affix data is looked up by type; type 0 leaves affix null.
            AffixData affix = null;
            if (projectile.AffixType > 0)
            {
                affix = GameData.Shared.Affixes[projectile.AffixType];
            }

            // Characters fire from their own current position except for slot 1, which uses the
            // packet position; other entities always use the packet position.
            p.ProcessProjectileData(spreadAngle, projectile.Damage, projectile.DamageHealthPercent,
                this is Character && projectile.SlotIndex != 1 ? Position : pos, proj, this is Enemy, this is Player, this, affix, projectile.TextureIndex > 0);
            spreadAngle += gapRadian;
        }

        //animation
        if (this is Character)
            _attackDelay[0] = Snow_Run_Cooldown;
        else
        {
            // Non-characters hold the attack pose for the sum of one AttackFps entry per attack
            // sprite, cycling through the entries, times 0.99. Example: 4 sprites with AttackFps
            // {0.1, 0.2} give 0.6 × 0.99 = 0.594 s. Characters always use 0.4 s.
            var ani = CurrentAnimation;
            var d = 0f;
            if (ani.AttackFps != null)
            {
                for (var i = 0; i < ani.Attack_Sprites.Length; i++)
                    d += ani.AttackFps[i % ani.AttackFps.Length];
            }
            else
                d = Snow_Run_Cooldown;
            
            _attackDelay[0] = d * .99f;
        }
        // The attack state is entered once, and Update leaves it alone while _attackDelay[0] is
        // positive. Afterwards the entity faces the shot angle, unless the projectile sets
        // NoFaceDirection, in which case it keeps its last movement direction.
        if (CurrentAnimation.State != AnimationState.Attack)
        {
            CurrentAnimation.SetState(AnimationState.Attack);
            CurrentAnimation.Reset();
        }

        //change orientation
        if (!proj.NoFaceDirection)
            _lastFacingVector =
                new Vector3((float)Math.Cos(projectile.Angle), (float)Math.Sin(projectile.Angle), 0);
        else
            _lastFacingVector = _lastMoveVector;
    }

    /// <summary>
    /// Characters take the bomb description from the item named by OwnerType, and other entities
    /// take it from their own data by index; AoeBomb.CreateAoe then builds the effect.
    /// </summary>
    public void ShootAoe(AoeProjectile aoe)
    {
        //bomb
        var ent = Data as EntityData;
        ProjBombDesc proj;

        if (this is Character)
            proj = (ProjBombDesc)(DataManager.Data.Items[aoe.OwnerType] as EquipmentData).Projectiles[(int)aoe.Index];
        else
            proj = ent.GetBomb((int)aoe.Index);

        AoeBomb.CreateAoe(aoe, proj, this);
    }

    /// <summary>
    /// The base lookup uses only the index on the entity's own data; objectType and slotIndex are
    /// unused here.
    /// </summary>
    protected virtual ProjDesc GetProjectileInfo(short objectType, int index, int slotIndex = 0)
    {
        return ((EntityData)Data).GetProjectile(index);
    }
    
    public void HitBy(Projectile proj)
    {
        HitByProjectile(proj);
    }

    /// <summary>
    /// Defense used by GetDamageTaken; overrides can supply a different value.
    /// </summary>
    protected virtual int GetArmor()
    {
        return Armor;
    }

    /// <summary>
    /// Applies a hit described by values rather than by a projectile object. Heals skip all
    /// reduction and show green; otherwise GetDamageTaken reduces the damage and a health-percent
    /// term is added.
    /// </summary>
    public void HitBy(int damage, float damageHealthPercent, int manaDamage, float damageManaPercent, bool ignoreArmor,
        bool heals, bool playerOwned, GamePoint target, ProjDesc desc)
    {
        var takenDamage = damage;
        Color msgColor;
        if (!heals)
        {
            takenDamage = GetDamageTaken(damage, ignoreArmor, out msgColor);

            //increment damage for bombs
            if (desc is ProjBombDesc b)
            {
                //get distance to target
                if (b.DamageIncrement != 0)
                {
                    // Bombs add IncDamage for each full DamageIncrement of distance between the
                    // target point and this entity; for example, a distance of 5 with an increment
                    // of 2 adds 2 × IncDamage. The raised damage feeds only the health-percent
                    // term below, since takenDamage is already set.
                    var distance = target.Distance(new GamePoint(Position.X, Position.Y));

                    var incCount = (int)(distance / b.DamageIncrement);
                    damage += incCount * b.IncDamage;
                }
            }

            if (damageHealthPercent > 0)
            {
                // Armor is subtracted from the percent, but the result keeps at least a fifth of
                // its starting value; the percent of health left after the flat hit is then added.
                // Example: a percent of 0.1 with armor 5 falls below 0.02, so 0.02 is used; with
                // Health 1000 and damage 75, that adds 18.
                var armor = Armor;
                if (ignoreArmor)
                    armor = 0;

                var minDamageHealthPercent = damageHealthPercent * .2f;
                damageHealthPercent -= armor;

                damageHealthPercent = Math.Max(minDamageHealthPercent, damageHealthPercent);

                var newDamage = (Health - damage) * damageHealthPercent;
                takenDamage += (int)newDamage;
            }

            if (this is Player p && damageManaPercent > 0)
            {
                damageManaPercent = Math.Max(damageManaPercent * .2f, damageManaPercent);

                var newDamage = (p.Mana - damage) * damageManaPercent;
                manaDamage += (int)newDamage;
            }
        }
        else
        {
            msgColor = new Color(0, 255, 0);
        }

        // Nothing is shown or played when both health and mana damage are zero, for example for
        // NPCs or invincible targets.
        if (takenDamage == 0 && manaDamage == 0)
            return;

        if (!heals)
        {
            // Player-owned hits count toward the local player's DPS tracker.
            if (playerOwned)
                World.Shared?.Player?.DPS.Add(takenDamage, 1, World.Shared.ClientTime);

            World?.ShowDamageMessage(this, takenDamage.ToString(), msgColor, this is Player || playerOwned);
            //show damage on char

            if (this is Character)
            {
                if (this == World.Shared?.Player)
                    PlaySfx(SoundEffectAction.Hit, dRandom.Next(-5, 0) * .01f);
            }
            else
            {
                PlaySfx(SoundEffectAction.Hit, dRandom.Next(-20, 15) * .01f);
            }
        }

        if (!heals)
            World?.CreateHitEffect(this);
    }

    /// <summary>
    /// Resolves a projectile hit on the client. GetDamageTaken reduces the flat damage, then
    /// health-percent and mana terms are added, each raised by the ArmorRendSlow tier value when
    /// that effect is present.
    /// </summary>
    public void HitByProjectile(Projectile proj)
    {
        var damage = proj.Damage;
        var damageHealthPercent = proj.Desc.DamageHealthPercent;
        int manaDamage = proj.Desc.ManaDamage;
        var damageManaPercent = proj.Desc.DamageManaPercent;

        // push is the ArmorRendSlow tier value, or 0 without the effect; it multiplies the percent
        // and mana terms by 1 + push.
        var hasPush = HasEffect(StatusEffect.ArmorRendSlow, out var tierRend);
        var push = hasPush ? StatusEffectValues.GetValue(StatusEffect.ArmorRendSlow, tierRend) : 0;

        var player = this == World.Shared?.Player;

        damage = GetDamageTaken(damage, proj.Desc.IgnoreArmor, out var color);

        if (damageHealthPercent > 0)
        {
            var armor = Armor;
            if (proj.Desc.IgnoreArmor)
                armor = 0;

            var minDamageHealthPercent = damageHealthPercent * .2f;
            damageHealthPercent -= armor;

            damageHealthPercent = Math.Max(minDamageHealthPercent, damageHealthPercent);

            // Example: a percent of 0.1, no armor, Health 1000 and reduced damage 75 give (1000 −
            // 75) × 0.1 = 92.5, so 92 more and 167 in total.
            var newDamage = (Health - damage) * damageHealthPercent;
            if (hasPush)
                newDamage = (int)(newDamage * (1 + push));

            damage += (int)newDamage;
        }

        // Mana damage applies only when the target is a Player.
        if (this is Player p)
        {
            if (hasPush)
                manaDamage = (int)(manaDamage * (1 + push));

            if (damageManaPercent > 0)
            {
                damageManaPercent = Math.Max(damageManaPercent * .2f, damageManaPercent);

                var newDamage = (p.Mana - manaDamage) * damageManaPercent;
                if (hasPush)
                    newDamage = (int)(newDamage * (1 + push));

                manaDamage += (int)newDamage;
            }
        }

        if (damage == 0 && manaDamage == 0)
            return;

        // Only the local player's sprite flashes when hit.
        if (this == World.Shared?.Player)
        {
            _flashTime = FlashTime;
        }

        if (damage > 0)
            World?.ShowDamageMessage(this, damage.ToString(), color, this is Player);
        if (manaDamage > 0)
            World?.ShowDamageMessage(this, manaDamage.ToString(), new Color(0, 0, 255), this is Player);

        // Hit sounds play for the local player's character, or for any non-character hit by a
        // player projectile, which also counts toward DPS; hits on other characters are silent.
        if (this is Character)
        {
            if (player)
                PlaySfx(SoundEffectAction.Hit, dRandom.Next(-5, 0) * .01f);
        }
        else if (proj.PlayerOwned)
        {
            World.Shared?.Player?.DPS.Add(damage, 1, World.Shared.ClientTime);
            PlaySfx(SoundEffectAction.Hit, dRandom.Next(-20, 15) * .01f);
        }

        World?.CreateHitEffect(this, proj);
    }

    /// <summary>
    /// Color state of the small health bar, chosen in LateUpdate and applied by SetHealthBarColor.
    /// </summary>
    protected enum HealthBarStatuses
    {
        Green,
        Orange,
        Red,
        Blue
    }
}
