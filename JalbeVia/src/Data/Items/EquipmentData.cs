using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace JalbeVia.Data.Items
{
    /// <summary>
    /// A weapon, ability, armor or accessory. Weapons fire NumProj of their first projectile every
    /// shot, AngleGap degrees apart; abilities cost ManaCost (and HealthCost, or HealthCostPercent
    /// of health) and wait Cooldown seconds. Effects are applied on use, Lingers leave an area
    /// on the ground. Projectiles keeps bombs in the same list as other projectiles.
    /// </summary>
    public class EquipmentData : ItemData
    {
        public short Tier;
        public double RateOfFire;
        public byte NumProj;
        public float AngleGap;
        public ProjDesc[] Projectiles;
        public EffectDesc[] Effects;
        public EffectDesc[] Lingers;
        public short ManaCost;
        public short HealthCost;
        public float HealthCostPercent;
        public double Cooldown;
        public bool Reanimates;
        /// <summary>
        /// The ability's projectiles start at the aimed point instead of at the player.
        /// </summary>
        public bool Targeted;
        public bool DivineObject;
        public bool EventReward;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Tier = short.Parse(ElementValue(element, "Tier", "0"));
            RateOfFire = double.Parse(ElementValue(element, "RateOfFire", "1"), CultureInfo.InvariantCulture);
            NumProj = byte.Parse(ElementValue(element, "NumProj", "1"));
            AngleGap = ParseFloat(ElementValue(element, "AngleGap", "0"));
            Projectiles = element.Elements("Projectile").Select(ProjDesc.HandleProjectile).ToArray();
            Effects = element.Elements("StatusEffect").Select(EffectDesc.Handle).ToArray();
            Lingers = element.Elements("Linger").Select(EffectDesc.Handle).ToArray();
            ManaCost = short.Parse(ElementValue(element, "ManaCost", "0"));
            HealthCost = short.Parse(ElementValue(element, "HealthCost", "0"));
            HealthCostPercent = ParseFloat(ElementValue(element, "HealthCostPercent", "0"));
            Cooldown = double.Parse(ElementValue(element, "Cooldown", "0"), CultureInfo.InvariantCulture);
            Reanimates = ElementExists(element, "Reanimates");
            Targeted = ElementExists(element, "Targeted");
            DivineObject = ElementExists(element, "DivineObject");
            EventReward = ElementExists(element, "EventReward");
        }
    }
}
