/*
 * Extends Container for loot bags. On creation a bag can run a randomised pop-in scale animation.
 * The LootBonusFactor stat turns on a loot-boost effect. When the bag is added to the world, it
 * plays a drop sound and sets its skin effect. The static LoadedBags set records GameIds, so most
 * bag types play their drop sound once per id.
 */
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;

using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using Microsoft.Xna.Framework;

using System.Collections.Generic;
using JalbeVia.Data.Containers;
using WelleMex.Packets;
using WelleMex.Packets.Stats;

using static WelleMex.Packets.StatsType;

namespace FensaLia.Darza.Game.Objects.Containers
{
    public class LootBag : Container
    {
        private bool LootBoostAffected;

        public LootBag(GameObjectData data) : base(data)
        {
            // Small random offsets vary each bag's overshoot scale and the timing of both
            // animation steps.
            float popDx = (float)dRandom.Offset(0.1);
            float popDy = (float)dRandom.Offset(0.1);

            if (Prefs.popin)
            {
                Scale = Vector3.Zero;
                // Grows from zero to 1.1 plus the offset, then settles at 1.
                RunAction(NodeAction.Sequence(
                    NodeAction.ScaleTo(1.1f + popDx, StepModifier.EaseIn, 0.5f + popDy),
                    NodeAction.ScaleTo(1f, StepModifier.EaseOut, popDy + 0.4f)
                ));
            }
        }

        public override void ProcessStat(Stat stat, bool first, int dt, int tick)
        {
            base.ProcessStat(stat, first, dt, tick);
            switch (stat.Type)
            {
                case LootBonusFactor:
                    // Any non-zero factor switches the skin effect to LootBoostEffect.
                    LootBoostAffected = (byte)stat.Value > 0;
                    if (LootBoostAffected)
                        CurrentSkinEffect = new LootBoostEffect();
                    break;
            }
        }

        /// <summary>
        /// Shared by all bags for the life of the process. HashSet.Add returns false for an id it
        /// already holds, which silences a repeat sound when the same bag is added again.
        /// </summary>
        public static HashSet<int> LoadedBags = new HashSet<int>();
        public override void AddedToWorld(World world)
        {
            base.AddedToWorld(world);
            if (Data is LootBagData bagData)
            {
                switch (bagData.BagType)
                {
                    case BagType.Normal:
                        if (LoadedBags.Add(GameId))
                            SoundManager.PlaySfx(SoundEffects.lootGeneric, pitch: SoundManager.BagDropPitch);
                        break;
                    case BagType.Soulbound:
                        if (LoadedBags.Add(GameId))
                            SoundManager.PlaySfx(SoundEffects.lootSoulbound, pitch: SoundManager.BagDropPitch);
                        break;
                    case BagType.Valuable:
                        if (LoadedBags.Add(GameId))
                            SoundManager.PlaySfx(SoundEffects.lootValuable, pitch: SoundManager.BagDropPitch);
                        break;
                    case BagType.Rare:
                        if (LoadedBags.Add(GameId))
                            SoundManager.PlaySfx(SoundEffects.lootRare);
                        break;
                    // Unique bags record the id but play their sound on every add. Rare, Unique
                    // and Relic bags also play without BagDropPitch.
                    case BagType.Unique:
                        LoadedBags.Add(GameId);
                        SoundManager.PlaySfx(SoundEffects.lootUnique);
                        break;
                    case BagType.Gold:
                        if (LoadedBags.Add(GameId))
                            SoundManager.PlaySfx(SoundEffects.lootValuable, pitch: SoundManager.BagDropPitch);
                        break;
                    case BagType.Relic:
                        if (LoadedBags.Add(GameId))
                            SoundManager.PlaySfx(SoundEffects.lootRelic);
                        break;
                    default:
                        if (LoadedBags.Add(GameId))
                            SoundManager.PlaySfx(SoundEffects.lootGeneric, pitch: SoundManager.BagDropPitch);
                        break;
                }
            }

            // An empty effect name clears the skin effect. Any other name is looked up as a
            // particle system, replacing whatever effect was set before.
            switch (Data.Effect)
            {
                case "":
                    {
                        CurrentSkinEffect = null;
                        break;
                    }
                default:
                    {
                        CurrentSkinEffect = ParticleSystem<ParticleData>.GetParticleSystem(Data.Effect);
                        break;
                    }
            }
        }
    }
}
