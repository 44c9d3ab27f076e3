/*
 * Entity is the shared base for game objects that take damage, show status icons and move between
 * positions sent from the network. proccessDesc must run first: it reads armor, hit sound and
 * sprite height from the description and creates the StatusEffects child. Without that child,
 * hitBy returns early. processStat then applies server stats to scale, armor, flash and effect
 * icons. hitBy combines getHitDamage, the player's shield and message to show damage, and sends a
 * HitPacket when a player is involved. SetPosition only records where the server put the entity.
 * Each frame, update finds the current tile and moveSprite eases the sprite toward that recorded
 * position.
 */
using System;
using FensaLia.Main.Engine;
using FensaLia.Data;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Src.ParticleSystems;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus.Settings;


namespace FensaLia.Main.Src.GameObjects
{
    public class Entity : GameObject
    {
        /// <summary>
        /// Set every update from the map's 40-unit grid; null when the position falls outside the
        /// tile map.
        /// </summary>
        public TileNode currentTile = null;
        public StatusEffects effects = null;
        public int armor = 0;

        public SoundEffect sfx_onHit = null;

        public EntityDirection direction = EntityDirection.Right;

        /// <summary>
        /// Offset from the current position to the last received one, used by moveSprite to
        /// extrapolate.
        /// </summary>
        public Vector2 targetVector = Vector2.Zero;

        public Vector2 lastReceivedPosition = Vector2.Zero;

        public Entity()
        {
        }

        public virtual int getHitDamage(int damage)
        {
            // Armor counts double while Armored and is ignored while ArmorBroken. Example: damage
            // 100 with armor 10 and Armored gives 100 - 20 = 80.
            int dmg = damage - (effects.hasEffect(Effects.ArmorBroken) ? 0 : armor * (effects.hasEffect(Effects.Armored) ? 2 : 1));
            // Damage never drops below 20% of the base. With damage 100 and armor 90, 10 is raised
            // to 20.
            if (dmg < damage * 0.2f)
            {
                dmg = (int)(damage * 0.2f);
            }
            return dmg;
        }

        /// <summary>
        /// Id of the last projectile reported to the server, so each projectile sends at most one
        /// HitPacket.
        /// </summary>
        private int lastHitId = -1;
        public virtual void hitBy(int projId, int baseDamage, ConcurrentList<int> hitBy, Entity owner)
        {
            try
            {
                // The shared list records every target a projectile has already hit, so a piercing
                // projectile damages each entity once.
                if (hitBy != null && hitBy.Contains(gameId)) return;
                if (effects == null) return;
                if (hitBy != null)
                    hitBy.Add(gameId);
                int dmg = getHitDamage(baseDamage);
                if (!effects.hasEffect(Effects.Invulnerable))
                {
                    // The hit sound and red burst are skipped only when both attacker and target
                    // are Characters.
                    if (!(this is Character && owner is Character))
                    {
                        playSound(sfx_onHit);
                        HitEffect effect = new HitEffect();
                        effect.position.Y = -15;
                        effect.color = Color.Red;
                        addChild(effect);
                        effect.run(GAction.sequence(GAction.emit(effect), GAction.removeFromParent()));
                    }
                    if (this is Player)
                    {
                        GameScene scene = (this.scene as GameScene);
                        if (scene.playerShield > 0)
                        {
                            int diff = 0;
                            // The shield absorbs damage first. With shield 50, a hit of 30 is
                            // fully absorbed, while a hit of 80 shows -50 and leaves 30.
                            if (dmg <= scene.playerShield)
                            {
                                diff += dmg;
                                dmg = 0;
                            }
                            else
                            {
                                diff = scene.playerShield;
                                dmg -= scene.playerShield;
                            }
                            message("-" + diff, 0xeeeeee);
                        }
                        if (owner is Enemy && Settings.close_menus_on_damage && dmg > 0)
                        {
                            scene.closeAllMenus();
                        }
                    }
                }
                // Hits are reported only when a player is the attacker or the target.
                if (owner is Player || this is Player)
                {
                    if (lastHitId != projId)
                    {
                        HitPacket pkt = new HitPacket();
                        pkt.projId = projId;
                        pkt.objId = gameId;
                        Client.shared.Send(pkt);
                        lastHitId = projId;
                    }
                }
                // While Invulnerable no damage number appears, but the packet above is still sent.
                // ArmorBroken changes the number's colour.
                if (dmg > 0 && !effects.hasEffect(Effects.Invulnerable))
                    message("-" + dmg, (uint)(effects.hasEffect(Effects.ArmorBroken) ? 0x6c0095 : 0xff0000));
            }
            catch
            {
            }
        }

        public void message(string text, uint color)
        {
            LabelNode label = new LabelNode();
            label.text = text;
            // Splits a 0xRRGGBB value into its red, green and blue bytes.
            int r = (byte)(color >> 16);
            int g = (byte)(color >> 8);
            int b = (byte)(color >> 0);
            label.color = new Color(r, g, b);
            // Text size and rise distance are divided by the entity's Y scale. At scale 2 the size
            // is 10 and the rise is 20.
            label.textSize = 20 / scale.Y;
            label.outlined = true;
            label.bold = true;
            label.vAlign = VerticalAlignment.Bottom;
            label.position.Y = -src.Height - 5;
            addChild(label);
            label.run(GAction.sequence(GAction.moveToY(label.position.Y - 40 / scale.Y, 2, StepType.easeInSin), GAction.removeFromParent()));
        }

        public virtual ProjInfo getPInfo(int index)
        {
            return (this.desc as EntityStruct).Projectiles[index];
        }

        public virtual void shootProjectile(ProjData data, Vector2 offset)
        {
            if (map != null) {
                var projInfo = getPInfo(data.index);
                if (projInfo == null) return;
                var projDesc = DataLibrary.projectilesId[projInfo.Id];
				var proj = new Projectile();
				proj.proccessDesc(projDesc);
				proj.data = data;
                proj.info = projInfo;
                proj.owner = this;
                proj.gameId = data.id;
                // Offsets are in tile units of 40, and Y is negated to match world coordinates
                // where down is negative. An offset of (1, 0.5) starts the projectile at position
                // + (40, -20).
                proj.start = position + new Vector2(offset.X * 40, - offset.Y * 40);
                proj.height = 40;
                proj.angle = Angle.toRadians(data.angle);
                // angleFix from the projectile description is subtracted so the sprite's drawn
                // orientation lines up with its travel angle.
                proj.rotation = proj.angle - Angle.toRadians(projDesc.angleFix);
                proj.scale = new Vector2((float)projInfo.Size);
                map.addProjectile(proj);
			}
        }

        /// <summary>
        /// Used for the actual sprite movement; it bypasses the override below, which only records
        /// a target.
        /// </summary>
        public virtual void setSpritePosition(Vector2 value, bool dir)
        {
            if (dir) setDirection(value - position);
            base.SetPosition(value, false);
        }

        public override void SetPosition(Vector2 value, bool b = false)
        {
            lastReceivedPosition = value;
            // Unless forced, the entity does not jump to the new position. It stores the offset
            // toward it for moveSprite. At the origin, as after dispose, it snaps there directly.
            if (!b) {
                if (position.X != 0 || position.Y != 0)
                {
                    targetVector = value - position;
                }
                else
                {
                    base.SetPosition(value, b);
                }
            }
            else
            {
                base.SetPosition(value, b);
            }
        }

        public int flash
        {
            set
            {
                if (value > 0)
                {
                    // On little-endian hosts, bytes 2, 1 and 0 are the red, green and blue of a
                    // 0xRRGGBB value.
                    byte[] array = BitConverter.GetBytes(value);
                    // Named "flash" so a later zero or negative value can stop the action and
                    // reset the colour.
                    run(GAction.repeatForever(GAction.flash(new Color(array[2], array[1], array[0]), 0.6f)), "flash");
                }
                else
                {
                    removeAction("flash");
                    color = Color.White;
                }
            }
        }

        public override void update(GameTime time)
        {
            base.update(time);
            if (map != null)
            {
                // Tile coordinates divide by 40 and negate Y. Position (85, -130) maps to tile (2,
                // 3).
                currentTile = map.tiles.at((int)(position.X / 40), (int)(-position.Y / 40));
                if (currentTile != null)
                {
                    if (currentTile.sinks)
                    {
                        // On sinking tiles the bottom 14 pixels are cropped and the sprite is
                        // drawn 10 lower, making it look submerged.
                        crop.Height = src.Height - 14;
                        yOffset = 10;
                    }
                    else
                    {
                        crop.Height = src.Height;
                        yOffset = 0;
                    }
                }
                else
                {
                    crop.Height = src.Height;
                    yOffset = 0;
                }
            }
            moveSprite(time.ElapsedGameTime.Milliseconds);
        }

        public virtual void moveSprite(int step)
        {
            if (map != null)
            {
                // After a new tick, or when within 40 units of the received position, the entity
                // interpolates toward it. Otherwise it extrapolates along targetVector.
                if (map.tickCount > lastTick || Vector2.Distance(position, lastReceivedPosition) < 40)
                {
                    // Moves 3 × step/1000 of the remaining distance; at 16 ms that is 4.8%. Facing
                    // only changes when more than 5 units remain, so small corrections don't flip
                    // the sprite.
                    setSpritePosition(Vector2.Lerp(position, lastReceivedPosition, step / 1000f * 3), Vector2.Distance(position, lastReceivedPosition) > 5);
                }
                else
                {
                    // Covers four targetVectors per second; at 16 ms that is 6.4% of the vector.
                    setSpritePosition(position + targetVector * ((step / 1000f) * 4), true);
                }
            }
        }

        public virtual void setDirection(Vector2 change)
        {
            // A purely vertical change keeps the previous facing.
            if (change.X > 0)
            {
                direction = EntityDirection.Right;
            }
            else if (change.X < 0)
            {
                direction = EntityDirection.Left;
            }
        }

        public override void dispose()
        {
            base.dispose();
            currentTile = null;
            if (effects != null) {
                effects.dispose();
            } 
            // Zeroing the position makes the next non-forced SetPosition snap instead of sliding
            // from the old spot.
            position = Vector2.Zero;
            effects = null;
        }

        public override void proccessDesc(ObjStruct desc)
        {
            base.proccessDesc(desc);
            EntityStruct entStr = (this.desc as EntityStruct);
			// The anchor sits 4 pixels above the sprite's bottom edge. A 40-pixel sprite gives
			// 0.9.
			anchorPoint = new Vector2(0.5f, (1f - 4f / src.Height));
            armor = entStr.Armor;
            effects = new StatusEffects();
            effects.position.Y = -(src.Height + 5);
            addChild(effects);
            sfx_onHit = getSound(entStr.HitSfx);
        }

        public override void processStat(Stat stat, bool first)
        {
            base.processStat(stat, first);
            switch (stat.type)
            {
                case StatsType.Size:
                    // Size is sent in tenths, so 15 gives scale 1.5.
                    scale = new Vector2(stat.value / 10f);
                    break;
                case StatsType.Armor:
                    armor = stat.value;
                    break;
                case StatsType.Flash:
                    flash = stat.value;
                    break;
            }
            // Only stat types whose byte value matches an Effects member toggle effects, with
            // value 1 meaning on.
            if (Enum.IsDefined(typeof(Effects), (byte)stat.type))
            {
                var effect = (Effects)stat.type;
                if (effect == Effects.Invisible)
                {
                    // Invisibility halves the alpha instead of adding an icon.
                    alpha = stat.value == 1 ? 0.5f : 1f;
                }
                else
                {
                    if (stat.value == 1)
                    {
                        effects.addEffect(effect);
                    }
                    else
                    {
                        effects.removeEffect(effect);
                    }
                }
            }
        }
    }
}
