/*
 * Parses one challenge from XML into its name, id and tier count, plus per-tier descriptions,
 * optional gold rewards, progression text and string lists, all keyed by zero-based tier.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using FensaLia.Data;

namespace FensaLia.Main.Src {
    public class ChallengeStruct {
        public byte Id;
        public byte Tiers;
        public string Name;
        public Dictionary<byte, string> Descriptions;
        public Dictionary<byte, int> Golds;
        public Dictionary<byte, string> Progression;
        public Dictionary<byte, string[]> Lists;

        public ChallengeStruct(XElement Elem) {
            Name = Elem.Attribute("name").Value;
            Id = Byte.Parse(Elem.Attribute("id").Value);
            Tiers = Byte.Parse(Elem.Attribute("tiers").Value);

            Descriptions = new Dictionary<byte, string>();
            Golds = new Dictionary<byte, int>();
            Progression = new Dictionary<byte, string>();
            Lists = new Dictionary<byte, string[]>();

            foreach (XElement child in Elem.Elements("Description")) {
                // XML tiers are one-based and are stored one lower, so tier 1 becomes key 0; a
                // repeated tier makes Add throw.
                byte val = (byte)(Byte.Parse(child.Attribute("tier").Value) - 1);
                Descriptions.Add(val, child.Value);

                // Gold is optional per description, so a tier can have a Descriptions entry and no
                // Golds entry.
                if (child.Attribute("gold") != null)
                    Golds.Add(val, Int32.Parse(child.Attribute("gold").Value));
            }

            foreach (XElement child in Elem.Elements("Progression"))
                Progression.Add((byte)(Byte.Parse(child.Attribute("tier").Value) - 1), child.Value);

            // Each List body goes through Utils.componentsSplitByComma with an identity converter,
            // so the stored array holds the pieces as plain strings.
            foreach (XElement child in Elem.Elements("List"))
                Lists.Add((byte)(Byte.Parse(child.Attribute("tier").Value) - 1), Utils.componentsSplitByComma<string>(child.Value, a => a));
        }
    }
}
