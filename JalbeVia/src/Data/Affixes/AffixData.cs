/*
 * Holds one affix's identity, its grouping keys and its stat modifiers, all filled from a single
 * XML element by HandleElement. AffixGroup, AffixSlotType and AffixTier file these objects first
 * by SlotType and then by Tier, so those two fields decide where an affix lands. The remaining
 * fields are plain values that HandleElement copies in and nothing here reads.
 */
using JalbeVia.Tools;
using System.Xml.Linq;

namespace JalbeVia.Data.Affixes
{
    public class AffixData
    {
        /// <summary>
        /// A mutable static, so a change made anywhere is seen by every reader of AffixData.
        /// </summary>
        public static float ChanceForAffix = 0.85f;

        public short Type;
        public string Id;
        public string Group;
        /// <summary>
        /// Key under which AffixSlotType.AffixTiers files this affix.
        /// </summary>
        public short Tier;
        public int Weight;
        /// <summary>
        /// Key under which AffixGroup.AffixesBySlot files this affix.
        /// </summary>
        public SlotType SlotType;
        public float Damage;
        public float RateOfFire;
        public float ProjectileSize;
        public int ProjectileCount;
        public float EffectRadius;
        public float AbilitySpeed;
        public float AbilityCost;
        public float StatusDuration;
        public float PotionEfficacy;
        public int HealthOnKill;
        public int ManaOnKill;
        public int Health;
        public int Mana;
        public int Attack;
        public int Armor;
        public int Dexterity;
        public int Speed;
        public int Wisdom;
        public int Vitality;

        /// <summary>
        /// Builds a new affix from one element. Type and Id come from attributes and the rest from
        /// child values read through XmlUtils. short.Parse throws when the type text is not a whole
        /// number within the short range, so a bad type fails the whole element and no partial
        /// affix is returned.
        /// </summary>
        public static AffixData HandleElement(XElement e)
        {
            // The three-argument calls pass 1 for Damage, RateOfFire and ProjectileSize and 0 for
            // every other stat.
            var affix = new AffixData
            {
                Type = short.Parse(XmlUtils.Attribute(e, "type")),
                Id = XmlUtils.Attribute(e, "id"),
                Group = XmlUtils.String(e, "Group"),
                Tier = XmlUtils.Short(e, "Tier"),
                Weight = XmlUtils.Int(e, "Weight"),
                SlotType = XmlUtils.String(e, "SlotType").ToEnum<SlotType>(),
                Damage = XmlUtils.Float(e, "Damage", 1),
                RateOfFire = XmlUtils.Float(e, "RateOfFire", 1),
                ProjectileSize = XmlUtils.Float(e, "ProjectileSize", 1),
                AbilityCost = XmlUtils.Float(e, "AbilityCost", 0),
                AbilitySpeed = XmlUtils.Float(e, "AbilitySpeed", 0),
                StatusDuration = XmlUtils.Float(e, "StatusDuration", 0),
                PotionEfficacy = XmlUtils.Float(e, "PotionEfficacy", 0),
                ProjectileCount = XmlUtils.Int(e, "ProjectileCount", 0),
                EffectRadius = XmlUtils.Float(e, "EffectRadius", 0),
                HealthOnKill = XmlUtils.Int(e, "HealthOnKill", 0),
                ManaOnKill = XmlUtils.Int(e, "ManaOnKill", 0),
                Health = XmlUtils.Int(e, "Health", 0),
                Mana = XmlUtils.Int(e, "Mana", 0),
                Attack = XmlUtils.Int(e, "Attack", 0),
                Armor = XmlUtils.Int(e, "Armor", 0),
                Dexterity = XmlUtils.Int(e, "Dexterity", 0),
                Speed = XmlUtils.Int(e, "Speed", 0),
                Wisdom = XmlUtils.Int(e, "Wisdom", 0),
                Vitality = XmlUtils.Int(e, "Vitality", 0)
            };
            return affix;
        }
    }
}
