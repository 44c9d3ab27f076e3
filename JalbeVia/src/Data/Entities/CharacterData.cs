/*
 * Extends the entity parsing with a playability flag, slot types, starting equips, stat
 * descriptions, difficulty and unlock text. It runs after EntityData's Parse, so the shared fields
 * are already set.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Structures;
using JalbeVia.Tools;

#endregion

namespace JalbeVia.Data.Entities
{
    public class CharacterData : EntityData
    {
        public bool NotPlayable;
        public SlotType[] SlotTypes;
        public short[] Equips;
        public Dictionary<PlayerStat, StatDesc> Stats;
        public int Difficulty;
        public string UnlockText;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            NotPlayable = ElementExists(element, "NotPlayable");
            // Slot names are parsed case-insensitively. The default text gives four slots, and an
            // unknown name makes Enum.Parse throw.
            SlotTypes =
                StringUtils.FromElementsSplitByComma(ElementValue(element, "SlotTypes", "0,0,0,0"),
                        a => (SlotType) Enum.Parse(typeof (SlotType), a, true))
                    .ToArray();
            Equips = StringUtils.FromElementsSplitByComma(
                ElementValue(element, "Equips", "-1,-1,-1,-1"), StringUtils.ParseShort).ToArray();
            // ToDictionary throws if two Stat elements describe the same stat.
            Stats = element.Elements("Stat")
                .Select(StatDesc.Handle).ToDictionary(a => a.Stat);
            // int.Parse throws if Difficulty is not a whole number.
            Difficulty = int.Parse(ElementValue(element, "Difficulty", "1"));
            UnlockText = ElementValue(element, "Unlock", "");
        }
    }
}
