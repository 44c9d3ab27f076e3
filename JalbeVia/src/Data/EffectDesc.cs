using System.Globalization;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A status effect an item or projectile applies, read from a StatusEffect (or Linger) element
    /// whose text names the StatusEffect, for example
    /// &lt;StatusEffect time="2" area="3" amount="10" level="1"&gt;Slowed&lt;/StatusEffect&gt;.
    /// Time is the duration in seconds (for a lingering damage area, the seconds between ticks),
    /// Area the radius (0 for the target only). LingerTime and Damage are used by lingering areas
    /// left on the ground: how long the area stays and the damage of each tick.
    /// </summary>
    public class EffectDesc
    {
        public StatusEffect Effect;
        public float Time;
        public float Area;
        public float Amount;
        public byte Level;
        public float LingerTime;
        public int Damage;

        public static EffectDesc Handle(XElement e)
        {
            return new EffectDesc
            {
                Effect = e.Value.Trim().ToEnum<StatusEffect>(),
                Time = Float(e, "time", 1),
                Area = Float(e, "area", 0),
                Amount = Float(e, "amount", 0),
                Level = byte.Parse(e.Attribute("level")?.Value ?? "1"),
                LingerTime = Float(e, "lingerTime", 0),
                Damage = int.Parse(e.Attribute("damage")?.Value ?? "0")
            };
        }

        private static float Float(XElement e, string attribute, float defaultValue)
        {
            var value = e.Attribute(attribute)?.Value;
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
