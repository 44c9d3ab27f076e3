/*
 * Runs the locally controlled player. Server stats arrive through processStat, which copies them
 * into the fields here, and getStatIncrease adds the matching bonus field to the base increase.
 * Each frame while the attack stick is active, GameScene.update calls attack, which fires through
 * shootItem; shootItem numbers each shot with getProjId and hands it to shootProjectile. The
 * ability button reaches useAbility, which checks costs, sets abilityCd, fires or shows effects by
 * slot type and sends a UseItemPacket, and update counts abilityCd down.
 */
using Microsoft.Xna.Framework;
using Keys = Microsoft.Xna.Framework.Input.Keys;
using Mouse = Microsoft.Xna.Framework.Input.Mouse;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Actions;
using FensaLia.Networking;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Data;
using FensaLia.Main.Src.Menus;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Main.Src.Menus.Settings;
using FensaLia.Main.Src.CustomNodes;

namespace FensaLia.Main.Src.GameObjects
{
    public class Player : Character
    {
        /// <summary>
        /// exp and maxExp feed the experience bar as the ratio exp / maxExp.
        /// </summary>
        public int exp = 0;
        public int maxExp = 100;
        /// <summary>
        /// Bonus fields written by the *Bonus stats; getBoost reads one of them per PlayerStat.
        /// </summary>
        public int spd_b = 0;
        public int dex_b = 0;
        public int arm_b = 0;
        public int atk_b = 0;
        public int vit_b = 0;
        public int wis_b = 0;
        public int mp_b = 0;
        public int hp_b = 0;
        /// <summary>
        /// These starting values hold only until the matching stat arrives; mana is shown against
        /// maxMana plus the Mana bonus.
        /// </summary>
        public int mana = 100;
        public int atk = 20;
        public int vit = 20;
        public int wis = 20;
        public int gold = 0;
        public int glory = 0;
        /// <summary>
        /// Eight slots, filled from stats Inventory4 to Inventory11. Inventory0 to Inventory3 are
        /// ignored here.
        /// </summary>
        public Item[] inventory = new[] { Item.Blank, Item.Blank, Item.Blank, Item.Blank, Item.Blank, Item.Blank, Item.Blank, Item.Blank };
        public int maxMana = 100;
        public int maxHealth = 100;

        public bool isAttacking = false;

        /// <summary>
        /// Count of ids handed out so far, which is also the next projectile id.
        /// </summary>
        public int projCount = 0;

        /// <summary>
        /// Written by the Mask1 and Mask2 stats; -1 means none has been received yet.
        /// </summary>
        public int charPreTexMask1 = -1;
        public int charPreTexMask2 = -1;

        public SoundEffect sfx_onFire = null;

        /// <summary>
        /// Angle in degrees of the latest weapon shot, reused by unaimed abilities.
        /// </summary>
        public float lastShoot = 0;

        public Player() : base()
        {
        }

        public override void dispose()
        {
            base.dispose();
            sfx_onFire = null;
        }

        /// <summary>
        /// Any PlayerStat without a bonus field falls to the default and adds 0.
        /// </summary>
        private int getBoost(PlayerStat stat)
        {
            switch (stat)
            {
                case PlayerStat.Speed: return spd_b;
                case PlayerStat.Dexterity: return dex_b;
                case PlayerStat.Attack: return atk_b;
                case PlayerStat.Armor: return arm_b;
                case PlayerStat.Wisdom: return wis_b;
                case PlayerStat.Vitality: return vit_b;
                case PlayerStat.Health: return hp_b;
                case PlayerStat.Mana: return mp_b;
                default: return 0;
            }
        }

        /// <summary>
        /// Example: a base increase of 5 and a dex_b of 3 give 8 for Dexterity.
        /// </summary>
        public override int getStatIncrease(PlayerStat stat)
        {
            return base.getStatIncrease(stat) + getBoost(stat);
        }

        /// <summary>
        /// The base class processes the stat first, then the value is copied into this player's
        /// fields. Each call overwrites, so a repeated stat keeps the last value; cases with a bare
        /// break leave the stat to the base class alone.
        /// </summary>
        public override void processStat(Stat stat, bool first)
        {
            base.processStat(stat, first);
            switch (stat.type)
            {
                case StatsType.MaximumHP: maxHealth = stat.value; break;
                case StatsType.MaximumMP: maxMana = stat.value; break;
                // Health is not stored here; GameScene keeps it in playerHealth from health
                // packets.
                case StatsType.HP: break;
                case StatsType.MP: mana = stat.value; break;
                case StatsType.Attack: atk = stat.value; break;
                case StatsType.Speed: break;
                case StatsType.Dexterity: break;
                case StatsType.Vitality: vit = stat.value; break;
                case StatsType.Wisdom: wis = stat.value; break;
                case StatsType.Armor: break;
                case StatsType.Inventory0: break;
                case StatsType.Inventory1: break;
                case StatsType.Inventory2: break;
                case StatsType.Inventory3: break;
                // Each slot gets a new Item built from the raw stat value.
                case StatsType.Inventory4: inventory[0] = new Item(stat.value); break;
                case StatsType.Inventory5: inventory[1] = new Item(stat.value); break;
                case StatsType.Inventory6: inventory[2] = new Item(stat.value); break;
                case StatsType.Inventory7: inventory[3] = new Item(stat.value); break;
                case StatsType.Inventory8: inventory[4] = new Item(stat.value); break;
                case StatsType.Inventory9: inventory[5] = new Item(stat.value); break;
                case StatsType.Inventory10: inventory[6] = new Item(stat.value); break;
                case StatsType.Inventory11: inventory[7] = new Item(stat.value); break;
                case StatsType.Level: break;
                case StatsType.Exp: exp = stat.value; break;
                case StatsType.Name: break;
                case StatsType.Tag: break;
                case StatsType.NoUpdate: break;
                case StatsType.MaxExp: maxExp = stat.value; break;
                case StatsType.Gold: gold = stat.value; break;
                case StatsType.Glory: glory = stat.value; break;
                case StatsType.Locked: break;
                case StatsType.Skin: break;
                case StatsType.Armored: break;
                case StatsType.Weak: break;
                case StatsType.Quiet: break;
                case StatsType.Mask1: charPreTexMask1 = stat.value; break;
                case StatsType.Mask2: charPreTexMask2 = stat.value; break;
                case StatsType.SpdBonus: spd_b = stat.value; break;
                case StatsType.DexBonus: dex_b = stat.value; break;
                case StatsType.AtkBonus: atk_b = stat.value; break;
                case StatsType.ArmBonus: arm_b = stat.value; break;
                case StatsType.WisBonus: wis_b = stat.value; break;
                case StatsType.VitBonus: vit_b = stat.value; break;
                case StatsType.HpBonus: hp_b = stat.value; break;
                case StatsType.MpBonus: mp_b = stat.value; break;
                // The value is handed to the scene, which replaces any loot boost display already
                // shown; scene must be a GameScene here.
                case StatsType.LootBoost:
                    (scene as GameScene).addLootBoost(stat.value);
                    break;
            }
        }

        /// <summary>
        /// Follows isAttacking, which GameScene sets each frame from the attack stick.
        /// </summary>
        public override bool attacking {
            get {
                return isAttacking;
            }
        }

        /// <summary>
        /// The local player's position is set directly, so there is no smoothing toward server
        /// positions. This call only updates facing.
        /// </summary>
        public override void moveSprite(int step)
        {
            setSpritePosition(position, true);
        }

        /// <summary>
        /// Returns the current counter and then increments it. attack sends projCount before
        /// shootItem uses it, so the packet's bulletId equals the id of the first bullet.
        /// </summary>
        public int getProjId()
        {
            return projCount++;
        }

        /// <summary>
        /// Returns without firing while attackCd is above 0, with no weapon in equips[0], or when
        /// the weapon lists no projectiles. The shot is made locally first and the packet is sent
        /// after it.
        /// </summary>
        public void attack(float angle, GameTime time)
        {
            if (attackCd <= 0) {
                if (equips[0].IsBlank) return;
                EquipmentStruct str = (equips[0].Struct as EquipmentStruct);
                if (str.Projectiles.Length == 0) return;
                ShootPacket packet = new ShootPacket();
                packet.angle = angle;
                // Total game time in milliseconds, truncated to int.
                packet.time = (int)time.TotalGameTime.TotalMilliseconds;
                packet.bulletId = projCount;
                lastShoot = angle;
                shootItem(str, angle, true, Vector2.Zero);
                Client.shared.Send(packet);
                // The cooldown in milliseconds is 1000 divided by the product of shots per second
                // from dexterity and the weapon's rate of fire, rounded. The attack animation runs
                // at half the cooldown per frame.
                attackCd = (int)((1000.0 / (Functions.Dexterity(dex + getStatIncrease(PlayerStat.Dexterity), effects.hasEffect(Effects.Fury)) * str.RateOfFire)) + 0.5);
                // Example: 2 shots per second from dexterity and a rate of fire of 1.5 give 1000 /
                // 3 = 333.3, plus 0.5, cast to 333 ms; each attack frame then lasts about half of
                // that.
                frameSpeed[Dirty.Attack] = attackCd / 2;
                // Restarts the attack animation at frame 0 for every shot.
                animation.set(Dirty.Attack, 0);
                playSound(sfx_onFire);
            }
        }

        /// <summary>
        /// Spreads NumProj shots str.Angle degrees apart, centred on the given angle. For example,
        /// 3 shots 10 degrees apart at 90 go to 80, 90 and 100. Returns the id of the first shot.
        /// </summary>
        public int shootItem(EquipmentStruct str, float angle, bool auto, Vector2 offset)
        {
			// angleDiff is the gap between neighbouring shots and offs is the whole spread from
			// the first shot to the last.
			int angleDiff = str.Angle;
            int offs = angleDiff * (str.NumProj - 1);
            int idxSave = 0;
            // With no projectile entries nothing fires and 0 is returned.
            if (str.Projectiles.Length != 0) {
                for (int i = 0; i < str.NumProj; i++) {
                    // offs/2 is integer division, so an odd total spread is shifted by half a
                    // degree.
                    float aux = angle - offs / 2 + angleDiff * i;
                    ProjData proj;
                    proj = new ProjData();
                    proj.angle = aux;
                    // Random.Next excludes its upper bound, so the +1 makes MaxDamage reachable.
                    proj.damage = (short)MainGame.Rnd.Next((int)str.Projectiles[0].MinDamage, str.Projectiles[0].MaxDamage + 1);
                    // Only weapon shots (auto) are scaled by attack and by Weak or Empowered.
                    // Ability shots keep their raw rolled damage and use projectile slot 1 instead
                    // of 0.
                    if (auto) {
                        // Each multiply is truncated to short. Example: a roll of 50 with an
                        // attack factor of 1.2 gives 60, and Weak then halves it to 30.
                        proj.damage = (short)(proj.damage * Functions.Attack(atk));
                        if (effects.hasEffect(Effects.Weak)) {
                            proj.damage = (short)(proj.damage * 0.5f);
                        } else if (effects.hasEffect(Effects.Empowered)) {
                            proj.damage = (short)(proj.damage * 1.5f);
                        }
                    }
                    // Each shot takes its own id, so NumProj shots use that many consecutive ids.
                    proj.id = getProjId();
                    if (i == 0) {
                        idxSave = proj.id;
                    }
                    proj.index = (byte)(auto ? 0 : 1);
                    // offset shifts where the shot starts; among the calls here only the staff
                    // ability passes a nonzero one.
                    shootProjectile(proj, offset);
                }
            }
            return idxSave;
        }

        /// <summary>
        /// The scene greys the ability button with this. HealthCost is not checked here, only in
        /// useAbility.
        /// </summary>
        public bool canUseAbility { get {
                return abilityCd <= 0
                    && !equips[1].IsBlank
                    && !((equips[1].Struct as EquipmentStruct).ManaCost > mana);
            }
        }

        /// <summary>
        /// Milliseconds until the ability is ready again, set from the item's Cooldown.
        /// </summary>
        public int abilityCd = 0;

        /// <summary>
        /// aimed is false when the ability is used without aiming; staff, quiver and whip then fall
        /// back to lastShoot. Checks run in order: cooldown, empty slot, mana, then health, and the
        /// cooldown is set only after all of them pass. A packet for slot 1 is sent for every slot
        /// type, even those with no local action.
        /// </summary>
        public void useAbility(Vector2 scenePos, bool aimed)
        {
            if (abilityCd > 0)
                return;
            Item item = equips[1];
            if (!item.IsBlank) {
                // The mouse offset from the player is in tiles. The angle is taken before Y is
                // flipped, so delta is in map tile coordinates afterwards.
                Vector2 delta = fromScene(scenePos) / 40;
                float angle = new Angle(delta).degrees;
                delta.Y = -delta.Y;
                EquipmentStruct str = (item.Struct as EquipmentStruct);
                if (mana < str.ManaCost)
                {
                    message("Not Enough Mana", 0xdd0000);
                    return;
                }
                // A HealthCost of 0 skips this check; otherwise health equal to the cost already
                // fails.
                if (str.HealthCost != 0 && (scene as GameScene).playerHealth <= str.HealthCost)
                {
                    message("Not Enough Health", 0xdd0000);
                    return;
                }
                // Mana is not deducted locally; the mana field changes when an MP stat arrives.
                abilityCd = str.Cooldown;
                Vector2 targetPos = Vector2.Zero;
                switch ((SlotType)str.SlotType)
                {
                    // Cape and mask behave alike: an area heal effect is shown for each effect
                    // entry with a positive area, and the packet position stays zero.
                    case SlotType.cape:
                        foreach (AddEffect effect in str.Effects)
                        {
                            if (effect.Area > 0)
                            {
                                map.addEffect(GameEffect.AreaHeal, effect.Area, gameId);
                            }
                        }
                        break;
                    case SlotType.staff:
                        // Without aiming, the staff shot starts 4 tiles out along the last weapon
                        // angle.
                        targetPos = aimed ? delta : new Angle(lastShoot, false).position * new Vector2(4, -4);
                        // The shot angle is the touch angle either way; aimed only changes the
                        // start offset.
                        shootItem(str, angle, false, targetPos);
                        break;
                    case SlotType.quiver:
                        shootItem(str, aimed ? angle : lastShoot, false, Vector2.Zero);
                        targetPos.X = aimed ? angle : lastShoot;
                        break;
                    case SlotType.whip:
                        shootItem(str, aimed ? angle : lastShoot, false, Vector2.Zero);
                        targetPos.X = aimed ? angle : lastShoot;
                        break;
                    case SlotType.mask:
                        foreach (AddEffect effect in str.Effects)
                        {
                            if (effect.Area > 0)
                            {
                                map.addEffect(GameEffect.AreaHeal, effect.Area, gameId);
                            }
                        }
                        break;
                    // Example: a player at scene (400, -200) is on tile (10, 5); aimed with a
                    // delta of (2, 1), the target is (12, 6).
                    case SlotType.mortar:
                        // The mortar hits the aimed tile, or the player's own tile when not aimed.
                        // The packet sends that tile, while quiver and whip send the angle in X.
                        targetPos = new Vector2(position.X / 40 + (aimed ? delta.X : 0f), -position.Y / 40 + (aimed ? delta.Y : 0f));
                        // Shows the blast locally with radius 4.5 and 0 damage, with -2 in the
                        // projectile id argument.
                        map.aoe(-2, gameId, 4.5f, 0, targetPos, Color.Yellow, false);
                        break;
                    default: break;
                }
                // Slot 1 matches equips[1], the ability item.
                UseItemPacket packet = new UseItemPacket();
                packet.slotId = 1;
                packet.position = targetPos;
                Client.shared.Send(packet);
            }
        }

        /// <summary>
        /// Gives the tile coordinates of a point radius tiles from the player along angle; both the
        /// player position and the offset have their Y negated.
        /// </summary>
        private Vector2 aoeTarget(float angle, float radius)
        {
            Vector2 current = new Vector2(position.X / 40, -position.Y / 40);
            Vector2 aux = new Angle(angle, true).position * radius;
            return current + new Vector2(aux.X, -aux.Y);
        }

        /// <summary>
        /// The fire sound comes from the description, which must be a CharacterStruct.
        /// </summary>
        public override void proccessDesc(ObjStruct desc)
        {
            base.proccessDesc(desc);
            sfx_onFire = getSound((desc as CharacterStruct).FireSfx);
        }

        /// <summary>
        /// step is the Milliseconds part of this frame's elapsed time.
        /// </summary>
        public override void update(GameTime time)
        {
            base.update(time);
            var step = time.ElapsedGameTime.Milliseconds;
            // This ticks down by frame milliseconds and can go below zero. Any value of zero or
            // less counts as ready.
            if (abilityCd > 0)
            {
                abilityCd -= step;
            }
        }
    }
}
