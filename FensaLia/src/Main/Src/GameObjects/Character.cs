/*
 * Client-side model of a player-style character. It builds direction-based walk, attack and idle
 * animations from a sprite-sheet index, and update and setDirection choose among them from
 * movement and an attack cooldown. Drawing goes through a masked-sprite path when a mask is set,
 * and through the base draw otherwise. Server stats arrive through processStat, which fills name,
 * equipment, guild, masks, pet, skin and visibility, and moves the character between the map's
 * near and far collections when visibility flips. Equipment and pet bonuses from getStatIncrease
 * feed both damage reduction and the attack cooldown.
 */
#region

using System;
using System.Collections.Generic;
using FensaLia.Data;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameObjects.Entities;
using FensaLia.Main.Src.Menus.Settings;
using FensaLia.Networking.Packets.Servers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace FensaLia.Main.Src.GameObjects
{
    public class Character : Entity, IMapSelectable
    {
        /// <summary>
        /// Name label; only non-Player characters create it in proccessDesc, so it stays null for a
        /// Player and later updates check it before use.
        /// </summary>
        private PlayerName name_lbl;
        private Animation _walk_right;
        private Animation _walk_left;
        private Animation _walk_up;
        private Animation _walk_down;
        private Animation _attack_right;
        private Animation _attack_left;
        private Animation _attack_up;
        private Animation _attack_down;
        private Animation _still_right;
        private Animation _still_left;
        private Animation _still_up;
        private Animation _still_down;

        /// <summary>
        /// Shared by every character. Only a Player writes it, in the Guild stat case, and other
        /// characters compare their own guildName against it to flag guildmates on their name
        /// label.
        /// </summary>
        public static string playerGuild = "";
        public string name = "";
        public Pet pet;
        public GameObjectNode rank;

        /// <summary>
        /// Four slots filled by the Inventory0 to Inventory3 stats. Slot 0 supplies the weapon used
        /// by shootProjectile and getPInfo(0), and slot 1 backs getPInfo(1).
        /// </summary>
        public Item[] equips = new[]
        {
            Item.Blank,
            Item.Blank,
            Item.Blank,
            Item.Blank
        };

        public bool locked = false;
        public string guildName = "";
        public ChatBubble chat;
        public byte guildLevel = 0;
        public byte guildRank = 0;
        public byte challengeLevel = 0;
        /// <summary>
        /// A value of -1 means no mask. Any value of 0 or more in either mask switches draw to the
        /// masked-sprite path.
        /// </summary>
        public int mask1 = -1;
        public int mask2 = -1;
        /// <summary>
        /// Sprite sheet name, taken from the description and replaced by setSkin; draw passes it to
        /// DrawMaskedSprite.
        /// </summary>
        private string file;

        /// <summary>
        /// A hidden character reports that it cannot be added.
        /// </summary>
        public override bool canAdd { get { return !hidden; } }

        public int dex = 20;
        public int spd = 20;

        public int level = 1;
        /// <summary>
        /// Milliseconds left before the attack ends. shootProjectile sets it and update counts it
        /// down, and any value above zero makes attacking true.
        /// </summary>
        public int attackCd = 0;
        public ParticleSystem effect;
        public SkinStruct skin;

        /// <summary>
        /// Looked up by name in a global list, so characters with the same name share their mute
        /// state.
        /// </summary>
        public bool muted => Globals.mutedPlayers.Contains(name);

        public void toggleMute()
        {
            Globals.toggleMutePlayer(name);
        }

        /// <summary>
        /// The pet is added to the map's object layer and the effect to the parent node, not to
        /// this node, so both are disposed explicitly here.
        /// </summary>
        public override void dispose()
        {
            base.dispose();
            if (pet != null) pet.dispose();
            skin = null;
            if (effect != null) effect.dispose();
            effect = null;
            chat = null;

            sfx_onHit = null;
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation,
            Vector2 currentScale, float currentAlpha)
        {
            // Nothing is drawn while hidden or before the first game-object sheet is loaded.
            if (hidden || TextureLibrary.GameObjects.sheets[0] == null) return;

            bool maskProcced = (mask1 >= 0 || mask2 >= 0);

            if (maskProcced)
            {
                // Anchor in source pixels: an anchor of (0.5, 1) on an 8x8 source gives (4, 8).
                drawOffset = new Vector2(anchorPoint.X * src.Width, anchorPoint.Y * src.Height);

                Vector2 realScale = currentScale * scale;
                realScale = new Vector2(roundScale(realScale.X, src.Width), roundScale(realScale.Y, src.Height));

                Color toDraw = color;

                float newRotation = currentRotation + rotation;
                // The position is lifted by half the height, scaled and rotated by the parent's
                // rotation, and then the anchor offset, rotated by the combined rotation, is
                // subtracted.
                Vector2 newDrawPosition = currentPosition
                                          + rotatePos(currentRotation, new Vector2(position.X, position.Y - height / 2f) * currentScale)
                                          - rotatePos(currentRotation + rotation, ((drawOffset) * realScale));

                // Rounds to the nearest pixel by adding 0.5 and truncating, so 10.6 becomes 11.
                // The yOffset is applied at the current scale.
                newDrawPosition = new Vector2((int) (newDrawPosition.X + 0.5f),
                    (int) (newDrawPosition.Y + 0.5f + yOffset * realScale.Y));

                float drawWidth = src.Width * realScale.X;
                float drawHeight = src.Height * realScale.Y;

                // The sprite is culled only when it lies a full sprite size beyond an edge of the
                // screen.
                if (newDrawPosition.X < -drawWidth || newDrawPosition.Y < -drawHeight)
                    return;

                if (newDrawPosition.X > MainGame.ScreenSize.X + drawWidth ||
                    newDrawPosition.Y > MainGame.ScreenSize.Y + drawHeight)
                    return;

                // The source rectangle is shifted by the crop origin and sized to the crop.
                Rectangle newHere = new Rectangle(src.X + crop.X, src.Y + crop.Y, crop.Width, crop.Height);
                Rectangle alt = src_alt;

                TextureLibrary.DrawMaskedSprite(spriteBatch, file, newHere, alt, mask1, mask2, this.alt, newDrawPosition,
                    newRotation, realScale, toDraw, reverse, currentAlpha * this.alpha);
            }

            // base.draw still runs in both cases, with skipDraw raised after the masked path has
            // already drawn the sprite.
            skipDraw = maskProcced;
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }

        public override void proccessDesc(ObjStruct desc)
        {
            base.proccessDesc(desc);

            file = desc.File;
            int index = desc.Index;

            // Frame offsets from the base index: idle right 0, walk right 1 and 0, attack right 4
            // and 3, idle down 5, walk down 6 and 7, attack down 9 and 8, idle up 10, walk up 11
            // and 12, attack up 14 and 13. Left reuses the right frames mirrored. setSkin rebuilds
            // the same layout.
            _walk_right = new Animation(desc.File, false, index + 1, index);
            _walk_left = new Animation(desc.File, true, index + 1, index);
            _walk_up = new Animation(desc.File, false, index + 11, index + 12);
            _walk_down = new Animation(desc.File, false, index + 6, index + 7);

            _attack_right = new Animation(desc.File, false, index + 4, index + 3);
            _attack_left = new Animation(desc.File, true, index + 4, index + 3);
            _attack_up = new Animation(desc.File, false, index + 14, index + 13);
            _attack_down = new Animation(desc.File, false, index + 9, index + 8);

            _still_right = new Animation(desc.File, false, index);
            _still_left = new Animation(desc.File, true, index);
            _still_up = new Animation(desc.File, false, index + 10);
            _still_down = new Animation(desc.File, false, index + 5);

            // Only non-Player characters get a name label below the sprite, and their hit sound is
            // cleared.
            if (!(this is Player))
            {
                name_lbl = new PlayerName(name, challengeLevel, guildName == playerGuild, 20);
                name_lbl.position.Y = name_lbl.size.Y / 2 + 5;
                addChild(name_lbl);

                sfx_onHit = null;
            }

            chat = new ChatBubble(120, 16);
            chat.position.Y = -50;
            addChild(chat);
        }

        public void chatBubble(string text)
        {
            // Nothing is shown when chat boxes are turned off in settings or before proccessDesc
            // has created the bubble.
            if (Settings.draw_chat_boxes && chat != null)
                chat.Show(text, 8000);
        }

        public override int getHitDamage(int damage)
        {
            // Armor is the base armor plus equipment and pet bonuses, doubled under Armored and
            // ignored entirely under ArmorBroken.
            int enemyDamage = damage - (effects.hasEffect(Effects.ArmorBroken) ? 0 :
                ((armor + getStatIncrease(PlayerStat.Armor)) * (effects.hasEffect(Effects.Armored) ? 2 : 1)));

            // Damage taken never drops below 20% of the incoming damage. With damage 50 and total
            // armor 60, 50 - 60 = -10 is below 10, so 10 is returned. With damage 100 and armor 30
            // doubled, 40 is returned.
            return (enemyDamage < damage * 0.2f) ? (int)(damage * 0.2f) : enemyDamage;
        }

        public virtual bool attacking => attackCd > 0;

        public override void processStat(Stat stat, bool first)
        {
            base.processStat(stat, first);

            switch ((StatsType) stat.type)
            {
                case StatsType.Name:
                    name = stat.strValue;
                    if (name_lbl != null)
                        name_lbl.setup(name, challengeLevel, guildName == playerGuild && playerGuild != "");
                    break;
                case StatsType.Speed:
                    spd = stat.value;
                    break;
                case StatsType.Dexterity:
                    dex = stat.value;
                    break;
                case StatsType.Inventory0:
                    equips[0] = new Item(stat.value);
                    break;
                case StatsType.Inventory1:
                    equips[1] = new Item(stat.value);
                    break;
                case StatsType.Inventory2:
                    equips[2] = new Item(stat.value);
                    break;
                case StatsType.Inventory3:
                    equips[3] = new Item(stat.value);
                    break;
                case StatsType.Level:
                    level = stat.value;
                    break;
                case StatsType.Tag:

                    // The old badge is disposed first, so repeated Tag stats do not stack badges.
                    if (rank != null)
                    {
                        rank.dispose();
                        rank = null;
                    }

                    // Only tag values 1 and 4 create a badge, using sheet index 30 or 31
                    // respectively. Any other value leaves no badge.
                    switch (stat.value)
                    {
                        case 1:
                        case 4:
                            rank = new GameObjectNode();
                            rank.setup("MiscItems_8x8", stat.value == 1 ? 30 : 31);
                            rank.anchorPoint.Y = 1;
                            rank.rotation = -Angle.PI / 4;
                            // The badge is tilted -45 degrees at the upper left; setDirection
                            // resets this pose and mirrors it when facing left.
                            rank.position = new Vector2(-src.Width * 0.21f, -src.Height * 0.7f);
                            rank.scale = new Vector2(0.5f);

                            addChild(rank);
                            break;
                    }
                    break;
                case StatsType.Draw:
                    bool lastHide = this.hidden;
                    // A Draw value of 0 hides the character. Hiding also removes the pet, clears
                    // flash and drops all status effects.
                    this.hidden = stat.value == 0;
                    this.shadow.hidden = this.hidden;

                    if (effect != null)
                        effect.hidden = this.hidden;

                    if (this.hidden)
                    {
                        this.setPet(-1);
                        this.flash = 0;
                        effects.removeAllEffect();
                    }

                    // Move to far if in map

                    if (lastHide != this.hidden && this.map != null)
                    {
                        // When the character becomes visible it moves from farCharacters to
                        // characters and back onto the object layer. When it becomes hidden it
                        // makes the reverse move.
                        if (lastHide == true)
                        {
                            Character cha;
                            this.map.farCharacters.TryRemove(gameId, out cha);
                            this.map.characters.TryAdd(gameId, this);
                            this.map.objectLayer.addChild(this);
                        }
                        else
                        {
                            Character cha;
                            this.map.characters.TryRemove(gameId, out cha);
                            this.map.farCharacters.TryAdd(gameId, this);
                            this.map.objectLayer.removeChild(this);
                        }
                    }
                    break;
                case StatsType.Pet:
                    setPet((short) stat.value);
                    break;
                case StatsType.Skin:
                    // A skin value of -1 is ignored, so the current skin stays.
                    if (stat.value == -1) break;
                    setSkin((short) stat.value);
                    break;
                case StatsType.Locked:
                    locked = (stat.value == 1);
                    break;

                case StatsType.Guild:
                    guildName = stat.strValue;

                    // A Player writes its guild to the shared playerGuild. Other characters only
                    // refresh their own label against the current value.
                    if (this is Player)
                    {
                        playerGuild = guildName;
                    }
                    else
                    {
                        name_lbl.setup(name, challengeLevel, guildName == playerGuild && playerGuild != "");
                    }
                    break;
                case StatsType.GuildLevel:
                    guildLevel = (byte) stat.value;
                    break;
                case StatsType.GuildRank:
                    guildRank = (byte) stat.value;
                    break;
                case StatsType.ChallengesCompleted:
                    challengeLevel = (byte) stat.value;

                    if (name_lbl != null)
                        name_lbl.setup(name, challengeLevel, guildName == playerGuild && playerGuild != "");
                    break;
                case StatsType.Mask1:
                    mask1 = stat.value;
                    break;
                case StatsType.Mask2:
                    mask2 = stat.value;
                    break;
            }
        }

        public override void onAdd()
        {
            // setSkin attaches the effect right away when a parent already exists; this covers the
            // case where the skin arrived before the character was added.
            base.onAdd();
            // The effect is emitted into the parent, and only when it does not have a parent yet.
            if (effect != null && effect.parent == null)
            {
                parent.addChild(effect);
                effect.emit();
            }
        }

        /// <summary>
        /// Any type other than -1 replaces the existing pet with a new one on the map's object
        /// layer, so map must be set; -1 only removes the pet.
        /// </summary>
        public void setPet(short type)
        {
            if (type != -1)
            {
                if (pet != null) pet.dispose();

                pet = new Pet(type, this);
                map.objectLayer.addChild(pet);
            }
            else
            {
                if (pet != null)
                {
                    pet.dispose();
                    pet = null;
                }
            }
        }

        public void setSkin(short type)
        {
            // The previous skin's particle effect is discarded before the new skin is loaded.
            if (effect != null) effect.dispose();
            effect = null;

            // The type is used directly as a key into the item table and the entry is cast to a
            // skin description.
            skin = (SkinStruct) DataLibrary.items[type];
            int index = skin.Index;

            file = skin.File;

            _walk_right = new Animation(skin.File, false, index + 1, index);
            _walk_left = new Animation(skin.File, true, index + 1, index);
            _walk_up = new Animation(skin.File, false, index + 11, index + 12);
            _walk_down = new Animation(skin.File, false, index + 6, index + 7);

            _attack_right = new Animation(skin.File, false, index + 4, index + 3);
            _attack_left = new Animation(skin.File, true, index + 4, index + 3);
            _attack_up = new Animation(skin.File, false, index + 14, index + 13);
            _attack_down = new Animation(skin.File, false, index + 9, index + 8);

            _still_right = new Animation(skin.File, false, index);
            _still_left = new Animation(skin.File, true, index);
            _still_up = new Animation(skin.File, false, index + 10);
            _still_down = new Animation(skin.File, false, index + 5);

            // The sprite lookup gives the main and alternate source rectangles and writes the
            // sheet index through the out parameter.
            var src = TextureLibrary.GameObjects.sprite(skin.File, skin.Index, out sheetIndex);
            this.src = src.Item1;
            this.src_alt = src.Item2;

            // An empty effect name means the skin has no particles. Without a parent, the effect
            // waits for onAdd.
            if (skin.Effect != "")
            {
                effect = systemForName(skin.Effect);
                if (effect != null && parent != null)
                {
                    parent.addChild(effect);
                    effect.emit();
                }
            }
        }

        /// <summary>
        /// Adds the bonuses of every non-blank equipment slot and of the pet. A weapon giving +5 to
        /// a stat, a ring giving +3 and a pet giving +2 add up to 10.
        /// </summary>
        public virtual int getStatIncrease(PlayerStat stat)
        {
            int increase = 0;
            for (int i = 0; i < equips.Length; i++)
            {
                if (!equips[i].IsBlank)
                    increase += equips[i].Struct.IncreaseForStat(stat);
            }

            if (this.pet != null)
            {
                increase += ((PetStruct) pet.desc).IncreaseForStat(stat);
            }

            return increase;
        }

        public override void shootProjectile(ProjData data, Vector2 offset)
        {
            // Firing for a Player goes straight to the base class. Other characters fire and
            // animate only with ally projectiles enabled, effects and animation present, and a
            // weapon in slot 0.
            if (!(this is Player))
            {
                if (Settings.draw_ally_projectiles && effects != null && animation != null)
                {
                    // -360 - a is -a modulo 360, so the angle is negated: 90 becomes -450, which
                    // is the same direction as 270.
                    data.angle = -360 - data.angle;

                    Angle angle = new Angle(data.angle, true);

                    if (equips[0].IsBlank) return;
                    EquipmentStruct item = (EquipmentStruct) equips[0].Struct;

                    bool wasAttacking = attackCd > 0;

                    // Cooldown in ms is 1000 divided by the product of the dexterity-derived rate
                    // and the weapon's rate of fire, rounded to the nearest integer. A product of
                    // 2 gives 500, and the attack frames then run at 250.
                    attackCd =
                        (int)
                            (1000d /
                             (Functions.Dexterity(dex + getStatIncrease(PlayerStat.Dexterity),
                                 effects.hasEffect(Effects.Fury)) * item.RateOfFire) + 0.5);
                    frameSpeed[Dirty.Attack] = attackCd / 2;

                    // The attack animation restarts from frame 0 only when a new attack begins, so
                    // rapid shots do not reset it.
                    if (!wasAttacking)
                        animation.set(Dirty.Attack, 0);

                    setDirection(angle.position);
                    // The projectile with index 0 fires from the character's position, and the
                    // others use the given offset.
                    base.shootProjectile(data, data.index == 0 ? Vector2.Zero : offset);
                }
            }
            else
            {
                base.shootProjectile(data, offset);
            }
        }

        public override void setDirection(Vector2 change)
        {
            // A zero vector keeps the current facing.
            if (change == Vector2.Zero) return;

            // Y is flipped so that the angle is measured with up as positive: a screen vector (0,
            // -1) becomes (0, 1), which is 90 degrees and faces Up.
            change.Y = -change.Y;

            Angle angle = new Angle(change);
            float degrees = angle.degrees;

            EntityDirection ogDir = direction;

            if (rank != null)
            {
                rank.rotation = -Angle.PI / 4;
                rank.position = new Vector2(-src.Width * 0.21f, -src.Height * 0.7f);
            }

            // The ranges are Up from 45 to below 135, Left from 135 to below 225 and Down from 225
            // to below 315; every other angle faces Right.
            if (degrees >= 45 && degrees < 135)
            {
                direction = EntityDirection.Up;
            }
            else if (degrees >= 135 && degrees < 225)
            {
                direction = EntityDirection.Left;
                if (rank != null)
                {
                    rank.rotation = Angle.PI / 4;
                    rank.position = new Vector2(src.Width * 0.21f, -src.Height * 0.7f);
                }
            }
            else if (degrees >= 225 && degrees < 315)
            {
                direction = EntityDirection.Down;
            }
            else
            {
                direction = EntityDirection.Right;
            }

            bool changed = direction != ogDir;

            if (attacking)
            {
                Animation ogAni = animation;
                switch (direction)
                {
                    case EntityDirection.Left:
                        animation = _attack_left;
                        break;
                    case EntityDirection.Right:
                        animation = _attack_right;
                        break;
                    case EntityDirection.Up:
                        animation = _attack_up;
                        break;
                    case EntityDirection.Down:
                        animation = _attack_down;
                        break;
                }

                // When an attack changes direction, the frame and speed of the previous animation
                // carry over, so the attack continues mid-cycle.
                if (changed)
                {
                    int frame, speed;
                    ogAni.get(out frame, out speed);
                    animation.set(frame, speed);
                }
            }
            else
            {
                // Walking resets the speed of frame slot 0 to 400.
                frameSpeed[0] = 400;
                switch (direction)
                {
                    case EntityDirection.Left:
                        animation = _walk_left;
                        break;
                    case EntityDirection.Right:
                        animation = _walk_right;
                        break;
                    case EntityDirection.Up:
                        animation = _walk_up;
                        break;
                    case EntityDirection.Down:
                        animation = _walk_down;
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the first projectile of the item in slot 0 or slot 1. A blank slot or any other
        /// index gives null.
        /// </summary>
        public override ProjInfo getPInfo(int index)
        {
            if (index == 0)
            {
                if (!equips[0].IsBlank)
                {
                    return ((EquipmentStruct) equips[0].Struct).Projectiles[0];
                }
            }
            else if (index == 1)
            {
                if (!equips[1].IsBlank)
                {
                    return ((EquipmentStruct) equips[1].Struct).Projectiles[0];
                }
            }

            return null;
        }

        /// <summary>
        /// Position at the end of the previous update, used to detect standing still.
        /// </summary>
        private Vector2 _lastPos;

        public override void update(GameTime time)
        {
            base.update(time);

            // An unchanged position while not attacking switches to the idle frames and overrides
            // the walk animation chosen by setDirection.
            if (position == _lastPos && !attacking)
            {
                switch (direction)
                {
                    case EntityDirection.Left:
                        animation = _still_left;
                        break;
                    case EntityDirection.Right:
                        animation = _still_right;
                        break;
                    case EntityDirection.Up:
                        animation = _still_up;
                        break;
                    case EntityDirection.Down:
                        animation = _still_down;
                        break;
                }
            }
            else if (attacking)
            {
                switch (direction)
                {
                    case EntityDirection.Left:
                        animation = _attack_left;
                        break;
                    case EntityDirection.Right:
                        animation = _attack_right;
                        break;
                    case EntityDirection.Up:
                        animation = _attack_up;
                        break;
                    case EntityDirection.Down:
                        animation = _attack_down;
                        break;
                }
            }

            if (effect != null) effect.position = position;
            if (chat != null) chat.update(time);
            if (pet != null) pet.update(time);
            int elapsedTime = time.ElapsedGameTime.Milliseconds;
            // The cooldown can go below zero, which still counts as not attacking.
            if (attackCd > 0) attackCd -= elapsedTime;
            _lastPos = position;
        }

        public Vector2 GetPosition()
        {
            return position;
        }

        public string GetName()
        {
            return name;
        }

        public short GetCharacterType()
        {
            return this.desc.Type;
        }

        public short GetSkin()
        {
            // -1 means no skin has been applied.
            return this.skin != null ? this.skin.Type : (short)-1;
        }

        public bool GetIsPlayer()
        {
            // Returns true for every Character, Player or not.
            return true;
        }

        public int GetId()
        {
            return this.gameId;
        }

        public bool GetLocked()
        {
            return this.locked;
        }

        public void ToggleLocked()
        {
            this.locked = !this.locked;
        }

        public bool GetMuted()
        {
            return this.muted;
        }

        public void ToggleMute()
        {
            this.toggleMute();
        }

        public Character GetCharacter()
        {
            return this;
        }

        public string GetGuildName()
        {
            return this.guildName;
        }

        public byte GetGuildLevel()
        {
            return this.guildLevel;
        }

        public byte GetGuildRank()
        {
            return this.guildRank;
        }

        public byte GetChallengeLevel()
        {
            return this.challengeLevel;
        }

        public int GetMask1()
        {
            return this.mask1;
        }

        public int GetMask2()
        {
            return this.mask2;
        }

        public bool CanSelect()
        {
            return true;
        }
    }
}
