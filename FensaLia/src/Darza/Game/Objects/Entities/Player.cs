/*
 * Client-side local player that keeps account-wide values in static fields, copies server stat
 * updates into its fields and the game UI, and turns input into shots, ability use and sliding
 * movement. ProcessStat is where server stats arrive: it fills equipment through SetItem, resizes
 * the item array when the player has a backpack, and stores bonuses that GetStatIncrease and
 * GetStat add on top of raw values. Shoot, ShootBomb and UseAbility read those stats and wait on
 * per-projectile delays in _attackDelay, which Update counts down. They take projectile ids from
 * two separate ranges: one for shots reported with GmShoot, the other for ability projectiles
 * played locally after GmUseItem. CanUseAbility holds the mana, cooldown and
 * pending-acknowledgement checks, and UseAbility itself performs none of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;
using WelleMex.Structures.Guilds;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Mobile;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.Objects.Entities
{
    public class Player : Character
    {
        /// <summary>
        /// Account-wide values kept in statics rather than per instance. ProcessStat copies name,
        /// gold, platinum, glory, score and guild data into them alongside the instance fields, so
        /// they outlive any single Player object.
        /// </summary>
        public static string MyName = "";
        public static string MyEmail = "";
        public static int MyGold = 0;
        public static int MyPlatinum = 0;
        public static int MyGlory = 0;
        public static int MyScore = 0;
        public static string MyGuildName = "";
        /// <summary>
        /// Checked first by Shoot, UseAbility and ShootBomb, which do nothing while it is set.
        /// </summary>
        public static bool InCutscene = false;
        public static GuildRank MyGuildRank;
        /// <summary>
        /// Set by UseAbility right after it sends GmUseItem. While it is true, CanUseAbility
        /// returns false.
        /// </summary>
        public static bool AwaitingUseItemAck = false;
        public static bool AwaitingClaimRewardAck = false;
        /// <summary>
        /// Slot UI elements shared by all Player instances. LoadData stamps each one with the
        /// owner's game id and gives the first four their equipment types. The array starts empty,
        /// so loops over it do nothing until it is filled.
        /// </summary>
        public static Slot[] Slots = new Slot[0];
        public static byte EssenceSlotsCount = 0;
        public static Dictionary<Challenge, ChallengeInfo> Challenges = new Dictionary<Challenge, ChallengeInfo>();
        public static DateTime NextDailyReset;
        public static DailyGold CurrentDailyGold;
        public static DailyGoldSaveData DailyGoldSaveData;
        public static HashSet<long> LockedPlayers = new HashSet<long>();
        public static HashSet<long> MutedPlayers = new HashSet<long>();
        public static HashSet<short> UnlockedClasses = new HashSet<short>();
        public static Essence[] Essences = new Essence[5];
        public static HashSet<EssenceType> DiscoveredEssences = new HashSet<EssenceType>();
        public static Dictionary<short, byte> EssencesMaxClaims;
        public static PackageProduct[] Packages = new PackageProduct[0];
        public static HashSet<int> PurchasedPackages = new HashSet<int>();
        public static Dictionary<short, Attainment> Attainments = new Dictionary<short, Attainment>();
        public static Dictionary<short, AttainmentSaveData> AttainmentsSaveData = new Dictionary<short, AttainmentSaveData>();
        public static HashSet<short> UnlockedEmotes = new HashSet<short>();
        public static HashSet<short> UnlockedTitles = new HashSet<short>();
        public static readonly Dictionary<AttainmentCategory, List<Attainment>> CategorizedAttainments = new Dictionary<AttainmentCategory, List<Attainment>>();
        public static readonly Dictionary<AttainmentCategory, List<AttainmentSaveData>> CategorizedAttainmentsSaveData = new Dictionary<AttainmentCategory, List<AttainmentSaveData>>();

        /// <summary>
        /// Client-side projectile id counter. GetNextProjectileId keeps it within 0 to 32766.
        /// </summary>
        private ushort _projectileIds;
        private ushort _projectileIdsServer = 32767; // upper range keeps server projectile ids apart from client ids to avoid collisions
        /// <summary>
        /// Slide velocity recorded on the last input frame on a slide tile. GetMoveVector decays
        /// SlideVector by this amount over time.
        /// </summary>
        public Vector2 MaxSlideVector = Vector2.Zero;
        public bool Attacking;
        /// <summary>
        /// Index into Items of the first item from slot 4 up that restores health, or -1 when there
        /// is none. It is recomputed on every SetItem.
        /// </summary>
        public int PotionIndex = -1;
        /// <summary>
        /// Mask overrides that apply only while drawing; -1 means no preview.
        /// </summary>
        public int PreviewMask1 = -1;
        public int PreviewMask2 = -1;
        public short HatType;
        public Vector2 SlideVector = Vector2.Zero;
        /// <summary>
        /// ClientTime after which the next cooldown message may show, keeping those messages at
        /// least 400 apart.
        /// </summary>
        private float _lastAbilityAvailableTime;

        #region Server Sync

        /// <summary>
        /// ClientTime values in milliseconds: when the ability was last used and when its cooldown
        /// ends, as set by UseAbility.
        /// </summary>
        public int LastAbilityTime = 0;
        /// <summary>
        /// ClientTime after which the next "Not enough mana!" message may show.
        /// </summary>
        private float _lastNotEnoughManaTime;
        public int NextAbilityTime = 0;
        /// <summary>
        /// Hat type currently previewed by SetHatPreview, or -1 for none.
        /// </summary>
        public short PreviewHat = -1;
        public int Shield = 0;
        public int UpdateId;

        #endregion

        #region Network

        /// <summary>
        /// Movement-towards state. StopMovingTowards clears all of these fields together.
        /// </summary>
        public float MovingTowardsSpeed;
        public int MovingTowardsTime;
        public int MovingTowardsStartTime;
        public bool MovingTowards;
        public bool WasMoving;
        /// <summary>
        /// Fractional modifiers received as server stats. AbilitySpeed shortens the cooldown in
        /// UseAbility, and AbilityCost scales the mana cost in EnoughMana and CanUseAbility.
        /// </summary>
        public float AbilitySpeed;
        public float AbilityCost;
        public float StatusDuration;
        public float PotionEfficacy;
        public float EffectRadius;
        public GamePoint MovingTowardsPosition = GamePoint.Zero;
        public GamePoint MovingTowardsStart = GamePoint.Zero;

        #endregion

        #region Stats

        /// <summary>
        /// Raw values from the server, to which GetStat adds bonuses. MaxHealth already includes
        /// the vitality increase when ProcessStat stores it.
        /// </summary>
        public int Health;
        public int MaxHealth;
        public int Mana;
        public int MaxMana;
        public int MaxExp;
        public int Gold;
        public int Glory;
        public int Platinum;
        public int CharacterUnlocks;
        public int VaultUnlocks;
        public int Speed;
        public int Attack;
        public int Wisdom;
        public int Vitality;
        public bool HasBackpack;

        /// <summary>
        /// Rolling per-second meters. Update advances each one every frame, feeds health and mana
        /// regeneration into HPS and MPS, and passes the results to the trackers in the game UI.
        /// </summary>
        public ValuePerSecond DPS = new ValuePerSecond();
        public ValuePerSecond HPS = new ValuePerSecond();
        public ValuePerSecond MPS = new ValuePerSecond();
        public ValuePerSecond TPS = new ValuePerSecond();

        /// <summary>
        /// Flat bonuses per stat sent by the server. GetStatIncrease adds them to the inherited
        /// increases, and a missing key counts as 0.
        /// </summary>
        private readonly Dictionary<PlayerStat, short> _statBonuses = new Dictionary<PlayerStat, short>();

        #endregion

        /// <summary>
        /// Marks the player visible at once and sets up items and slots through LoadData.
        /// </summary>
        public Player(int gameId, GameObjectData data) : base(data)
        {
            GameId = gameId;
            InSight = true;
            LoadData(gameId, data);
        }

        /// <summary>
        /// Starts fully transparent and fades in once placed in a world.
        /// </summary>
        public override void AddedToWorld(World world)
        {
            base.AddedToWorld(world);
            Alpha = 0f;
            RunAction(NodeAction.FadeIn());
        }

        public void BeginReforge(Enemy npc)
        {

        }

        public void EndReforge()
        {

        }

        /// <summary>
        /// True only while standing on a slide tile with a SlideVector larger than the float
        /// tolerance; GetMoveVector maintains that vector.
        /// </summary>
        public bool Sliding()
        {
            if (_currentTile == null)
                return false;

            if (!_currentTile.Slides)
                return false;

            // A slide with an X or a Y component counts, so a slide along a single axis
            // returns true here.
            if (Math.Abs(SlideVector.X) <= Float_Tolerance && Math.Abs(SlideVector.Y) <= Float_Tolerance)
                return false;

            return true;
        }

        public void LoadData(int gameId, GameObjectData data)
        {
            // Resizes Items to 12 before the slots are set up. ProcessStat grows it to 20 when the
            // player has a backpack.
            ChangeSlots(12);

            CharacterData ac = (CharacterData) data;
            for (int i = 0; i < Slots.Length; i++)
            {
                Slot slot = Slots[i];
                slot.OwnerId = gameId;

                // Only the first four slots are equipment and take their type from the character
                // data; later slots keep whatever type they have.
                if (i >= 4)
                    continue;

                SlotType type = ac.SlotTypes[i];
                slot.SetSlotType(type);

                // EQ slots get no placeholder. Every other equipment type shows the sprite for
                // that type as a placeholder.
                if (type == SlotType.EQ)
                    continue;

                var sprite = TextureManager.GetSlotTypeSprite(type);
                slot.SetPlaceholder(sprite);
            }

            DarzaWindow.Broker.UpdateCharacter(ac.Id);
        }

        /// <summary>
        /// Swaps the preview masks in only for the base draw call and restores the real ones
        /// afterwards, so Mask1 and Mask2 keep the equipped values outside drawing.
        /// </summary>
        public override void Draw(GameRenderer renderer, float alpha)
        {
            int old1 = Mask1;
            int old2 = Mask2;

            if (PreviewMask1 >= 0)
                Mask1 = PreviewMask1;

            if (PreviewMask2 >= 0)
                Mask2 = PreviewMask2;

            base.Draw(renderer, alpha);

            Mask1 = old1;
            Mask2 = old2;
        }

        /// <summary>
        /// Type 0 clears the preview and restores the equipped HatType. Other types are looked up
        /// among items first, then among objects. Only item data supplies offsets, rotation, scale
        /// and a particle effect; otherwise the defaults 0, 0, 0 and 1 apply.
        /// </summary>
        public void SetHatPreview(short type)
        {
            PreviewHat = type;

            if (type == 0)
            {
                PreviewHat = -1;
                SetHat(HatType);
                return;
            }

            GameObjectData data = null;

            if (GameData.Shared.Items.TryGetValue(type, out ItemData itemData))
                data = itemData;
            else if (GameData.Shared.Objects.TryGetValue(type, out var d))
                data = d;

            Sprite sprite;
            // Skins and characters use the character sprite sheet at frame 0; anything else uses a
            // plain sprite.
            if (data is SkinData || data is CharacterData)
                sprite = TextureManager.GetCharacterSprite(data.File, data.Index, 0);
            else
                sprite = TextureManager.GetSprite(data.File, data.Index);

            float offX = 0;
            float offY = 0;
            float offRot = 0;
            float scale = 1;
            if (itemData != null)
            {
                offX = itemData.OffsetX;
                offY = itemData.OffsetY;
                offRot = itemData.OffsetRotation;
                scale = itemData.Scale;
                SetHatEffect(ParticleSystem<ParticleData>.GetParticleSystem(itemData.Effect));
            }

            // Cleared before rebuilding, so a hat whose data has no textures keeps no earlier
            // animation.
            HatAnimation = null;

            if (data.Textures.Length > 0)
            {
                HatAnimation = new Animation(data.File, data.Textures[0], data, false);
                HatAnimation.SetState(AnimationState.Attack, false);
                HatAnimation.FrameIncremented = SetItemSprite;
            }

            SetHat(sprite, scale, offX, offY, offRot, data.Textures.Length > 0);

            // HatBehind adds a behind layer. HatFront sets both a front and a behind layer, so an
            // item with both flags sets the behind layer twice with the same values.
            if (itemData != null && itemData.HatBehind)
                SetBehindHat(sprite, scale, offX, offY, offRot, data.Textures.Length > 0);

            if (itemData != null && itemData.HatFront)
            {
                SetFrontHat(sprite, scale, offX, offY, offRot, data.Textures.Length > 0);
                SetBehindHat(sprite, scale, offX, offY, offRot, data.Textures.Length > 0);
            }
        }

        /// <summary>
        /// Fires every projectile index of the weapon in Items[0] whose own delay has run out, and
        /// sends one GmShoot per index fired. Indexes still waiting are skipped without blocking
        /// the others.
        /// </summary>
        public void Shoot(float angle, int time)
        {
            if (InCutscene)
                return;

            Item item = Items[0];
            if (item.IsBlank)
                return;

            EquipmentData data = item.Data as EquipmentData;
            if (data == null)
                return;

            Animation anim = CurrentAnimation;

            // A direction scaled to length 0.2 from the angle. Projectiles start that far from the
            // player, and the animation turns to face it even when the weapon has no projectiles.
            Vector3 vector = new Vector3((float) Math.Cos(angle) * 0.2f, (float) Math.Sin(angle) * 0.2f, 0f);
            anim.SetDirection(GetDirection(Node.RotateXYOrigin(vector, World.WorldSin, World.WorldCos)));
            _lastFacingVector = vector;

            if (data.Projectiles.Length == 0)
                return;

            bool sentPacket = false;

            for (int i = 0; i < data.Projectiles.Length; i++)
            {
                var desc = data.Projectiles[i];
                float delay = _attackDelay[i];

                // Each projectile index has its own angle offset and its own entry in
                // _attackDelay, filled by SetItem when the weapon changes.
                float angleT = angle + (float) desc.AngleOffset;

                if (delay > 0)
                    continue;

                // The next delay for this index is 1 / (stat rate × weapon rate); a stat rate of
                // 1.5 and a weapon rate of 2 give 1 / 3, about 0.33 s. A projectile rate of -1
                // means the weapon's own rate is used, and an affix multiplies the result.
                Effects.HasEffect(StatusEffect.Hastened, out byte hs);
                float rof = (float) PlayerFunctions.RateOfFire(GetStat(PlayerStat.Dexterity), hs);
                float weaponROF = (float) data.RateOfFire;
                if (!Utils.Equals(-1, desc.RateOfFire))
                    weaponROF = (float) desc.RateOfFire;

                if (item.Affix != null)
                    weaponROF *= item.Affix.RateOfFire;

                delay = 1f / (rof * weaponROF);

                // The damage multiplier combines attack with the Weakened and Strengthened levels,
                // where HasEffect supplies each level.
                Effects.HasEffect(StatusEffect.Weakened, out byte weakenedM);
                Effects.HasEffect(StatusEffect.Strengthened, out byte strengthM);
                float dmgMult = (float) PlayerFunctions.DamageMultiplier(GetStat(PlayerStat.Attack), weakenedM, strengthM);

                // ShootProjectile returns how many ids it used. GetNextProjectileId then returns
                // the counter as it stood and advances it by that count, and the returned value
                // goes out as BulletId.
                ushort startId = _projectileIds;
                ushort ids = (ushort) ShootProjectile(item, data, i, Position + vector, angleT, startId, dmgMult);
                _attackDelay[i] = delay;
                startId = GetNextProjectileId(ids);

                // Only the first projectile drives the attack animation. Its first frame time is
                // set to just under the shot interval.
                if (i == 0 && anim.AttackFps != null)
                {
                    anim.AttackFps[0] = delay * 0.99f;
                    anim.SetState(AnimationState.Attack, false);
                }

                sentPacket |= true;

                Client.SendPacket(new GmShoot()
                {
                    Position = new GamePoint(Position.X + vector.X, Position.Y + vector.Y),
                    Angle = angle,
                    Time = time,
                    BulletId = startId,
                    BulletIndex = (byte)i
                });
            }

            // Plays one sound per call, however many projectiles fired, with a randomly shifted
            // pitch.
            if (sentPacket)
                PlaySfx(SoundEffectAction.SHOOT, dRandom.Next(-20, 15) * 0.01f);
        }

        /// <summary>
        /// Puts both id counters back at the start of their ranges.
        /// </summary>
        public void ResetProjIds()
        {
            _projectileIds = 0;
            _projectileIdsServer = 32767;
        }

        /// <summary>
        /// Returns the current client id and advances it by amount, wrapping modulo 32767 so it
        /// stays within 0 to 32766. From 32766 with amount 3, it returns 32766 and stores (32766 +
        /// 3) % 32767 = 2. With the default amount of 0, it returns the id without advancing.
        /// </summary>
        public ushort GetNextProjectileId(ushort amount = 0)
        {
            ushort p = _projectileIds;
            _projectileIds = (ushort) ((_projectileIds + amount) % 32767);
            return p;
        }

        /// <summary>
        /// Returns the current server-range id and advances it within 32767 to 65533, apart from
        /// the client range. From 32767 with skip 1, it stores (32768 % 32767) + 32767 = 32768. The
        /// sum is an int, so it cannot wrap before the modulo.
        /// </summary>
        public ushort GetNextServerProjectileId(ushort skip = 0)
        {
            ushort p = _projectileIdsServer;
            _projectileIdsServer = (ushort) (((_projectileIdsServer + skip) % 32767) + 32767);
            return p;
        }

        /// <summary>
        /// Uses the item in Items[1]: it informs the server, marks the use as awaiting
        /// acknowledgement, starts the cooldown and plays the projectiles locally at once. It does
        /// not check mana or cooldown; CanUseAbility does.
        /// </summary>
        public void UseAbility(GamePoint point)
        {
            if (InCutscene)
                return;

            Item item = Items[1];
            if (item.IsBlank)
                return;

            EquipmentData data = item.Data as EquipmentData;
            if (data == null)
                return;

            Client.SendPacket(new GmUseItem()
            {
                Time = World.Shared.ClientTime,
                SlotId = 1,
                From = new GamePoint(Position.X, Position.Y),
                Target = point
            });
            AwaitingUseItemAck = true;

            LastAbilityTime = World.ClientTime;

            // AbilitySpeed is the fraction removed from the cooldown: a 5 s cooldown with 0.2
            // gives 4 s, so NextAbilityTime lands 4000 ms after now.
            double baseCooldown = data.Cooldown;
            double newCd = baseCooldown - baseCooldown * AbilitySpeed;

            NextAbilityTime = World.ClientTime + (int) (newCd * 1000);

            ShootItem(item, data, point);
        }

        /// <summary>
        /// Sums ability speed over the four equipment items, leaving out any item whose slot type
        /// equals slotType, giving the total without that slot's item.
        /// </summary>
        public float CalculateAbilitySpeedWithout(SlotType slotType)
        {
            var res = 0f;

            for (var i = 0; i < 4; i++)
            {
                var item2 = Items[i];
                if (item2.Data.SlotType == slotType)
                    continue;

                res += item2.AbilitySpeed;
            }

            return res;
        }
        /// <summary>
        /// Same sum as CalculateAbilitySpeedWithout, for ability cost.
        /// </summary>
        public float CalculateAbilityCostWithout(SlotType slotType)
        {
            var res = 0f;

            for (var i = 0; i < 4; i++)
            {
                var item2 = Items[i];
                if (item2.Data.SlotType == slotType)
                    continue;

                res += item2.AbilityCost;
            }

            return res;
        }
        /// <summary>
        /// Same sum as CalculateAbilitySpeedWithout, for status duration.
        /// </summary>
        public float CalculateStatusDurationWithout(SlotType slotType)
        {
            var res = 0f;

            for (var i = 0; i < 4; i++)
            {
                var item2 = Items[i];
                if (item2.Data.SlotType == slotType)
                    continue;

                res += item2.StatusDuration;
            }

            return res;
        }

        /// <summary>
        /// Same sum as CalculateAbilitySpeedWithout, for potion efficacy.
        /// </summary>
        public float CalculatePotionEfficacyWithout(SlotType slotType)
        {
            var res = 0f;

            for (var i = 0; i < 4; i++)
            {
                var item2 = Items[i];
                if (item2.Data.SlotType == slotType)
                    continue;

                res += item2.PotionEfficacy;
            }

            return res;
        }

        /// <summary>
        /// Same sum as CalculateAbilitySpeedWithout, for effect radius.
        /// </summary>
        public float CalculateEffectRadiusWithout(SlotType slotType)
        {
            var res = 0f;

            for (var i = 0; i < 4; i++)
            {
                var item2 = Items[i];
                if (item2.Data.SlotType == slotType)
                    continue;

                res += item2.EffectRadius;
            }

            return res;
        }

        /// <summary>
        /// Throws the item's first projectile as a bomb at point, limited by the same slot-0 delay
        /// as Shoot. The delay is set and a client id is used before the type check. A first
        /// projectile that is not a bomb therefore still starts the delay, but nothing is created
        /// or sent.
        /// </summary>
        public void ShootBomb(int time, Item item, GamePoint point)
        {
            if (InCutscene)
                return;

            if (_attackDelay[0] > 0)
                return;

            EquipmentData data = item.Data as EquipmentData;
            ProjDesc desc = data.Projectiles[0];
            ushort projId = GetNextProjectileId(1);

            Effects.HasEffect(StatusEffect.Hastened, out byte hs);
            float rof = (float) PlayerFunctions.RateOfFire(GetStat(PlayerStat.Dexterity), hs);
            float weaponROF = (float) data.RateOfFire;
            if (!Utils.Equals(-1, desc.RateOfFire))
                weaponROF = (float) desc.RateOfFire;
            _attackDelay[0] = 1f / (rof * weaponROF);

            // The area effect is created locally first. GmShoot then reports the target point with
            // angle 0 and the same id.
            if (desc is ProjBombDesc bombDesc)
            {
                int value = dRandom.Next(desc.MinDamage, desc.MaxDamage);
                var packet = new AoeProjectile
                {
                    Target = point,
                    OwnerId = GameId,
                    OwnerType = data.Type,
                    ProjId = projId,
                    Index = 0,
                    Value = (ushort)value,
                    Delay = (float)bombDesc.Delay
                };
                AoeBomb.CreateAoe(packet, bombDesc, this, item.AffixType);

                Client.SendPacket(new GmShoot
                {
                    Position = new GamePoint(point.X, point.Y),
                    Angle = 0,
                    Time = time,
                    BulletId = projId
                });
            }
        }

        /// <summary>
        /// Local playback of a used ability, with ids from the server range. A bomb becomes one
        /// area effect; any other projectiles are fired one by one. Afterwards a blast of the
        /// largest effect area is shown, if that area is positive.
        /// </summary>
        public void ShootItem(Item item, EquipmentData equip, GamePoint point)
        {
            if (equip.Projectiles.Length == 0)
                return;

            float maxRadius;
            if (equip.Projectiles[0] is ProjBombDesc bombDesc)
            {
                int value = dRandom.Next(bombDesc.MinDamage, bombDesc.MaxDamage);
                double hp = bombDesc.DamageHealthPercent;
                short mp = bombDesc.ManaDamage;
                double mpP = bombDesc.DamageManaPercent;
                // Weakened halves bomb damage, with halves rounded up: 7 becomes (ushort)(3.5 +
                // 0.5) = 4. Health-percent damage is halved too, while mana damage is not.
                if (HasEffect(StatusEffect.Weakened))
                {
                    value = (ushort)(value * 0.5 + 0.5);
                    hp *= 0.5;
                }
                AoeBomb.CreateAoe(new AoeProjectile {
                    Target = point, OwnerId = GameId, OwnerType = equip.Type, ProjId = GetNextServerProjectileId(1),
                    Index = 0, Value = (ushort)value,
                    DamageHealthPercent = (float)hp,
                    ManaDamage = (ushort)mp,
                    DamageManaPercent = (float)mpP,
                    Delay = (float)bombDesc.Delay
                }, bombDesc, this, item.AffixType);
            }
            else
            {
                for (int i = 0; i < equip.Projectiles.Length; i++)
                {
                    ushort projId = _projectileIdsServer;
                    // Targeted items spawn projectiles at point and others at the player. All of
                    // them aim from the player towards point, and the counter advances by the ids
                    // each one used.
                    ushort ids = (ushort)ShootProjectile(item, equip, i, equip.Targeted ? new Vector3(point.X, point.Y, 0) : Position, new Angle(point - new GamePoint(Position.X, Position.Y)).Radians, projId);
                    GetNextServerProjectileId(ids);
                }
            }
            if (equip.Effects.Length == 0) return;

            maxRadius = 0;
            foreach (EffectDesc effect in equip.Effects)
                maxRadius = (float) Math.Max(effect.Area, maxRadius);

            if (maxRadius <= 0)
                return;

            World?.PlayBlast(Position, maxRadius, Color.White);
        }

        /// <summary>
        /// The cost is ManaCost plus ManaCost × AbilityCost, cut to a short: 50 with an AbilityCost
        /// of 0.2 needs 60 mana.
        /// </summary>
        public bool EnoughMana(EquipmentData data)
        {
            return Mana >= (short)(data.ManaCost + data.ManaCost * AbilityCost);
        }

        /// <summary>
        /// Checks mana, then cooldown, then the pending acknowledgement, and stops at the first
        /// that fails. Each failure message and its error sound are limited to one per 400 ms; with
        /// showMessage false they are suppressed.
        /// </summary>
        public bool CanUseAbility(EquipmentData data, bool showMessage = true)
        {
            short estMana = (short)(data.ManaCost + data.ManaCost * AbilityCost);
            // The same cost as EnoughMana. A negative Mana skips this check entirely.
            if (Mana >= 0 && Mana < estMana)
            {
                if (showMessage && _lastNotEnoughManaTime < World.ClientTime)
                {
                    _lastNotEnoughManaTime = World.ClientTime + 400;
                    SoundManager.PlaySfx(SoundEffects.uiError, SoundManager.InventoryVolume);
                    World?.ShowMessage(this, "Not enough mana!", UIColors.Mana, UIColors.Mana.DarkenColor());
                }
                return false;
            }

            if (NextAbilityTime > World.ClientTime)
            {
                if (showMessage && _lastAbilityAvailableTime < World.ClientTime)
                {
                    _lastAbilityAvailableTime = World.ClientTime + 400;
                    SoundManager.PlaySfx(SoundEffects.uiError, SoundManager.InventoryVolume);
                    // The remaining time is cut to tenths: 2370 ms gives (int)23.7 = 23, shown as
                    // 2.3 seconds.
                    World?.ShowMessage(this, $"Ability available in {(int) ((NextAbilityTime - World.ClientTime) / 100D) / 10d} seconds!", Color.Red, Color.Red.DarkenColor());
                }
                return false;
            }

            return !AwaitingUseItemAck;
        }

        /// <summary>
        /// Resizes Items to max, keeping the first min(old, max) entries; going from 20 to 12 drops
        /// entries 12 to 19. Slots is left unchanged.
        /// </summary>
        private void ChangeSlots(int max)
        {
            if (Items.Length == max)
                return;

            Item[] items = new Item[max];
            Array.Copy(Items, 0, items, 0, Math.Min(Items.Length, max));
            Items = items;
        }

        /// <summary>
        /// Only the first server position is applied, with Z kept; later server positions are
        /// ignored and local movement stands.
        /// </summary>
        public override void UpdatePosition(GamePoint point, bool first, int dt, int tick)
        {
            if (!first) return;

            Position = new Vector3(point.X, point.Y, Position.Z);
        }

        /// <summary>
        /// Does nothing while attacking with a weapon, so movement does not replace the attack
        /// animation.
        /// </summary>
        public void UpdateMoveVector(Vector3 vector, float elapsed)
        {
            Animation animation = CurrentAnimation;
            if (Attacking && Items[0] != Item.Blank)
                return;

            if (Math.Abs(vector.X) < Float_Tolerance && Math.Abs(vector.Y) < Float_Tolerance)
                animation.SetState(AnimationState.Still, false);
            else
            {
                if (animation.Fps != null)
                {
                    // a is the distance per second divided by 10, and the frame value falls as
                    // speed rises, down to a floor of 0.2. Moving 0.05 in 0.016 s gives a = 0.3125
                    // and 1 - 0.28 = 0.72.
                    float a = (vector.Length() / elapsed) / 10;
                    animation.Fps[0] = (float)Math.Max(0.2, 1 - a * 0.9);
                }

                _lastMoveVector = vector;
                // Facing follows the last real movement, so after stopping the player keeps facing
                // the way it moved.
                _lastFacingVector = _lastMoveVector;

                animation.SetState(AnimationState.Move, false);
                _lastPos = Position;
            }

            if (World != null)
                animation.SetDirection(GetDirection(Node.RotateXYOrigin(_lastFacingVector, World.WorldSin, World.WorldCos)));
        }
        public void StopMovingTowards()
        {
            MovingTowards = false;
            WasMoving = false;
            MovingTowardsPosition = GamePoint.Zero;
            MovingTowardsStart = GamePoint.Zero;
            MovingTowardsSpeed = 0;
            MovingTowardsTime = 0;
            MovingTowardsStartTime = 0;
        }

        /// <summary>
        /// Off slide tiles, returns original and clears all slide state. On a slide tile, the
        /// earlier slide decays, active input adds to it, and the result is capped at the length of
        /// original.
        /// </summary>
        public Vector3 GetMoveVector(Vector3 original, bool inputActive, float dt)
        {
            Vector2 dir = new Vector2(original.X, original.Y);

            if (_currentTile == null || !_currentTile.Slides)
            {
                SlideVector = Vector2.Zero;
                MaxSlideVector = Vector2.Zero;
                return original;
            }

            float length = SlideVector.Length();
            if (length > 0)
            {
                float max = MaxSlideVector.Length();
                // Decay per second is twice the last input slide. Once less than that remains for
                // this frame, the slide stops outright rather than reversing.
                SlideVector -= MaxSlideVector * dt * 2;
                if (SlideVector.Length() < max * 2 * dt)
                {
                    SlideVector = Vector2.Zero;
                    MaxSlideVector = Vector2.Zero;
                }
            }

            if (inputActive)
            {
                // A new slide starts at the input direction. Each input frame then adds four times
                // the input per second and records the result as the new maximum.
                if (SlideVector.Length() == 0)
                    SlideVector = dir;

                SlideVector += dir * dt * 4;
                MaxSlideVector = SlideVector;
            }

            length = SlideVector.Length();
            var current = dir.Length();

            // Caps the slide at the input's length, which zeroes it when original is zero. Since
            // length exceeds current, which is at least 0, the division never divides by zero.
            if (length > current)
                SlideVector *= current / length;

            return new Vector3(SlideVector.X, SlideVector.Y, 0);
        }

        #region Processing

        /// <summary>
        /// Advances the meters, feeds health and mana regeneration into them, pushes their values
        /// to the game UI, counts down attack delays and updates the tile.
        /// </summary>
        public override void Update(ClientTime time)
        {
            base.Update(time);

            DPS.Update(time.ElapsedSec);
            TPS.Update(time.ElapsedSec);
            HPS.Update(time.ElapsedSec);
            MPS.Update(time.ElapsedSec);
            if (Scene is GameScene gs)
            {
                if (World != null)
                {
                    // Regeneration rates come from the current vitality and wisdom, reduced by the
                    // Sick and Dazed levels.
                    int vit = GetStat(PlayerStat.Vitality);
                    Effects.HasEffect(StatusEffect.Sick, out byte sickM);
                    float vitF = (float) PlayerFunctions.HealthRegen(vit, sickM);
                    HPS.Add(vitF, 1, World.ClientTime);

                    int wis = GetStat(PlayerStat.Wisdom);
                    Effects.HasEffect(StatusEffect.Dazed, out byte dazedM);
                    float wisF = (float) PlayerFunctions.ManaRegen(wis, dazedM);
                    MPS.Add(wisF, 1, World.ClientTime);
                }

                // The UI gets totals for damage and the TPS meter, and averages for health and
                // mana.
                gs.GameUI.UpdateDPS(DPS.GetTotal());
                gs.GameUI.UpdateTPS(TPS.GetTotal());
                gs.GameUI.UpdateHPS(HPS.GetAverage());
                gs.GameUI.UpdateMPS(MPS.GetAverage());
            }

            // Counts each projectile delay down by logic time. A delay can end slightly below
            // zero, which Shoot treats as ready.
            for (int i = 0; i < _attackDelay.Count; i++)
            {
                float delay = _attackDelay[i];
                if (delay > 0)
                {
                    delay -= time.LogicElapsedSec;
                    _attackDelay[i] = delay;
                }
            }

            UpdateTile();
        }

        /// <summary>
        /// Applies one server stat after the base class handles it. It stores the value in fields
        /// and statics, refreshes the matching UI, and for health changes recomputes the bar once
        /// at the end.
        /// </summary>
        public override void ProcessStat(Stat stat, bool first, int dt, int tick)
        {
            base.ProcessStat(stat, first, dt, tick);

            bool updateHP = false;

            switch (stat.Type)
            {
                case StatsType.Hp:
                    Health = (short) stat.Value;
                    updateHP = true;
                    break;

                case StatsType.MaxHp:
                    // The stored MaxHealth includes the vitality increase. The UI call at the end
                    // subtracts it again, so the base and the bonus are shown apart.
                    MaxHealth = (short) stat.Value + GetStatIncrease(PlayerStat.Vitality);
                    updateHP = true;
                    break;

                case StatsType.Mp:
                    Mana = (short) stat.Value;
                    World.GameScene.GameUI.UpdateMana(Mana, MaxMana, GetStatIncrease(PlayerStat.Wisdom));
                    break;

                case StatsType.MaxMp:
                    MaxMana = (short) stat.Value;
                    World.GameScene.GameUI.UpdateMana(Mana, MaxMana, GetStatIncrease(PlayerStat.Wisdom));
                    World.GameScene.GameUI.HideMana(MaxMana == 0);
                    break;

                case StatsType.Exp:
                    World.GameScene.GameUI.UpdateExp(Exp, MaxExp, Level);
                    break;

                case StatsType.ExpGoal:
                    MaxExp = (int) stat.Value;
                    World.GameScene.GameUI.UpdateExp(Exp, MaxExp, Level);
                    break;

                case StatsType.Level:
                    World.GameScene.GameUI.UpdateExp(Exp, MaxExp, Level);
                    break;

                case StatsType.Speed:
                    Speed = (short) stat.Value;
                    break;

                case StatsType.Attack:
                    Attack = (short) stat.Value;
                    break;

                case StatsType.Wisdom:
                    Wisdom = (short) stat.Value;
                    break;

                case StatsType.Vitality:
                    Vitality = (short) stat.Value;
                    break;

                case StatsType.Slot1:
                case StatsType.Slot2:
                case StatsType.Slot3:
                case StatsType.Slot4:
                case StatsType.Slot5:
                case StatsType.Slot6:
                case StatsType.Slot7:
                case StatsType.Slot8:
                case StatsType.Slot9:
                case StatsType.Slot10:
                case StatsType.Slot11:
                case StatsType.Slot12:
                    // Slot stats map to Items 0 to 11 by their offset from Slot1, so Slot5 lands
                    // at index 4. This works only while those enum values are consecutive.
                    SetItem((int) stat.Type - (int) StatsType.Slot1, (Item) stat.Value);
                    break;

                case StatsType.BackSlot1:
                case StatsType.BackSlot2:
                case StatsType.BackSlot3:
                case StatsType.BackSlot4:
                case StatsType.BackSlot5:
                case StatsType.BackSlot6:
                case StatsType.BackSlot7:
                case StatsType.BackSlot8:
                    // Backpack stats continue after the 12 regular items: BackSlot1 goes to 12 and
                    // BackSlot8 to 19. SetItem ignores them while Items holds only 12 entries.
                    SetItem(12 + (int) stat.Type - (int) StatsType.BackSlot1, (Item) stat.Value);
                    break;

                case StatsType.Gold:
                    MyGold = (int) stat.Value;
                    Gold = (int) stat.Value;
                    World.GameScene.GameUI.UpdateGold(Gold);
                    break;

                case StatsType.Glory:
                    Glory = (int) stat.Value;
                    MyGlory = (int) stat.Value;
                    World.GameScene.GameUI.UpdateGlory(Glory);
                    break;

                case StatsType.GuildName:
                    GuildName = (string) stat.Value;
                    MyGuildName = (string) stat.Value;
                    World?.GameScene.GameUI.UpdateGuild(GuildName, GuildRank, GuildLevel);
                    break;

                case StatsType.GuildRank:
                    MyGuildRank = (GuildRank) (byte) stat.Value;
                    World?.GameScene.GameUI.UpdateGuild(GuildName, GuildRank, GuildLevel);
                    break;

                case StatsType.DexBonus:
                    // Stat bonuses are only stored here. GetStatIncrease reads them, so GetStat
                    // and the UI pick them up on their next use.
                    _statBonuses[PlayerStat.Dexterity] = (short) stat.Value;
                    break;

                case StatsType.AttBonus:
                    _statBonuses[PlayerStat.Attack] = (short) stat.Value;
                    break;

                case StatsType.DefBonus:
                    _statBonuses[PlayerStat.Armor] = (short) stat.Value;
                    break;

                case StatsType.VitBonus:
                    _statBonuses[PlayerStat.Vitality] = (short) stat.Value;
                    break;

                case StatsType.WisBonus:
                    _statBonuses[PlayerStat.Wisdom] = (short) stat.Value;
                    break;

                case StatsType.SpeBonus:
                    _statBonuses[PlayerStat.Speed] = (short) stat.Value;
                    break;

                case StatsType.MpBonus:
                    _statBonuses[PlayerStat.MaxMana] = (short) stat.Value;
                    break;

                case StatsType.HpBonus:
                    _statBonuses[PlayerStat.MaxHealth] = (short) stat.Value;
                    break;

                case StatsType.LootBoostBonus:
                    World?.GameScene.GameUI.UpdateLootBoost((short)stat.Value);
                    break;

                case StatsType.HasBackpack:
                    HasBackpack = ((byte) stat.Value) == 1;
                    // The array holds 20 items only with a backpack, and the UI shows the
                    // backpack only when the player has one.
                    ChangeSlots(HasBackpack ? 20 : 12);
                    World?.GameScene.GameUI.SetHasBackpack(HasBackpack);
                    break;

                case StatsType.DailyEmail:
                    // On the first update, the pet is placed at the player's position minus a
                    // random 0 to 0.75 on each axis.
                    if (first && Pet != null)
                        Pet.Position = Position - new Vector3(dRandom.NextFloat(0, 0.75f), dRandom.NextFloat(0, 0.75f), 0);
                    break;

                case StatsType.CharacterUnlocks:
                    CharacterUnlocks = (int) stat.Value;
                    World.GameScene.GameUI.UpdateCharacterUnlocks(CharacterUnlocks);
                    break;

                case StatsType.VaultUnlocks:
                    VaultUnlocks = (int) stat.Value;
                    World.GameScene.GameUI.UpdateVaultUnlocks(VaultUnlocks);
                    break;

                case StatsType.Credit:
                    MyPlatinum = (int) stat.Value;
                    Platinum = (int) stat.Value;
                    World.GameScene.GameUI.UpdatePlatinum(Platinum); 
                    break;

                case StatsType.AbilitySpeed:
                    AbilitySpeed = (float) stat.Value;
                    break;

                case StatsType.Score:
                    MyScore = (int)stat.Value;
                    break;

                case StatsType.AbilityCost:
                    AbilityCost = (float) stat.Value;
                    break;

                case StatsType.PotionEfficacy:
                    PotionEfficacy = (float) stat.Value;
                    break;

                case StatsType.StatusDuration:
                    StatusDuration = (float) stat.Value;
                    break;

                case StatsType.EffectRadius:
                    EffectRadius = (float) stat.Value;
                    break;

                case StatsType.Name:
                    MyName = (string) stat.Value;
                    break;

            }

            // HpPercent is the plain ratio. The bar gets a percentage clamped to 0–255: 150 of 200
            // gives 75.
            if (updateHP)
            {
                int diff = GetStatIncrease(PlayerStat.Vitality);
                HpPercent = (float) Health / MaxHealth;
                int pc = (int) Math.Max(Math.Min(255, ((float) Health / MaxHealth) * 100), 0);
                HealthBar?.SetValue(100, pc);
                World.GameScene.GameUI.UpdateHealth(Health, MaxHealth - diff, diff);
            }
        }

        /// <summary>
        /// Turns every child light towards the current shooting angle; this is skipped outside a
        /// GameScene.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if(!(Scene is GameScene gs))
                return;

            var dir = gs.GameInput.ShootAngle.Radians;

            foreach (LightNode light in ChildrenLights)
            {
                light.Angle = dir;
            }
        }

        /// <summary>
        /// After the base class recalculates, sends health and mana to the UI with their increases
        /// split out.
        /// </summary>
        protected override void CalculateIncreases()
        {
            base.CalculateIncreases();

            int diff = GetStatIncrease(PlayerStat.MaxHealth);
            World.GameScene.GameUI.UpdateHealth(Health, MaxHealth - diff, diff);
            World.GameScene.GameUI.UpdateMana(Mana, MaxMana, GetStatIncrease(PlayerStat.MaxMana));
        }

        /// <summary>
        /// Ignores indexes past the end of Items, such as backpack slots when the player has no
        /// backpack.
        /// </summary>
        public void SetItem(int index, Item item)
        {
            if (index >= Items.Length)
                return;

            // Gives every projectile index of the new weapon the longest pending delay, so
            // changing weapons cannot skip a cooldown. Delays of 0.3 and 0.1 followed by a weapon
            // with three projectiles give 0.3 for all three.
            if (index == 0)
            {
                EquipmentData ifd = item.Data as EquipmentData;
                if (ifd != null)
                {
                    if (ifd.Projectiles.Length > 0)
                    {
                        float lastAttackDelay = 0;
                        for(int i = 0; i < _attackDelay.Count; i++)
                        {
                            if (_attackDelay.ContainsKey(i) && _attackDelay[i] > lastAttackDelay)
                                lastAttackDelay = _attackDelay[i];
                        }

                        _attackDelay.Clear();
                        for (int i = 0; i < ifd.Projectiles.Length; i++)
                        {
                            _attackDelay[i] = lastAttackDelay;
                        }
                    }
                }
            }

            Items[index] = item;

            // Finds the first non-blank item from slot 4 up that restores health and announces it,
            // or -1 with a blank item when there is none.
            PotionIndex = -1;
            for (int i = 4; i < Items.Length; i++)
            {
                Item potion = Items[i];
                if (!potion.IsBlank && potion.Data.RestoreHp > 0)
                {
                    PotionIndex = i;
                    break;
                }
            }
            if (PotionIndex != -1)
                World.PlayerPotionItemUpdated?.Invoke(PotionIndex, Items[PotionIndex]);
            else
                World.PlayerPotionItemUpdated?.Invoke(-1, Item.Blank);

            // Only the four equipment slots change stat increases.
            if(index < 4) // Equipment
                CalculateIncreases();

            // Slots can be shorter than Items, so items past its end get no slot UI.
            if(index >= Slots.Length)
                return;

            Slots[index]?.SetItem(item);

            if (!(Scene is GameScene gs))
                return;

            UpdateTrackers();

            // On mobile, the ability button mirrors slot 1's type and item.
            if (gs.GameUI is MobileUI mUi)
            {
                if (index == 1)
                {
                    SlotType type = Slots[index].SlotType;
                    mUi.Ability.SetPlaceholder(type);
                    mUi.Ability.SetItem(item);
                }
            }
        }

        /// <summary>
        /// Shows each tracker only while an item with the matching Id sits in any slot, equipped or
        /// not, and then lays out the icons again. The code casts Scene to GameScene without a
        /// check; SetItem confirms the scene type before calling.
        /// </summary>
        public void UpdateTrackers()
        {
            bool hasTimer = false;
            bool hasDps = false;
            bool hasHps = false;
            bool hasMps = false;
            bool hasTps = false;

            foreach (Slot slot in Slots)
            {
                Item item = slot.Item;
                if (item.IsBlank)
                    continue;

                switch (item.Data.Id)
                {
                    case "Stopwatch":
                        hasTimer = true;
                        break;

                    case "Damage Analyser":
                        hasDps = true;
                        break;

                    case "Lifeforce Pendant":
                        hasHps = true;
                        break;

                    case "Manaflow Pendant":
                        hasMps = true;
                        break;

                    case "Velocity Module":
                        hasTps = true;
                        break;

                    default:
                        continue;
                }
            }

            GameUI ui = ((GameScene) Scene).GameUI;
            ui.TimerHidden(!hasTimer);
            ui.DPSTrackerHidden(!hasDps);
            ui.HPSTrackerHidden(!hasHps);
            ui.MPSTrackerHidden(!hasMps);
            ui.TPSTrackerHidden(!hasTps);
            ui.RepositionIconInfos();
        }

        #endregion

        #region Stat Processing

        /// <summary>
        /// The raw field value, with no bonuses or effects; stats not listed give 0.
        /// </summary>
        public override int GetBaseStat(PlayerStat stat)
        {
            int potValue = 0;
            switch (stat)
            {
                case PlayerStat.Armor:
                    potValue = Armor;
                    break;

                case PlayerStat.Dexterity:
                    potValue = Dexterity;
                    break;

                case PlayerStat.Speed:
                    potValue = Speed;
                    break;

                case PlayerStat.Attack:
                    potValue = Attack;
                    break;

                case PlayerStat.Wisdom:
                    potValue = Wisdom;
                    break;

                case PlayerStat.Vitality:
                    potValue = Vitality;
                    break;

                case PlayerStat.MaxHealth:
                    potValue = MaxHealth;
                    break;

                case PlayerStat.MaxMana:
                    potValue = MaxMana;
                    break;
            }

            return potValue;
        }
        /// <summary>
        /// Adds GetStatIncrease to the raw value, then Decrepit reduces everything except max
        /// health and mana. Attack 50 with +10 and a Decrepit value of 0.2 gives (int)(60 × 0.8) =
        /// 48.
        /// </summary>
        public override int GetStat(PlayerStat stat)
        {
            int potValue = 0;
            switch (stat)
            {
                case PlayerStat.Armor:
                    potValue = Armor;
                    break;

                case PlayerStat.Dexterity:
                    potValue = Dexterity;
                    break;

                case PlayerStat.Speed:
                    potValue = Speed;
                    break;

                case PlayerStat.Attack:
                    potValue = Attack;
                    break;

                case PlayerStat.Wisdom:
                    potValue = Wisdom;
                    break;

                case PlayerStat.Vitality:
                    potValue = Vitality;
                    break;

                case PlayerStat.MaxHealth:
                    potValue = MaxHealth;
                    break;

                case PlayerStat.MaxMana:
                    potValue = MaxMana;
                    break;
            }

            int fVal = potValue + GetStatIncrease(stat);

            if (stat != PlayerStat.MaxHealth && stat != PlayerStat.MaxMana)
            {
                if (Effects.HasEffect(StatusEffect.Decrepit, out byte val))
                {
                    float multi = StatusEffectValues.GetValue(StatusEffect.Decrepit, val);
                    fVal = (int) (fVal * (1f - multi));
                }
            }

            return fVal;
        }

        /// <summary>
        /// The inherited increase plus the server bonus from _statBonuses, or plus 0 when none was
        /// sent.
        /// </summary>
        public override int GetStatIncrease(PlayerStat stat)
        {
            short value = 0;
            _statBonuses.TryGetValue(stat, out value);

            int baseStatIncrease = base.GetStatIncrease(stat);
            return baseStatIncrease + value;
        }

        /// <summary>
        /// Slot types of the first four slots, which are the equipment slots.
        /// </summary>
        public SlotType[] GetEquipSlots()
        {
            return (from t in Slots.Take(4) select t.SlotType).ToArray();
        }

        /// <summary>
        /// Items of type EQ, Object or any stone tier always count as usable. Any other item counts
        /// only if its slot type matches one of the four equipment slot types.
        /// </summary>
        public bool Usable(Item item)
        {
            if (item.Data.SlotType == SlotType.EQ || item.Data.SlotType == SlotType.Object || item.Data.SlotType == SlotType.StoneT1 || item.Data.SlotType == SlotType.StoneT2 || item.Data.SlotType == SlotType.StoneT3 || item.Data.SlotType == SlotType.StoneT4 || item.Data.SlotType == SlotType.StoneT5)
                return true;

            SlotType[] types = GetEquipSlots();
            for (int i = 0; i < types.Length; i++)
            {
                if (item.Data.SlotType == types[i])
                    return true;
            }

            return false;
        }

        /// <summary>
        /// After the base class parses effects, turns the UI's cutscene mode on or off to match the
        /// Cutscene effect.
        /// </summary>
        protected override void ParseEffects(StatusPacketData data)
        {
            base.ParseEffects(data);

            if (!(Scene is GameScene gs))
                return;

            bool hasEvent = Effects.ContainsEffect(StatusEffect.Cutscene);
            gs.GameUI.SetCutsceneMode(hasEvent);
        }

        #endregion
    }
}
