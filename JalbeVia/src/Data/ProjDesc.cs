using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// How a weapon or enemy fires one projectile, read from a Projectile element such as
    /// &lt;Projectile id="Arrow"&gt;&lt;Speed&gt;12&lt;/Speed&gt;&lt;Lifetime&gt;0.6&lt;/Lifetime&gt;...&lt;/Projectile&gt;.
    /// Id names the projectile object. Speed is in tiles per second and Lifetime in seconds, so
    /// the range is Speed x Lifetime. A Path of Bomb makes HandleProjectile return a ProjBombDesc.
    /// NumProj and RateOfFire are -1 when the projectile does not override the weapon's values;
    /// MaxSpeed is -1 when the speed stays constant.
    /// </summary>
    public class ProjDesc
    {
        public string Id;
        public ProjectilePath Path;
        public int MinDamage;
        public int MaxDamage;
        public short ManaDamage;
        public double DamageHealthPercent;
        public double DamageManaPercent;
        public double Speed;
        public double MaxSpeed;
        public double Lifetime;
        public double Size;
        public double RateOfFire;
        /// <summary>
        /// Sideways swing of Sin and Csin paths in tiles, and swings per second.
        /// </summary>
        public double Amplitude;
        public double Frequency;
        public bool Boomerang;
        public bool IgnoreArmor;
        public bool IgnoreEntity;
        public bool IgnoreTerrain;
        public bool NoFaceDirection;
        public int NumProj;
        public float AngleGap;
        /// <summary>
        /// Turn of this projectile from the aimed direction, in radians.
        /// </summary>
        public double AngleOffset;
        public float TetherDuration;
        public EffectDesc[] Effects;

        public static ProjDesc HandleProjectile(XElement e)
        {
            var path = (XmlUtils.String(e, "Path", false) ?? "Linear").ToEnum<ProjectilePath>();
            var desc = path == ProjectilePath.Bomb ? new ProjBombDesc() : new ProjDesc();
            desc.Parse(e);
            return desc;
        }

        /// <summary>
        /// Damage is read from MinDamage and MaxDamage, or a single Damage element for both.
        /// </summary>
        protected virtual void Parse(XElement e)
        {
            Id = XmlUtils.Attribute(e, "id");
            Path = (XmlUtils.String(e, "Path", false) ?? "Linear").ToEnum<ProjectilePath>();
            var damage = XmlUtils.Int(e, "Damage", 0);
            MinDamage = XmlUtils.Int(e, "MinDamage", damage);
            MaxDamage = XmlUtils.Int(e, "MaxDamage", damage);
            ManaDamage = short.Parse(XmlUtils.String(e, "ManaDamage", false) ?? "0");
            DamageHealthPercent = Double(e, "DamageHealthPercent", 0);
            DamageManaPercent = Double(e, "DamageManaPercent", 0);
            Speed = Double(e, "Speed", 1);
            MaxSpeed = Double(e, "MaxSpeed", -1);
            Lifetime = Double(e, "Lifetime", 1);
            Size = Double(e, "Size", 1);
            RateOfFire = Double(e, "RateOfFire", -1);
            Amplitude = Double(e, "Amplitude", 0);
            Frequency = Double(e, "Frequency", 1);
            Boomerang = XmlUtils.Exists(e, "Boomerang");
            IgnoreArmor = XmlUtils.Exists(e, "IgnoreArmor");
            IgnoreEntity = XmlUtils.Exists(e, "IgnoreEntity");
            IgnoreTerrain = XmlUtils.Exists(e, "IgnoreTerrain");
            NoFaceDirection = XmlUtils.Exists(e, "NoFaceDirection");
            NumProj = XmlUtils.Int(e, "NumProj", -1);
            AngleGap = (float)Double(e, "AngleGap", 0);
            AngleOffset = Double(e, "AngleOffset", 0);
            TetherDuration = (float)Double(e, "TetherDuration", 0);
            Effects = e.Elements("StatusEffect").Select(EffectDesc.Handle).ToArray();
        }

        /// <summary>
        /// Offset (x, y) from the start point after elapsed milliseconds, for a shot heading along
        /// the angle whose sine and cosine are given. Speed changes evenly from Speed to MaxSpeed
        /// over the lifetime when MaxSpeed is set; a boomerang flies out for half its lifetime and
        /// back for the other half. Sin paths swing sideways by Amplitude, Csin paths bend to one
        /// side and back; phase (0 or pi) mirrors the swing so paired shots cross. Returns true
        /// once the lifetime is used up, giving the final position.
        /// </summary>
        public bool GetPosition(int elapsed, float sin, float cos, ref float x, ref float y, float phase)
        {
            var lifetime = Lifetime;
            var t = elapsed / 1000d;
            var done = t >= lifetime;
            if (done)
                t = lifetime;

            double distance;
            if (Boomerang)
            {
                var half = lifetime / 2;
                distance = t <= half ? Distance(t) : Distance(half) - (Distance(t) - Distance(half));
            }
            else
            {
                distance = Distance(t);
            }

            double side = 0;
            var wave = 2 * Math.PI * Frequency * t;
            switch (Path)
            {
                case ProjectilePath.Sin:
                    side = Amplitude * Math.Sin(wave + phase);
                    break;
                case ProjectilePath.Csin:
                    side = Amplitude * (1 - Math.Cos(wave)) * Math.Cos(phase);
                    break;
            }

            x = (float)(distance * cos - side * sin);
            y = (float)(distance * sin + side * cos);
            return done;
        }

        /// <summary>
        /// Distance flown after t seconds.
        /// </summary>
        private double Distance(double t)
        {
            if (MaxSpeed == -1 || Lifetime <= 0)
                return Speed * t;
            return Speed * t + (MaxSpeed - Speed) * t * t / (2 * Lifetime);
        }

        protected static double Double(XElement e, string name, double defaultValue)
        {
            var value = XmlUtils.String(e, name, false);
            return value == null ? defaultValue : double.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
