using JalbeVia.Data;

using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;

using Microsoft.Xna.Framework;

using System;
using System.Collections.Generic;

using WelleMex.Packets;

namespace FensaLia.Darza.Game.Objects.Components
{
    /// <summary>
    /// The status effects an entity has, as last sent by the server, shown as a centred row of
    /// icons (one per effect) above the entity.
    /// </summary>
    public class StatusEffects : Node
    {
        private const float Icon_Size = 0.6f;
        private const float Icon_Spacing = 0.7f;

        /// <summary>
        /// Effects that are simply on or off, so tooltips show them without a tier numeral.
        /// </summary>
        public static readonly HashSet<StatusEffect> No_Roman_Numerals_Effects = new HashSet<StatusEffect>
        {
            StatusEffect.Invisible,
            StatusEffect.Invulnerable,
            StatusEffect.Invincible,
            StatusEffect.Paralyzed,
            StatusEffect.Confused,
            StatusEffect.Hallucinating,
            StatusEffect.Dispel,
            StatusEffect.Cutscene,
            StatusEffect.Grounded
        };

        private readonly GameObject _follow;

        /// <summary>
        /// The tier of every current effect. An effect sent twice keeps its highest tier.
        /// </summary>
        private readonly Dictionary<StatusEffect, byte> _effects = new Dictionary<StatusEffect, byte>();

        private StatusPacketData _currentData = StatusPacketData.Default;

        public StatusEffects(GameObject follow)
        {
            _follow = follow;
        }

        /// <summary>
        /// Replaces the current effects with the ones in the packet and rebuilds the icons. Equal
        /// data changes nothing.
        /// </summary>
        public void UpdateEffects(StatusPacketData data)
        {
            if (_currentData == data)
                return;

            _effects.Clear();
            if (data.Statuses != null)
            {
                foreach (StatusEffectInstance instance in data.Statuses)
                {
                    if (!_effects.TryGetValue(instance.Effect, out byte tier) || instance.Tier > tier)
                        _effects[instance.Effect] = instance.Tier;
                }
            }

            _currentData = data;
            RebuildIcons();
        }

        public bool ContainsEffect(StatusEffect effect)
        {
            return _effects.ContainsKey(effect);
        }

        public bool HasEffect(StatusEffect effect)
        {
            return _effects.ContainsKey(effect);
        }

        /// <summary>
        /// The tier is 0 when the effect is absent.
        /// </summary>
        public bool HasEffect(StatusEffect effect, out byte tier)
        {
            return _effects.TryGetValue(effect, out tier);
        }

        /// <summary>
        /// True while an effect cancels all damage: Invincible, Invulnerable or Paused.
        /// </summary>
        public bool Unhittable()
        {
            return HasEffect(StatusEffect.Invincible) || HasEffect(StatusEffect.Invulnerable) ||
                   HasEffect(StatusEffect.Paused);
        }

        public void Reset()
        {
            RemoveAllChildren();
            _effects.Clear();
            // The next packet is then always applied, even if it equals the last one.
            _currentData = StatusPacketData.Default;
        }

        /// <summary>
        /// Icons sit in effect order, spaced Icon_Spacing apart with the row centred: three icons
        /// are at -0.7, 0 and 0.7.
        /// </summary>
        private void RebuildIcons()
        {
            RemoveAllChildren();

            var effects = new List<StatusEffect>(_effects.Keys);
            effects.Sort();

            float distance = (effects.Count - 1) * Icon_Spacing;
            for (int i = 0; i < effects.Count; i++)
            {
                var icon = new ItemObject(TextureManager.GetStatusEffect(effects[i]))
                {
                    Origin = new Vector2(0.5f, 0.5f),
                    Size = new Vector2(Icon_Size, Icon_Size),
                    SampleState = SampleStates.Point,
                    AlphaOutline = true,
                    Position = new Vector3(i * Icon_Spacing - distance * 0.5f, 0, 0)
                };
                AddChild(icon);
            }
        }

        /// <summary>
        /// Follows the entity like Marks do, but lower, just over the entity's head, so the two
        /// rows do not overlap.
        /// </summary>
        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
        {
            Scale = new Vector3(Math.Max(0.8f, 0.8f * _follow.Size.X / 2));

            Vector3 followPosition = _follow.Position;
            followPosition += new Vector3(0, 0, _follow.Size.Y * 2.5f + _follow.Data.Z * 2);
            if (_follow.BottomCrop > 0)
                followPosition.Z -= _follow.BottomCrop * 2;

            ExactPosition = position + RotateXYOrigin(followPosition, rotateSin, rotateCos) * scale;

            _exactScale = scale * Scale;

            var childCount = _children.Count;
            for (int i = 0; i < childCount; i++)
            {
                _children[i].SetPosition(ExactPosition, 0, 0, 1, _exactScale);
            }
        }
    }
}
