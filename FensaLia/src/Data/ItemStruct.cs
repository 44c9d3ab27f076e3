/*
 * Reads the fields that all item definitions share, on top of what ObjStruct reads. Parse must run
 * before IncreaseForStat, which reads the dictionary that Parse creates and returns 0 for any stat
 * the item does not raise. Blank builds the placeholder definition that XmlData stores under type
 * -1, with SlotType 255.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class ItemStruct : ObjStruct
    {
        public byte SlotType;
        public byte BagType;
        public bool Consumable;
        public Dictionary<PlayerStat, int> StatIncrease;
        public byte MaxStack;
        public int RestoreHP;
        public Tuple<string, string>[] Explain;

        public int IncreaseForStat(PlayerStat Stat)
        {
            if (StatIncrease.ContainsKey(Stat))
            {
                return StatIncrease[Stat];
            }
            else
            {
                return 0;
            }
        }

        public override string handles { get { return "Item"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            // SlotType and BagType are required, and Parse throws if either element is missing.
            SlotType = byte.Parse(elem.Element("SlotType").Value);
            BagType = byte.Parse(elem.Element("BagType").Value);
            Consumable = elem.Element("Consumable") != null;
            StatIncrease = new Dictionary<PlayerStat, int>();
            foreach (var node in elem.Elements("StatIncrease"))
            {
                PlayerStat attribute = (PlayerStat)byte.Parse(node.Attribute("stat").Value);
                int increase = int.Parse(node.Value);
                // Repeated StatIncrease entries for one stat add up, so two Attack entries of 3
                // and 4 store 7.
                if(StatIncrease.ContainsKey(attribute))
                {
                    StatIncrease[attribute] += increase;
                }
                else{
                    StatIncrease[attribute] = increase;
                }
            }
            if(elem.Element("Stacks") != null)
            {
                // Stacks is stored minus one, so Stacks 10 gives MaxStack 9; a value of 0 wraps to
                // 255 under default unchecked arithmetic.
                MaxStack = (byte)(byte.Parse(elem.Element("Stacks").Value) - 1);
            }
            if(elem.Element("RestoreHP") != null)
            {
                RestoreHP = int.Parse(elem.Element("RestoreHP").Value);
            }
            // Each Explain element becomes a pair of its title attribute and its text, in document
            // order; a missing title throws.
            XElement[] explainNodes = elem.Elements("Explain").ToArray();
            Explain = new Tuple<string,string>[explainNodes.Length];
            for(int i = 0; i < Explain.Length; i++)
            {
                XElement node = explainNodes[i];
                Explain[i] = new Tuple<string,string>(node.Attribute("title").Value, node.Value);
            }
        }

        public static ItemStruct Blank()
        {
            return new ItemStruct()
            {
                File = "Blank",
                Index = 0,
                Type = -1,
                SlotType = 255
            };
        }
    }
}
