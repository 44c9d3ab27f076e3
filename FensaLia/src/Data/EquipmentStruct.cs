/*
 * Extends item parsing with combat and use data. After ItemStruct's fields are read, each
 * Projectile child becomes a ProjInfo and each StatusEffect child becomes an AddEffect, in
 * document order. The remaining values come from optional single elements and keep their field
 * defaults when those are absent: RateOfFire 1, NumProj 1 and 0 for the rest. Both arrays are
 * rebuilt on every Parse call, so they are empty rather than null when there are no children.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class EquipmentStruct : ItemStruct
    {
        public double RateOfFire = 1;
        public ProjInfo[] Projectiles = new ProjInfo[0];
        public AddEffect[] Effects = new AddEffect[0];
        public byte NumProj = 1;
        public short Tier;
        public short ManaCost;
        public short HealthCost;
        public short Angle;
        public bool Reanimates;
        public int Cooldown;
        public int Value;

        public override string handles { get { return "Equipment"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            if(elem.Element("RateOfFire") != null)
            {
                RateOfFire = parseDouble(elem.Element("RateOfFire").Value);
            }
            List<ProjInfo> projectiles = new List<ProjInfo>();
            List<AddEffect> effects;
            foreach (var node in elem.Elements("Projectile"))
            {
                projectiles.Add(ProjInfo.Parse(node));
            }
            Projectiles = projectiles.ToArray();
            if (elem.Element("Tier") != null)
            {
                Tier = short.Parse(elem.Element("Tier").Value);
            }
            if (elem.Element("ManaCost") != null)
            {
                ManaCost = short.Parse(elem.Element("ManaCost").Value);
            }
            if (elem.Element("HealthCost") != null)
            {
                HealthCost = short.Parse(elem.Element("HealthCost").Value);
            }
            if (elem.Element("Value") != null)
            {
                Value = int.Parse(elem.Element("Value").Value);
            }
            if (elem.Element("NumProj") != null)
            {
                NumProj = byte.Parse(elem.Element("NumProj").Value);
            }
            if (elem.Element("Angle") != null)
            {
                Angle = short.Parse(elem.Element("Angle").Value);
            }
            if (elem.Element("Cooldown") != null)
            {
                // Cooldown is read as seconds and stored in milliseconds, truncated by the int
                // cast: "0.75" gives 750 and "2.5" gives 2500.
                Cooldown = (int)(parseDouble(elem.Element("Cooldown").Value) * 1000);
            }
            // Reanimates depends only on whether the element is present; its content is ignored.
            Reanimates = elem.Element("Reanimates") != null;
            effects = new List<AddEffect>();
            foreach (var node in elem.Elements("StatusEffect"))
            {
                effects.Add(new AddEffect(node));
            }
            Effects = effects.ToArray();
        }
    }
}
