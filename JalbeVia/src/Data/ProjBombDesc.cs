using System.Xml.Linq;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A thrown bomb (a Projectile element with Path Bomb): it lands on the target after Delay
    /// seconds and hits everything within Radius. Heals makes it heal instead of damage;
    /// HitsPlayers makes it hit players rather than enemies. When DamageIncrement is above 0,
    /// the damage grows by IncDamage for every DamageIncrement tiles between thrower and target.
    /// Color (hex RRGGBB, or RRGGBBAA) tints the warning circle, Particles the area effect.
    /// </summary>
    public class ProjBombDesc : ProjDesc
    {
        public float Radius;
        public float Delay;
        public bool Heals;
        public bool HitsPlayers;
        public GameColor Color;
        public AoeParticles Particles;
        public float DamageIncrement;
        public int IncDamage;

        protected override void Parse(XElement e)
        {
            base.Parse(e);
            Radius = (float)Double(e, "Radius", 1);
            Delay = (float)Double(e, "Delay", 1);
            Heals = XmlUtils.Exists(e, "Heals");
            HitsPlayers = XmlUtils.Exists(e, "HitsPlayers");
            Color = ColorParser.Parse(XmlUtils.String(e, "Color", false) ?? "FF0000");
            Particles = (XmlUtils.String(e, "Particles", false) ?? "None").ToEnum<AoeParticles>();
            DamageIncrement = (float)Double(e, "DamageIncrement", 0);
            IncDamage = XmlUtils.Int(e, "IncDamage", 0);
        }
    }
}
