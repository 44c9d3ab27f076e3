/*
 * Tracks the active status effects of one entity; each effect keeps a stack of timed instances
 * whose tiers add up to an influence score. Status maps each effect to a StatusInstanceData, turns
 * its summed influence back into a tier with GetTier, and sets an out flag whenever a change
 * alters a tier or removes an effect. Tick must be called with the elapsed time for instances to
 * expire, and GetPacketData takes a snapshot of the current effect and tier pairs.
 */
using JalbeVia.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelleMex.Packets {
    public class Status {
        /// <summary>
        /// Cached list of every enum value. Tick and RemoveAllStatuses walk this list, so they can
        /// remove dictionary entries without enumerating the dictionary they are changing.
        /// </summary>
        private static readonly StatusEffect[] AllStatusEffects = (StatusEffect[])Enum.GetValues(typeof(StatusEffect));
        private readonly Dictionary<StatusEffect, StatusInstanceData> _statuses = new Dictionary<StatusEffect, StatusInstanceData>();

        /// <summary>
        /// Influence added for each instance of a tier. Tier 0 has no entry, so adding a tier-0
        /// instance throws on the lookup.
        /// </summary>
        public static readonly Dictionary<byte, int> InfluenceAmount = new Dictionary<byte, int> {
            { 1, 1 },
            { 2, 10 }, // Light
            { 3, 100 }, // Medium
            { 4, 1000 }, // Heavy
            { 5, 10000 } // Godly
        };

        public Status() {
        }

        /// <summary>
        /// Reverses InfluenceAmount through thresholds, so stacked instances raise the tier: ten
        /// tier-2 instances sum to 100 and read as tier 3, and one tier-2 plus one tier-1 instance
        /// sum to 11 and read as tier 2.
        /// </summary>
        private static byte GetTier(int influence) {
            byte tier;
            if (influence < 1000) {
                if (influence < 10) {
                    if (influence == 0)
                        tier = 0;
                    else
                        tier = 1;
                }
                else {
                    if (influence < 100)
                        tier = 2;
                    else
                        tier = 3;
                }
            }
            else {
                if (influence < 10000)
                    tier = 4;
                else
                    tier = 5;
            }
            return tier;
        }

        /// <summary>
        /// Emits one entry per tracked effect, using the tier derived from the effect's summed
        /// influence rather than the tier of any single instance.
        /// </summary>
        public StatusPacketData GetPacketData() {
            var data = new List<StatusEffectInstance>();

            foreach (StatusEffect se in _statuses.Keys) {
                var tier = GetTier(_statuses[se].Influence);

                var effect = new StatusEffectInstance {
                    Effect = se,
                    Tier = tier
                };

                data.Add(effect);
            }

            return new StatusPacketData {
                Statuses = data.ToArray()
            };
        }

        public bool HasConditionEffect(params StatusEffect[] effect) {
            foreach (StatusEffect se in effect)
                if (_statuses.ContainsKey(se))
                    return true;

            return false;
        }

        public bool HasConditionEffect(StatusEffect effect, out byte tier) {
            if (!_statuses.TryGetValue(effect, out var instanceData)) {
                tier = 0;
                return false;
            }

            var mult = instanceData.Influence;

            tier = GetTier(mult);

            // An effect that is still in the dictionary but has zero influence counts as absent.
            if (tier == 0) return false;

            return true;
        }

        /// <summary>
        /// updated is set only when the derived tier changes: adding a tier-1 instance (1) to an
        /// existing tier-3 one (100) gives 101, which is still tier 3, so no change is reported.
        /// Storing the object back matters only when it was just created, because
        /// StatusInstanceData is a reference type.
        /// </summary>
        public void AddStatus(StatusEffect effect, byte tier, float duration, out bool updated) {
            updated = false;
            if (!_statuses.TryGetValue(effect, out StatusInstanceData instanceData))
                instanceData = new StatusInstanceData();

            var old = GetTier(instanceData.Influence);
            instanceData.AddStatus(effect, tier, duration);
            var now = GetTier(instanceData.Influence);

            if (old != now)
                updated = true;

            _statuses[effect] = instanceData;
        }

        /// <summary>
        /// updated is true when at least one effect was being tracked.
        /// </summary>
        public void RemoveAllStatuses(out bool updated) {
            updated = _statuses.Count > 0;
            foreach (StatusEffect effect in AllStatusEffects) {
                _statuses.Remove(effect);
            }
        }

        public void RemoveStatusEffect(StatusEffect effect, out bool updated) {
            updated = _statuses.ContainsKey(effect);
            _statuses.Remove(effect);
        }

        /// <summary>
        /// updated becomes true when any effect's tier changes or when an effect runs out. An
        /// effect whose influence reaches 0 is removed.
        /// </summary>
        public void Tick(float step, out bool updated) {
            updated = false;
            foreach (StatusEffect effect in AllStatusEffects) {
                if (_statuses.ContainsKey(effect)) {
                    StatusInstanceData instanceData = _statuses[effect];
                    var old = GetTier(instanceData.Influence);
                    instanceData.Tick(step);
                    var now = GetTier(instanceData.Influence);

                    if (old != now)
                        updated = true;

                    if (instanceData.Influence == 0) {
                        _statuses.Remove(effect);
                        updated = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the instances of one effect grouped by tier. Influence stays equal to the sum of
    /// InfluenceAmount over all live instances.
    /// </summary>
    public class StatusInstanceData {
        public int Influence = 0;

        private readonly Dictionary<byte, List<StatusEffectInstance>> Influences = new Dictionary<byte, List<StatusEffectInstance>>();
        /// <summary>
        /// Source of per-instance ids, which keep otherwise identical instances distinct when
        /// List.Remove runs in Tick.
        /// </summary>
        private int _nextId = 0;

        public void AddStatus(StatusEffect effect, byte tier, float duration) {
            if (!Influences.TryGetValue(tier, out List<StatusEffectInstance> influences))
                influences = new List<StatusEffectInstance>();

            var instance = new StatusEffectInstance {
                Id = _nextId++,
                Effect = effect,
                Tier = tier,
                Duration = duration
            };

            influences.Add(instance);
            Influences[tier] = influences;

            Influence += Packets.Status.InfluenceAmount[tier];
        }

        public void Tick(float step) {
            // Walks tiers 0 through 5, lowers each instance's remaining duration by step and
            // expires it once the duration is no longer positive. An instance with 1.0 left
            // survives a 0.5 step and is removed on the next one.
            for (byte i = 0; i <= 5; i++) {
                if (Influences.TryGetValue(i, out List<StatusEffectInstance> influences)) {
                    for (int j = 0; j < influences.Count; j++) {
                        StatusEffectInstance influence = influences[j];
                        influence.Duration = influence.Duration - step;

                        if (influence.Duration > 0) {
                            // StatusEffectInstance is a struct, so the lowered duration has to be
                            // written back into the list.
                            influences[j] = influence;
                            continue;
                        }

                        // Remove still finds this copy because equality ignores Duration. j is
                        // stepped back so the element that shifts into slot j is not skipped.
                        influences.Remove(influence);
                        j--;
                        Influence -= Packets.Status.InfluenceAmount[i];
                    }
                }
            }
        }

        public void ClearAll() {
            Influences.Clear();
            Influence = 0;
        }

        /// <summary>
        /// Drops every instance of one tier and subtracts their full share: clearing three tier-2
        /// instances removes 30 influence.
        /// </summary>
        public void Clear(byte tier) {
            if (Influences.TryGetValue(tier, out List<StatusEffectInstance> influences)) {
                var size = Influences[tier].Count;
                influences.Clear();
                Influence -= (Packets.Status.InfluenceAmount[tier] * size);
            }
        }
    }
}
