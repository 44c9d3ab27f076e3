/*
 * Item struct reported as "Key" that also takes the text of an optional Dungeon element; Dungeon
 * stays an empty string when that element is absent.
 */
using System;
using FensaLia.Data;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class KeyStruct : ItemStruct
    {
        public String Dungeon = "";

        public override string handles { get { return "Key"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            if (elem.Element("Dungeon") != null)
            {
                Dungeon = elem.Element("Dungeon").Value;
            }
        }
    }
}
