/*
 * Shows a banner fully opaque with a visible label only when the local player's guild name matches
 * the banner's guild; otherwise the banner fades to the user's hidden-opacity preference and the
 * label is hidden. The guild name arrives as a name-change stat in ProcessStat, which sets the
 * label and a first visibility state. LateUpdate repeats the check every frame. On the first
 * matching frame it attaches a single green particle effect to the world's bottom particle layer,
 * and RemovedFromWorld takes that effect down again.
 */
#region Using

using System;
using JalbeVia.Structures;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using FensaLia.Data;
using FensaLia.Graphics;
using WelleMex.Packets;
using WelleMex.Packets.Stats;
using Microsoft.Xna.Framework;
using Color = Microsoft.Xna.Framework.Color;

#endregion

namespace FensaLia.Darza.Game.Objects.Map
{
    public class BannerObject : StaticObject
    {
        /// <summary>
        /// Guild name from the latest name-change stat; null until one arrives, and a null never
        /// matches because Equals is called on the player's name.
        /// </summary>
        private string _guild;
        /// <summary>
        /// Created at most once, in LateUpdate, while the player's guild matches; cleared in
        /// RemovedFromWorld.
        /// </summary>
        private GuildBannerEffect _effect;

        public BannerObject(JalbeVia.Data.GameObjectData data) : base(data)
        {
        }

        public override void ProcessStat(Stat stat, bool first, int dt, int tick)
        {
            base.ProcessStat(stat, first, dt, tick);

            if (stat.Type == StatsType.NameChangeStat)
            {
                _guild = (string)stat.Value;
                AddLabel(_guild);

                // Visibility is decided here only once the player's guild name is known; otherwise
                // LateUpdate settles it later.
                if (World?.Player?.GuildName != null)
                {
                    // Case is ignored, so names that differ only in letter case count as the same
                    // guild.
                    if (World.Player.GuildName.Equals(_guild, StringComparison.InvariantCultureIgnoreCase))
                    {
                        Alpha = 1;

                        if (Label != null)
                        {
                            Label.Hidden = false;
                        }
                    }
                    else
                    {
                        var opacity = Prefs.LoadOption(Options.HiddenOpacity).GetValue<float>();
                        Alpha = opacity;

                        if (Label != null)
                        {
                            Label.Hidden = true;
                        }
                    }
                }
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (World == null || World.Player == null)
                return;

            if (World.Player.GuildName != null &&
                World.Player.GuildName.Equals(_guild, StringComparison.InvariantCultureIgnoreCase))
            {
                Alpha = 1;

                if (Label != null)
                {
                    Label.Hidden = false;
                }

                // Once created, the effect persists; the else branch below fades the banner but
                // leaves the effect in place.
                if (_effect != null)
                    return;

                _effect = new GuildBannerEffect(Position, 3f, new Color(0, 255, 0), new Color(0, 255, 0));
                _effect.Position = Position;
                World.BottomParticleLayer.AddChild(_effect);
            }
            else
            {
                var opacity = Prefs.LoadOption(Options.HiddenOpacity).GetValue<float>();
                Alpha = opacity;

                if (Label != null)
                {
                    Label.Hidden = true;
                }
            }
        }

        public override void OnSort()
        {
            base.OnSort();
        }

        public override void RemovedFromWorld(World world)
        {
            base.RemovedFromWorld(world);

            if (_effect != null)
            {
                // Detached through the layer and through RemoveFromParent, then nulled so
                // LateUpdate would build a new effect if it runs again.
                World?.BottomParticleLayer?.RemoveChild(_effect);
                _effect.RemoveFromParent();
                _effect = null;
            }
        }
    }
}
