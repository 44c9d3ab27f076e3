/*
 * Turns character stats and status-effect levels into per-second rates and multipliers, taking the
 * effect values from StatusEffectValues. That lookup must be initialized before any level above 0
 * is passed. Level 0 yields 0 from the lookup, so multiplying effects use 1 in its place.
 */
using JalbeVia.Data;
using System;

namespace WelleMex {
    public static class PlayerFunctions {
        /// <summary>
        /// Tile types on which the grounded condition does not halve speed.
        /// </summary>
        public static short[] GroundedSafeTiles = new short[] {
            1592, //Player Void
            1655, //Sand
            1656, //Sand Decor
            1661, //Sand Decor
            1659, //Sand Decor
            1658, //Sand Decor
            1657, //Sand Deocr
            1660, //Sand Decor
            1654, //Sand Decor
            1664, //Sand Decor
            1662, //Sand Decor
            1663, //Sand Decor
            1665 //Sand Decor
        };
         
        public static double HealthRegen(int vitality, byte healing) {
            var healingbonus = StatusEffectValues.GetValue(StatusEffect.Healing, level: healing);
            // With vitality 75 and no healing: (2 + 50 / 50 * 8) * 1.2 = 12, plus a bonus of 0.
            return (2 + (vitality - 25) / 50d * 8d) * 1.2 + healingbonus;
        }

        public static double ManaRegen(int wisdom, byte blessed) {
            var blessedbonus = StatusEffectValues.GetValue(StatusEffect.Blessed, level: blessed);
            // With wisdom 65 the result is 1.5 + 50 / 50 * 5 = 6.5, before the blessed bonus is
            // added.
            return 1.5 + (wisdom - 15) / 50d * 5d + blessedbonus;
        }

        /// <summary>
        /// With attack 50 and no weak or empowered level, the result is (0.5 + 1) * 1 * 1 = 1.5.
        /// </summary>
        public static double DamageMultiplier(int attack, byte weak, byte empowered) {
            float weaken = StatusEffectValues.GetValue(StatusEffect.Weak, level: weak);
            if (weak == 0) weaken = 1;

            float strengthen = StatusEffectValues.GetValue(StatusEffect.Empowered, level: empowered);
            if (empowered == 0) strengthen = 1;

            return (0.5 + attack / 50d) * weaken * strengthen; //This will suffice for both player and monster attack stats.
        }

        public static double RateOfFire(int dexterity, byte fury) {
            float furyMod = StatusEffectValues.GetValue(StatusEffect.Fury, level: fury);
            if (fury == 0) furyMod = 1;

            // With dexterity 75 and no fury the result is (2 + 6) * 1 = 8.
            return (2 + 6 * (dexterity / 75d)) * furyMod;
        }

        public static double TilesPerSecond(short tileType, int speed, byte slow, byte speedy, bool paralyzed, bool fearOfTheBull, bool grounded, bool cutscene) {
            if (paralyzed || cutscene)
                return 0;

            if (fearOfTheBull && speed > 40)
                speed = 40;

            // Halving uses integer division and comes after the cap but before the +10 offset: 45
            // becomes 22, then 32.
            if (grounded && Array.IndexOf(GroundedSafeTiles, tileType) == -1)
                speed /= 2;

            speed += 10;
            // With speed 40 the offset gives 50, so 3.5 + 5 * 50 / 75 is about 6.83 before the
            // slow and speedy factors.
            double speedStat = 3.5 + 5 * (speed / 75d);

            float spedUp = StatusEffectValues.GetValue(StatusEffect.Speedy, level: speedy);
            float slowValue = StatusEffectValues.GetValue(StatusEffect.Slow, level: slow);

            if (slow > 0)
                speedStat *= slowValue;

            if (speedy > 0)
                speedStat *= spedUp;

            return speedStat;
        }
    }
}
