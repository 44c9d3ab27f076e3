/*
 * Reads a named challenge group and its minimum level from an XML element, and indexes each
 * Challenge child by its own id.
 */
using System.Xml.Linq;
using System.Collections.Generic;

namespace FensaLia.Main.Src {
    public class ChallengeGroup {
        public byte MinLevel;
        public string Name;
        public Dictionary<byte, ChallengeStruct> Challenges;

        public ChallengeGroup(XElement Elem) {
            Name = Elem.Attribute("id").Value;
            MinLevel = byte.Parse(Elem.Attribute("level").Value);
            Challenges = new Dictionary<byte, ChallengeStruct>();

            foreach (XElement child in Elem.Elements("Challenge")) {
                ChallengeStruct cs = new ChallengeStruct(child);
                // Add throws on a repeated id, so duplicate Challenge ids abort loading the whole
                // group.
                Challenges.Add(cs.Id, cs);
            }
        }
    }
}
