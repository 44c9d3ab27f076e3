/*
 * Keeps the client-side view of a player-like character in step with server stat updates.
 * ProcessStat sends each incoming Stat to the matching fields and to the skin, pet, hat and
 * name-label helpers, and it shows exp and level-up feedback. Equipped items and the pet feed
 * CalculateIncreases, which rebuilds _statIncreases so that GetStat can add bonuses to the base
 * Dexterity and Armor. AddedToWorld creates the floating name label for characters other than the
 * local player, and later stat updates push name, shield tier and platform into it. Reset clears
 * an instance that was in use and adds it to Allocations.Characters, while SetHidden and
 * ToggleHidden fade the body, shadow, pet and label.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets;
using WelleMex.Packets.Stats;
using FensaLia.Data;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using Microsoft.Xna.Framework;
namespace FensaLia.Darza.Game.Objects.Entities
{
    public class Character : Entity
    {
        /// <summary>
        /// Reads the HiddenOpacity option on every access, so a changed preference takes effect at
        /// the next SetHidden or ParseEffects call.
        /// </summary>
        public static float Hidden_Alpha => Prefs.LoadOption(Options.HiddenOpacity).GetValue<float>();
        /// <summary>
        /// This is for the skin ids
        /// </summary>
        public override short DisplayType => Skin > 0 ? Skin : Data.Type;

        /// <summary>
        /// Uses SkinData whenever Skin is positive, so it relies on SetSkin having loaded SkinData
        /// before; Skin starts at -1, so an unskinned character draws from Data.
        /// </summary>
        public override Sprite DisplaySprite
        {
            get
            {
                if (Skin > 0) {
                    return TextureManager.GetCharacterSprite(SkinData.File, SkinData.Index);
                }
                return TextureManager.GetCharacterSprite(Data.File, Data.Index);
            }
        }

        public override string Name { get; set; }
        /// <summary>
        /// Casts the base Label to WorldPlayerName; the getter throws if Label holds any other
        /// type.
        /// </summary>
        public WorldPlayerName PlayerWorldName
        {
            get { return (WorldPlayerName)Label; }
            set { Label = value; }
        }

        public int ChallengeLevel;
        /// <summary>
        /// A value of -1 means "not received yet", so the first Level and Exp stats are stored
        /// without showing "Level Up" or "+N Exp".
        /// </summary>
        public int Level = -1;
        public int Exp = -1;
        public int GuildLevel = 1;
        public int Rank, Dexterity;
        public string GuildName = null;
        public int GuildRank;
        public Pet Pet;
        public short Skin = -1, Title = -1;
        public SkinData SkinData;

        /// <summary>
        /// Slots 0 to 3 match StatsType.Item0 to Item3; Reset fills them with Item.Blank.
        /// </summary>
        public Item[] Items = new Item[4];
        public Animation HatAnimation;
        public long AccountId;
        public bool Locked, Muted;
        public bool PlayerHidden = false;
        public GamePlatform Platform;
        public byte ShieldTier;

        /// <summary>
        /// Summed bonuses from equipped items, item affixes and the pet, keyed by stat;
        /// CalculateIncreases rebuilds it and GetStatIncrease reads it.
        /// </summary>
        protected Dictionary<PlayerStat, int> _statIncreases = new Dictionary<PlayerStat, int>();

        public Character() { }
        public Character(GameObjectData data) : base(data) {
            Set(data);
        }
        public override void Set(GameObjectData data) {
            base.Set(data);
            AlphaOutline = true;
        }

        public override void Reset() {
            // Captures Initialized before base.Reset runs, so only an instance that was in use
            // gets cleared and added to Allocations.Characters; an uninitialized one returns early
            // and is not added.
            bool wasInit = Initialized;
            base.Reset();
            if (!wasInit) {
                return;
            }
            Initialized = false;
            Rank = 0;
            GuildName = null;
            GuildLevel = 1;
            GuildRank = 0;
            Skin = -1;
            Exp = -1;
            Level = -1;
            Title = -1;
            ShieldTier = 0;
            Name = String.Empty;
            Locked = false;
            Muted = false;
            for (int i = 0; i < 4; i++) {
                Items[i] = Item.Blank;
            }
            // Detaches the old label so a reused instance does not leave a stale name in the name
            // layer.
            PlayerWorldName?.RemoveFromParent();
            Allocations.Characters.Add(this);
        }


        public override void ProcessStat(Stat stat, bool first, int dt, int tick) {
            base.ProcessStat(stat, first, dt, tick);
            switch (stat.Type) {
                case StatsType.Dexterity:
                    Dexterity = (short)stat.Value;
                    break;
                case StatsType.Armor:
                    Armor = (short)stat.Value;
                    break;
                case StatsType.Exp:
                    int oldExp = Exp;
                    Exp = (int)stat.Value;
                    // Example: oldExp 100 and a new value of 130 show "+30 Exp". No message
                    // appears on the first value (oldExp -1), on a loss, or while Level is 20.
                    int expDiff = Exp - oldExp;
                    if (expDiff > 0 && Level != 20 && oldExp != -1) {
                        var col = new Color(2, 255, 254);
                        World?.ShowMessage(this, $"+{expDiff} Exp", col, col.DarkenColor(0.1f));
                    }
                    break;
                case StatsType.Skin2:
                    SetSkin((short)stat.Value);
                    break;
                case StatsType.Item0:
                case StatsType.Item1:
                case StatsType.Item2:
                case StatsType.Item3:
                    // Player instances skip item-slot stats. Other characters store the item and
                    // recompute their bonuses.
                    if (this is Player p) {
                        break;
                    }
                    // The slot is the offset from Item0, so Item2 writes Items[2].
                    Items[(int)(stat.Type - StatsType.Item0)] = (Item)stat.Value;
                    CalculateIncreases();

                    break;
                case StatsType.Level:
                    int oldLevel = Level;
                    Level = (byte)stat.Value;
                    // Fires only when the level changes after the first value. The sound and
                    // LevelUpEffect are added only when this character is the local player.
                    if (oldLevel != -1 && oldLevel != Level) {
                        var levelColor = new Color(0, 255, 255);
                        World?.ShowMessage(this, "Level Up", levelColor, levelColor.DarkenColor(0.1f));
                        if (this == World.Shared?.Player) {
                            SoundManager.PlaySfx(SoundEffects.uiLevelUp, 0.65f);
                            var effect = new LevelUpEffect(World.Shared.Player);
                            World.Shared?.GameObjectLayer.AddChild(effect);
                        }
                    }
                    break;
                case StatsType.GuildName:
                    GuildName = (string)stat.Value;
                    break;
                case StatsType.GuildLevel:
                    GuildLevel = (byte)stat.Value;
                    break;
                case StatsType.GuildRank:
                    GuildRank = (byte)stat.Value;
                    break;
                case StatsType.AccountId:
                    AccountId = (long)stat.Value;
                    // Looks up Locked and Muted in the static player lists when the AccountId
                    // arrives, so they reflect those lists at that moment.
                    Locked = Player.LockedPlayers.Contains(AccountId);
                    Muted = Player.MutedPlayers.Contains(AccountId);
                    break;
                case StatsType.HP:
                    // Below 20% health the character flashes red; otherwise the flash color is
                    // fully transparent.
                    if (HpPercent < 0.2) {
                        FlashColor = new Color(255, 50, 50);
                    } else {
                        FlashColor = new Color(0, 0, 0, 0);
                    }
                    break;

                case StatsType.ActivePetId:
                    SetPet(((short)stat.Value));
                    break;
                case StatsType.Skin1:
                    // The Skin1 stat carries the rank. Creator and Celestial ranks get a fixed hat
                    // sprite, and other ranks keep whatever hat is set.
                    Rank = (byte)stat.Value;
                    switch ((Rank)Rank) {
                        case JalbeVia.Structures.Rank.Creator:
                            SetHat(TextureManager.GetSprite("Items", 705), 1f, 0, 0, 0, false);
                            break;
                        case JalbeVia.Structures.Rank.Celestial:
                            SetHat(TextureManager.GetSprite("Items", 704), 1f, 0, 0, 0, false);
                            break;
                    }
                    PlayerWorldName?.SetShieldTier(ShieldTier);
                    break;
                case StatsType.Name:
                    Name = (string)stat.Value;
                    if (PlayerWorldName != null) {
                        PlayerWorldName.SetText(Name);
                        if (this is Player) {
                            Player.MyName = Name;
                        }
                    }
                    break;
                case StatsType.Title:
                    Title = (short)stat.Value;
                    break;
                case StatsType.ChallengerLevel:
                    ChallengeLevel = (byte)stat.Value;
                    break;
                case StatsType.Hat:
                    SetHat(((short)stat.Value));
                    break;
                case StatsType.SnowRunExtra:
                    // On the first update of this stat, the pet is placed just below the
                    // character.
                    if (Pet != null && first) {
                        Pet.Position = Position - new Vector3(0, 0.1f, 0);
                    }
                    var p2 = (GamePoint)stat.Value;
                    // The value is a GamePoint. The skin effect is shown only while a local player
                    // exists within 25 units of that point; otherwise it is hidden.
                    if (CurrentSkinEffect != null) {
                        if (World.Shared.Player != null && p2.Distance(World.Shared.Player.GamePoint) < 25) {
                            CurrentSkinEffect.Hidden = false;
                        } else {
                            CurrentSkinEffect.Hidden = true;
                        }
                    }
                    break;
                case StatsType.BarrierTier:
                    ShieldTier = (byte)stat.Value;
                    if (PlayerWorldName != null) {
                        PlayerWorldName.SetShieldTier(ShieldTier);
                    }
                    break;
                case StatsType.Access:
                    // The stat arrives as a byte and is cast to GamePlatform.
                    Platform = (GamePlatform)(byte)stat.Value;
                    PlayerWorldName?.SetPlatform(Platform);
                    break;
            }
        }

        /// <summary>
        /// The base class gets armor through GetStat, so item and pet bonuses count toward it.
        /// </summary>
        protected override int GetArmor() {
            return GetStat(PlayerStat.Armor);
        }

        /// <summary>
        /// A positive skin loads SkinData from DataManager.Data.Items, and the cast throws if that
        /// entry is not SkinData. It then rebuilds animation slot 0, and an empty Effect string
        /// means no particle effect. A skin of zero or less restores the default animation from
        /// Data and clears both SkinData and the effect.
        /// </summary>
        private void SetSkin(short skin) {
            Skin = skin;
            if (skin > 0) {
                SkinData = (SkinData)DataManager.Data.Items[skin];
                Animations[0] = new Animation(SkinData);
                if (SkinData.Effect != "") {
                    CurrentSkinEffect = ParticleSystems.ParticleSystem<ParticleData>.GetParticleSystem(SkinData.Effect);
                    CurrentSkinEffect.Owner = this;
                } else {
                    CurrentSkinEffect = null;
                }
            } else {
                CurrentSkinEffect = null;
                SkinData = null;
                Animations[0] = new Animation(Data);
            }
        }

        public override void AddedToWorld(World world) {
            base.AddedToWorld(world);
            // Editor-placed objects and the local player get no label. A new label copies the
            // name, shield tier and platform already received, and it starts fully transparent if
            // the character is hidden.
            if (FromEditor) return;
            if (World.Shared.Player != this) {
                WorldPlayerName label = new WorldPlayerName(this);
                label.SetText(Name);
                label?.SetShieldTier(ShieldTier);
                label.SetPlatform(Platform);
                world.NameLayer.AddChild(label);
                PlayerWorldName = label;
                if (PlayerHidden)
                    PlayerWorldName.Alpha = 0f;
            }
        }

        /// <summary>
        /// The pet leaves together with its owner, and the hat is cleared by passing a null sprite.
        /// </summary>
        public override void RemovedFromWorld(World world) {
            base.RemovedFromWorld(world);
            if (Pet != null) {
                Pet.RemoveFromParent();
                Pet = null;
            }
            SetHat(null, 1f, 0, 0, 0, false);
        }

        protected override Direction GetDirection(Vector3 vector) {
            // Maps the angle in degrees to a facing: above 55 and below 125 gives Up, 125 to 235
            // inclusive gives Left, above 235 and below 305 gives Down, and anything else gives
            // Right. For example, 90 gives Up, 180 gives Left, and 0, 55 or 320 give Right.
            float angle = new Angle(new GamePoint(vector.X, vector.Y)).Degrees;
            if (angle > 55 && angle < 125) {
                return Direction.Up;
            } else if (angle >= 125 && angle <= 235) {
                return Direction.Left;
            } else if (angle > 235 && angle < 305) {
                return Direction.Down;
            }
            return Direction.Right;
        }

        /// <summary>
        /// Type 0 removes the current pet and recomputes bonuses. A request for the same type as
        /// the current pet does nothing. Any other type first removes the old pet.
        /// </summary>
        public void SetPet(short type) {
            if (type == 0) {
                if (Pet != null) {
                    Pet.RemoveFromParent();
                    Pet = null;
                    CalculateIncreases();
                }
                return;
            }

            if (Pet != null && Pet.Data.Type == type) {
                return;
            }

            if (Pet != null) {
                Pet.RemoveFromParent();
                Pet = null;
            }


            if (!GameData.Shared.Items.TryGetValue(type, out ItemData petInfo)) {
                return;
            }

            // The new pet starts up to 0.75 units back on both X and Y from the owner. It is added
            // to the layer and told it entered the world, and bonuses are then recomputed so its
            // StatIncrease counts.
            Pet pet = new Pet(this, petInfo);
            pet.World = World;
            pet.Position = Position - new Vector3((float)dRandom.NextDouble() * 0.75f, (float)dRandom.NextDouble() * 0.75f, 0);
            World.GameObjectLayer.AddChild(pet);
            Pet = pet;
            pet.AddedToWorld(World);
            CalculateIncreases();
        }
        /// <summary>
        /// Types 0 and -1 clear the hat and hat effect and reset Player.HatType to -1. Other types
        /// are looked up first in Items, then in Objects; an unknown type returns and leaves the
        /// current hat in place.
        /// </summary>
        public void SetHat(short type) {
            if (type == 0 || type == -1) {
                if (this is Player p) {
                    p.HatType = -1;
                }
                SetHat(null, 1f, 0, 0, 0, false);
                SetHatEffect(null); return;
            }

            GameObjectData hatData = null;

            if (GameData.Shared.Items.TryGetValue(type, out ItemData info)) {
                hatData = info;
            } else if (GameData.Shared.Objects.TryGetValue(type, out GameObjectData obj)) {
                hatData = obj;
            }
            if (hatData == null) {
                return;
            }
            Sprite sprite;
            // Skin and character entries use the character sprite sheet, and every other entry
            // uses the plain sprite lookup.
            if (hatData is SkinData || hatData is CharacterData) {
                sprite = TextureManager.GetCharacterSprite(hatData.File, hatData.Index);
            } else {
                sprite = TextureManager.GetSprite(hatData.File, (int)hatData.Index);
            }


            float offset_x = 0;
            float offset_y = 0;
            float offset_rotation = 0;
            float scale = 1;

            // Only item entries supply offsets, scale and an effect. Object entries use zero
            // offsets and scale 1, and they do not change the hat effect.
            if (info != null) {
                offset_x = info.OffsetX;
                offset_y = info.OffsetY;
                offset_rotation = info.OffsetRotation;
                scale = info.Scale;
                SetHatEffect(ParticleSystems.ParticleSystem<ParticleData>.GetParticleSystem(info.Effect));
            }

            if (this is Player player) {
                player.HatType = type;
            }

            // When the data has textures, the hat animates in the Attack state, and each new frame
            // reaches UpdateHatSprite through SetItemSprite.
            if (hatData.Textures.Length > 0) {
                HatAnimation = new Animation(hatData.File, hatData.Textures[0], hatData, false);
                HatAnimation.SetState(AnimationState.Attack, false);
                HatAnimation.FrameIncremented = SetItemSprite;
            }
            SetHat(sprite, scale, offset_x, offset_y, offset_rotation, hatData.Textures.Length > 0);

            if (info != null) {
                if (info.HatBehind)
                    SetBehindHat(sprite, scale, offset_x, offset_y, offset_rotation, hatData.Textures.Length > 0);
                // HatFront sets both the front and the behind hat layers.
                if (info.HatFront) {
                    SetFrontHat(sprite, scale, offset_x, offset_y, offset_rotation, hatData.Textures.Length > 0);
                    SetBehindHat(sprite, scale, offset_x, offset_y, offset_rotation, hatData.Textures.Length > 0);
                }
            }
        }
        protected void SetItemSprite(int id, Sprite sprite) => UpdateHatSprite(sprite);



        /// <summary>
        /// Rebuilds the bonuses from scratch. It sums the StatIncrease of each non-blank item, then
        /// adds affix bonuses through IncreaseStat, then adds the pet's StatIncrease. Example: two
        /// items with +3 Dexterity each and a pet with +2 give 8.
        /// </summary>
        protected virtual void CalculateIncreases() {
            _statIncreases.Clear();
            int value = 0;
            for (int i = 0; i < 4; i++) {
                var item = Items[i];
                if (!item.IsBlank) {

                    foreach (var kvp in item.Data.StatIncrease) {
                        if (_statIncreases.TryGetValue(kvp.Key, out value)) {
                            _statIncreases[kvp.Key] = value + kvp.Value;
                        } else {
                            _statIncreases.Add(kvp.Key, kvp.Value);
                        }
                    }
                    if (item.AffixType > 0) {
                        var affix = item.Affix;
                        IncreaseStat(PlayerStat.MaxHP, affix.Health);
                        IncreaseStat(PlayerStat.MaxMP, affix.Mana);
                        IncreaseStat(PlayerStat.Armor, affix.Armor);
                        IncreaseStat(PlayerStat.Attack, affix.Attack);
                        IncreaseStat(PlayerStat.Speed, affix.Speed);
                        IncreaseStat(PlayerStat.Dexterity, affix.Dexterity);
                        IncreaseStat(PlayerStat.Wisdom, affix.Wisdom);
                        IncreaseStat(PlayerStat.Vitality, affix.Vitality);
                    }
                }
            }

            if (Pet != null) {
                foreach (var kvp in ((PetData)Pet.Data).StatIncrease) {
                    if (_statIncreases.TryGetValue(kvp.Key, out value)) {
                        _statIncreases[kvp.Key] = value + kvp.Value;
                    } else {
                        _statIncreases.Add(kvp.Key, kvp.Value);
                    }
                }
            }
        }

        public void IncreaseStat(PlayerStat stat, int amount) {
            // Zero amounts add no key; GetStatIncrease already returns 0 for a missing stat.
            if (amount == 0) {
                return;
            }

            if (_statIncreases.TryGetValue(stat, out var value)) {
                _statIncreases[stat] = value + amount;
            } else {
                _statIncreases[stat] = amount;
            }
        }

        public virtual int GetStatIncrease(PlayerStat stat) {
            // A missing key leaves amount at its default of 0.
            _statIncreases.TryGetValue(stat, out var amount);
            return amount;
        }

        /// <summary>
        /// Only Dexterity and Armor are tracked here, and every other stat returns 0 unless a
        /// subclass overrides this.
        /// </summary>
        public virtual int GetBaseStat(PlayerStat stat) {
            switch (stat) {
                case PlayerStat.Dexterity:
                    return Dexterity;
                case PlayerStat.Armor:
                    return Armor;
                default:
                    return 0;
            }
        }

        public virtual int GetStat(PlayerStat stat) {
            switch (stat) {
                case PlayerStat.Dexterity:
                    return Dexterity + GetStatIncrease(PlayerStat.Dexterity);
                case PlayerStat.Armor:
                    return Armor + GetStatIncrease(PlayerStat.Armor);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Returns null when the item type is unknown, is not equipment, or has no projectiles.
        /// Otherwise index must fall within equipment.Projectiles, or the indexer throws.
        /// </summary>
        protected override ProjDesc GetProjectileInfo(short objectType, int index, int slotIndex = 0) {
            if (index > Items.Length) {
                return null;
            }

            if (!GameData.Shared.Items.TryGetValue(objectType, out ItemData item)) {
                return null;
            }
            if (!(item is EquipmentData equipment) || equipment.Projectiles.Length == 0) {
                return null;
            }

            return equipment.Projectiles[index];
        }
        public override void LateUpdate(FensaLia.Graphics.ClientTime time) {
            base.LateUpdate(time);
            // The hat animation advances only while the world has a player.
            if (World == null || World.Player == null) {
                return;
            }
            HatAnimation?.Update(time.ElapsedSec);
        }

        public override void OnUnsort() {
            base.OnUnsort();
        }

        /// <summary>
        /// Hiding applies Hidden_Alpha to the body, effects, shadow, pet and pet shadow, and makes
        /// the label fully transparent. Unhiding restores 1 for the body, effects, label and pet,
        /// and Snow_Run_Cooldown for both shadows. Pet.Shadow is used without a null check.
        /// </summary>
        public void SetHidden(bool hidden) {
            PlayerHidden = hidden;
            if (hidden) {
                Alpha = Hidden_Alpha;
                Effects.Alpha = Hidden_Alpha;
                if (Shadow != null)
                    Shadow.Alpha = Hidden_Alpha;

                if(PlayerWorldName != null)
                    PlayerWorldName.Alpha = 0f;

                if (Pet != null) {
                    Pet.Alpha = Hidden_Alpha;
                    Pet.Shadow.Alpha = Hidden_Alpha;
                }
            } else {
                Alpha = 1f;
                Effects.Alpha = 1f;
                if (Shadow != null)
                    Shadow.Alpha = Snow_Run_Cooldown;

                if (PlayerWorldName != null)
                    PlayerWorldName.Alpha = 1f;

                if (Pet != null) {
                    Pet.Alpha = 1f;
                    Pet.Shadow.Alpha = Snow_Run_Cooldown;
                }
            }
        }
        public void ToggleHidden() {
            PlayerHidden = !PlayerHidden;
            SetHidden(PlayerHidden);
        }

        protected override void ParseEffects(StatusPacketData data) {
            // A Slowed status uses Snow_Run_Cooldown alpha, but a hidden character keeps
            // Hidden_Alpha either way, so hiding survives status updates.
            if (Effects.ContainsEffect(StatusEffect.Slowed)) {
                Alpha = PlayerHidden ? Hidden_Alpha : Snow_Run_Cooldown;
            } else {
                Alpha = PlayerHidden ? Hidden_Alpha : 1f;
            }
        }

    }
}
