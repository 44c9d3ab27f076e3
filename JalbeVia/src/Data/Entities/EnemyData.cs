/*
 * Extends the entity parsing with experience data, callout lines and several presence flags for
 * enemies. It must run base.Parse first, because the HealthScale default reads Quest, which
 * EntityData sets.
 */
#region

using System.Xml.Linq;

#endregion

namespace JalbeVia.Data.Entities
{
    public class EnemyData : EntityData
    {
        public int Level;
        public string[] EntranceCallouts;
        public string[] TauntCallouts;
        public string[] DeathCallouts;
        public bool CanTeleport;
        public bool HideName;
        public string HealthScale;
        public string Exp;
        public string GrantExp;
        public string Location;
        public string Dungeon;
        public string Difficulty;
        public bool Reforge;
        public bool EasterCounter;
        /// <summary>
        /// The enemy is not drawn on the minimap.
        /// </summary>
        public bool NoMinimap;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            // The attributes are read only when an Exp element exists. Otherwise Level stays 0 and
            // Exp, GrantExp, Location, Dungeon and Difficulty stay null.
            if (ElementExists(element, "Exp"))
            {
                GrantExp = AttributeValue(element.Element("Exp"), "grantexp", "false");
                Level = int.Parse(AttributeValue(element.Element("Exp"), "level", "0"));
                Location = AttributeValue(element.Element("Exp"), "location", "unset");
                Dungeon = AttributeValue(element.Element("Exp"), "dungeon", "unset");
                Difficulty = AttributeValue(element.Element("Exp"), "difficulty", "unset");
                // Exp keeps the element's text as a string; unlike Level, it is not parsed to a
                // number.
                Exp = ElementValue(element, "Exp", "unset");
            }
            // A callout without a type attribute, or with any other type, is ignored. A later
            // callout of the same type replaces the earlier array, and a type with no callout
            // leaves its array null.
            foreach (XElement callout in element.Elements("CyvatroCallout"))
            {
                var attr = callout.Attribute("type");
                if (attr != null)
                    switch (attr.Value)
                    {
                        case "entrance":
                            // Several lines are packed into one element separated by '|', so "a|b"
                            // gives two entries.
                            EntranceCallouts = callout.Value.Split('|');
                            break;
                        case "taunt":
                            TauntCallouts = callout.Value.Split('|');
                            break;
                        case "death":
                            DeathCallouts = callout.Value.Split('|');
                            break;
                    }
            }
            CanTeleport = ElementExists(element, "CanTeleport");
            HideName = ElementExists(element, "HideName");
            // A quest entity defaults to "All" and any other entity to "Nearby" when no
            // HealthScale element is given.
            HealthScale = ElementValue(element, "HealthScale", Quest ? "All" : "Nearby");
            Reforge = ElementExists(element, "Reforge");
            EasterCounter = ElementExists(element, "EasterCounter");
            NoMinimap = ElementExists(element, "NoMinimap");
        }
    }
}
