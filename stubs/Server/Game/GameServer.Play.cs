// Stand-in for the game server (stubs/Server), not the real one: shooting, the enemies that shoot
// back, hits, experience, loot and death.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using WelleMex;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Stats;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// How often an enemy shoots and how long a killed enemy stays away (long enough to
        /// loot its bag in peace; tests shorten it); the code leaves both open.
        /// </summary>
        public const int EnemyShotMs = 1000;
        public int RespawnMs = 60000;

        /// <summary>
        /// The client numbers its ability projectiles from here (Player.cs), apart from its
        /// weapon bullets, and does not send their ids.
        /// </summary>
        private const int FirstAbilityProjectileId = 32767;

        private readonly List<(GameMap Map, XElement Element, long At)> _respawns = new List<(GameMap, XElement, long)>();
        private readonly Random _random = new Random();

        /// <summary>
        /// A shot of the player's weapon (slot 0): kept by bullet id with its damage for the hit
        /// to come, and shown to the other players on the map as GmProjectiles.
        /// </summary>
        [Handles(GmPacketType.Shoot)]
        private void Shoot(Session session, GmShoot shoot)
        {
            var weapon = session.Character?.Items[0] ?? Item.Blank;
            if (session.Player == null || !(Data.Items.TryGetValue(weapon.Type, out var data) && data is EquipmentData equipment)
                || shoot.BulletIndex >= equipment.Projectiles.Length)
                return;

            var desc = equipment.Projectiles[shoot.BulletIndex];
            var damage = _random.Next(desc.MinDamage, desc.MaxDamage + 1);
            session.Shots[shoot.BulletId] = damage;
            SendToMap(session.Map, new GmProjectiles
            {
                ProjectilesId = shoot.BulletId,
                Projectiles = new[]
                {
                    new GameProjectile
                    {
                        Position = shoot.Position, OwnerId = session.Player.Id, StartId = shoot.BulletId, Index = shoot.BulletIndex,
                        Angle = shoot.Angle, Damage = (ushort)damage, Amount = 1, OwnerType = weapon.Type
                    }
                },
                Aoes = Array.Empty<AoeProjectile>()
            }, session);
        }

        /// <summary>
        /// The player's projectile hit an enemy (its Health drops by the shot's damage, at zero
        /// it is killed), or an enemy's projectile hit the player (its Hp drops, at zero it dies).
        /// Each projectile hits once.
        /// </summary>
        [Handles(GmPacketType.ProjHit)]
        private void Hit(Session session, GmHit hit)
        {
            var map = session.Map;
            if (session.Player == null)
                return;

            if (hit.PlayerProj)
            {
                int damage;
                if (hit.ProjectileId >= FirstAbilityProjectileId)
                    damage = session.AbilityDamage;
                else if (!session.Shots.Remove(hit.ProjectileId, out damage))
                    return;
                if (!map.Objects.TryGetValue(hit.ObjectId, out var enemy) || !(enemy.Data is EnemyData))
                    return;

                var health = enemy.Get<int>(StatsType.Health) - damage;
                enemy.Set(StatsType.Health, Math.Max(0, health));
                if (health <= 0)
                    Kill(map, enemy, session);
            }
            else if (hit.ObjectId == session.Player.Id && map.EnemyShots.Remove(hit.ProjectileId, out var shot))
            {
                var character = session.Character;
                character.Hp = (short)Math.Max(0, character.Hp - shot.Damage);
                UpdatePlayer(session);
                if (character.Hp == 0)
                    Die(session, shot.OwnerType);
            }
        }

        /// <summary>
        /// The enemy leaves the map killed and comes back after RespawnMs; the killer gains the
        /// enemy's Exp (levelling up at MaxExp); a loot bag is left where it died.
        /// </summary>
        private void Kill(GameMap map, MapObject enemy, Session killer)
        {
            map.Remove(enemy, true);
            if (enemy.Definition != null)
                _respawns.Add((map, enemy.Definition, Now + RespawnMs));

            var character = killer.Character;
            character.Exp += int.TryParse(((EnemyData)enemy.Data).Exp, out var exp) ? exp : 0;
            while (character.Exp >= character.MaxExp)
            {
                character.Exp -= character.MaxExp;
                character.Level++;
            }

            Killed(killer, enemy);
            UpdatePlayer(killer);
            DropBag(map, enemy.Position, Loot(character));
            Log($"{killer.Address} killed {enemy.Data.Id}");
        }

        /// <summary>
        /// What an enemy leaves: the code does not say; the plainest is a potion and the
        /// killer's class's starting ring (its last Equips entry), so there is something to
        /// drink and something to equip.
        /// </summary>
        private IEnumerable<Item> Loot(Character killer)
        {
            var potion = Data.Items.Values.FirstOrDefault(a => a.Consumable && a.RestoreHp > 0);
            if (potion != null)
                yield return new Item(potion.Type);
            var equips = ((CharacterData)Data.Objects[killer.Type]).Equips;
            if (equips.Length > 0 && equips[^1] > 0)
                yield return new Item(equips[^1]);
        }

        /// <summary>
        /// GmDeath first (the client reads its player there), then the player leaves the map
        /// killed and a grave of the gravestone type for its glory stands where it fell, for as
        /// long as that type says. The character is dead from now on.
        /// </summary>
        private void Die(Session session, short killerType)
        {
            var map = session.Map;
            var player = session.Player;
            var character = session.Character;
            character.Dead = true;
            character.Killer = killerType;

            var graveType = GameNetworkingConstants.GravestoneType(character.Glory, out var seconds);
            var grave = AddObject(map, graveType, player.Position);
            grave.Set(StatsType.Name, session.Account.Username);
            grave.Timer = seconds > 0 ? Now + (long)(seconds * 1000) : 0;

            session.Send(new GmDeath { Killer = killerType, GloryEarned = character.Glory, GraveId = grave.Id });
            map.Remove(player, true);
            session.Player = null;
            Log($"{session.Address} character {character.Id} died");
        }

        /// <summary>
        /// Each enemy with a projectile shoots at the nearest living player in its reach every
        /// EnemyShotMs; projectiles are forgotten once their lifetime is over. Killed enemies
        /// come back, graves whose time is up go.
        /// </summary>
        [Ticks]
        private void Enemies(GameMap map, long now)
        {
            foreach (var enemy in map.Objects.Values.Where(a => a.Data is EnemyData data && data.Projectiles.Length > 0).ToList())
            {
                if (now < enemy.Timer)
                    continue;
                var desc = ((EnemyData)enemy.Data).Projectiles[0];
                var reach = desc.Speed * desc.Lifetime;
                var target = map.Players.Where(a => a.Player != null)
                    .Select(a => a.Player.Position)
                    .Where(a => a.Distance(enemy.Position) <= reach)
                    .OrderBy(a => a.Distance(enemy.Position))
                    .Cast<GamePoint?>().FirstOrDefault();
                if (target == null)
                    continue;

                enemy.Timer = now + EnemyShotMs;
                var id = map.NextProjectileId;
                map.NextProjectileId = (id + 1) % FirstAbilityProjectileId;
                var damage = _random.Next(desc.MinDamage, desc.MaxDamage + 1);
                map.EnemyShots[id] = (damage, enemy.Type, now + (long)(desc.Lifetime * 1000) + 2000);
                SendToMap(map, new GmProjectiles
                {
                    ProjectilesId = id,
                    Projectiles = new[]
                    {
                        new GameProjectile
                        {
                            Position = enemy.Position, OwnerId = enemy.Id, StartId = id, Index = 0, Amount = 1, Damage = (ushort)damage,
                            Angle = MathF.Atan2(target.Value.Y - enemy.Position.Y, target.Value.X - enemy.Position.X), OwnerType = enemy.Type
                        }
                    },
                    Aoes = Array.Empty<AoeProjectile>()
                });
            }

            foreach (var old in map.EnemyShots.Where(a => a.Value.Until < now).Select(a => a.Key).ToList())
                map.EnemyShots.Remove(old);

            foreach (var respawn in _respawns.Where(a => a.Map == map && a.At <= now).ToList())
            {
                _respawns.Remove(respawn);
                PlaceObject(map, respawn.Element);
            }

            foreach (var grave in map.Objects.Values.Where(a => a.Data.Class == "Grave" && a.Timer > 0 && a.Timer <= now).ToList())
                map.Remove(grave);
        }
    }
}
