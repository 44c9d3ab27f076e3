/*
 * Spawns a delayed area-of-effect bomb and resolves its hits. The constructor picks colours by the
 * kind of shooter, places a travelling BombEffect plus either a warning circle or a radius ring at
 * the target, and hooks Blast to the bomb's finish. Blast shows the blast and tests either enemies
 * or non-NPC characters by planar distance against the affix-adjusted radius. When the bomb hits
 * players it also tests the local player. Each hit calls HitBy, and GmHit packets report the hits
 * to the server. The world is read from the bomb's parent chain at blast time, so a detached bomb
 * resolves nothing.
 */
using JalbeVia.Data.Affixes;
using JalbeVia.Geometry;
using JalbeVia.Structures;

using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;

using Microsoft.Xna.Framework;

using JalbeVia.Data;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Stats;


namespace FensaLia.Darza.Game.Objects.Components
{
    /// <summary>
    /// Holds everything Blast needs after the delay; the instance stays reachable through the
    /// bomb's OnFinish delegate.
    /// </summary>
    public class AoeBomb
    {
        private readonly AoeProjectile _aoe;
        private readonly ProjBombDesc _desc;
        private readonly Vector3 _target;
        private readonly BombEffect _bomb;
        private readonly Color _color;
        private readonly Entity _from;
        private readonly GuildBannerEffect _radiusEffect;
        /// <summary>
        /// Hit radius after the affix scale-up, shared by the ring, the warning circle, the blast
        /// effect and every hit test.
        /// </summary>
        private readonly float _radius;

        public AoeBomb(AoeProjectile aoe, ProjBombDesc desc, Entity from, short affixType)
        {
            _from = from;
            _aoe = aoe;
            _desc = desc;
            _color = GameFormats.ConvertColor(desc.Color);
            _radius = desc.Radius;
            // An affix type of 0 or below keeps the plain radius. Otherwise the radius grows by a
            // fraction of itself: radius 2 with EffectRadius 0.5 gives 2 + 2 × 0.5 = 3.
            if (affixType > 0)
            {
                var affix = GameData.Shared.Affixes[affixType];
                _radius = _radius + (_radius * affix.EffectRadius);
            }

            // rc and bc are the colour pair handed to the effects, chosen per shooter kind below.
            // The healing-character branch also overwrites _color so that Blast picks up the same
            // colour.
            var rc = _color;
            var bc = ColorUtils.GetColor("#2ABF54");
            if (_from is Enemy)
            {
                rc = _color;
                bc = Color.Black;
                _radiusEffect = new GuildBannerEffect(from.Position, _radius, rc, bc, desc.Delay, desc.Particles);
            }
            else if (_from is Character && desc.Heals)
            {
                _color = rc = ColorUtils.GetColor("#82D864");
                _radiusEffect = new GuildBannerEffect(from.Position, _radius, bc, rc, desc.Delay, desc.Particles);
            }
            else
            {
                bc = Color.Yellow;
                _radiusEffect = new GuildBannerEffect(from.Position, _radius, bc, rc, desc.Delay, desc.Particles);
            }

            _target = new Vector3(aoe.Target.X, aoe.Target.Y, 0);
            // The bomb travels from the shooter to the target over desc.Delay, its position is
            // pinned to the target, and its finish runs Blast.
            _bomb = new BombEffect(desc.Delay, from.Position, _target, rc, bc);
            _bomb.Position = _target;
            _bomb.OnFinish = Blast;
            from.World?.TopParticleLayer.AddChild(_bomb);
            if (from is Enemy)
            {
                // Uses the affix-adjusted radius, so the warning circle matches the real hit radius.
                from.World?.AddAoeCircle(_target, _radius, Color.Red, desc.Delay);
            }
            else
            {
                // Non-enemy shooters get the radius ring instead, centred on the target at the
                // shooter's height.
                _radiusEffect.Position = new Vector3(_target.X, _target.Y, from.Position.Z);
                from.World?.GameObjectLayer.AddChild(_radiusEffect);
            }
        }

        public void ApplyAffix(AffixData affix)
        {

        }

        /// <summary>
        /// Fire-and-forget entry point: the caller gets no reference, and the bomb's OnFinish
        /// delegate keeps the instance alive.
        /// </summary>
        public static void CreateAoe(AoeProjectile aoe, ProjBombDesc desc, Entity from, short affixType = 0)
        {
            new AoeBomb(aoe, desc, from, affixType);
                
        }

        /// <summary>
        /// Runs when the bomb effect finishes. The colours mirror the constructor's choice, and the
        /// healing-character case keeps the default rc.
        /// </summary>
        private void Blast()
        {
            Color rc = ColorUtils.GetColor("#219943");
            Color bc = _color;
            if (_from is Enemy)
            {
                rc = _color;
                bc = Color.Black;
            }
            else if (!(_from is Character && _desc.Heals))
            {
                rc = Color.Yellow;
                bc = _color;
            }

            var blast = new BlastEffect(_radius, rc, bc);
            // The ring is taken down only once the blast animation ends.
            blast.OnFinish = () => _radiusEffect.RemoveFromParent();
            blast.Position = _target;
            // The world is reached as the bomb's grandparent (bomb, then particle layer, then
            // world). If the bomb was detached, no blast is shown and nothing is hit.
            if (_bomb.Parent != null && _bomb.Parent.Parent != null)
            {
                World world = (World)_bomb.Parent.Parent;
                world.BottomParticleLayer.AddChild(blast);
                // In the loop below, a hit is reported only when a player fired the bomb and the
                // target is an enemy.
                bool playerProj = _from is Player;
                Entity[] objects = null;
                // A bomb hits either non-NPC characters or enemies, never both.
                if (_desc.HitsPlayers)
                    objects = world.GetCharactersNoNpc();
                else
                    objects = world.GetEnemies();
                foreach (Entity obj in objects)
                {
                    // Distance ignores Z and the edge is exclusive. With radius 3, an object at
                    // offset (3, 0) is missed, while one at (2, 2), length about 2.83, is hit.
                    Vector3 diff = obj.Position - _target;
                    var gp = new GamePoint(diff.X, diff.Y);
                    if (gp.Length < _radius)
                    {
                        obj.HitBy((int)_aoe.Value,
                                    _aoe.DamageHealthPercent,
                                    (int)_aoe.ManaDamage,
                                    _aoe.DamageManaPercent,                                    
                                    ((ProjDesc)_desc).IgnoreArmor,
                                    _desc.Heals,
                                    playerProj, _aoe.Target,(ProjDesc)_aoe.Data);
                        if (playerProj)
                        {
                            if (obj is Enemy)
                            {
                                var packet = new GmHit()
                                {
                                    Time = world.ClientTime,
                                    ProjectileId = _aoe.ProjId,
                                    ObjectId = obj.GameId,
                                    PlayerProj = playerProj
                                };
                                Client.SendPacket(packet);
                            }
                        }
                    }
                }
                // The local player is tested apart from the loop, and only for bombs that hit
                // players.
                if (!_desc.HitsPlayers)
                    return;

                Player player = world.Player;
                if (player == null)
                    return;

                Vector3 diffP = player.Position - _target;
                var gpP = new GamePoint(diffP.X, diffP.Y);
                if (gpP.Length < _radius)
                {
                    player.HitBy((int)_aoe.Value,
                                _aoe.DamageHealthPercent,
                                (int)_aoe.ManaDamage,
                                _aoe.DamageManaPercent,
                                ((ProjDesc)_desc).IgnoreArmor,
                                _desc.Heals,
                                playerProj, _aoe.Target,(ProjDesc)_aoe.Data);
                    // Applies the preference to close open menus when the player takes damage.
                    if (Prefs.close_menus_on_damage)
                    {
                        world.Scene?.OnDamage();
                    }
                    // A hit on the local player is always reported, whatever playerProj is.
                    var packet = new GmHit()
                    {
                        Time = world.ClientTime,
                        ProjectileId = _aoe.ProjId,
                        ObjectId = player.GameId,
                        PlayerProj = playerProj
                    };
                    Client.SendPacket(packet);
                }
            }
        }
    }
}
