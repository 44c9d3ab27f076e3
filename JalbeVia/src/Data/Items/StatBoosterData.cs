/*
 * Collects the StatBoost elements into Boosts, keyed by stat, after the item parsing.
 */
#region

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using JalbeVia.Structures;

#endregion

namespace JalbeVia.Data.Items
{
    public class StatBoosterData : ItemData
    {
        public Dictionary<PlayerStat, short> Boosts = new Dictionary<PlayerStat, short>();

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Type stat = typeof (PlayerStat);
            foreach (XElement booster in element.Elements("StatBoost"))
            {
                var boost = short.Parse(booster.Value);
                // The stat attribute may be a member name or a number, and names are
                // case-sensitive. A repeated stat keeps its last boost.
                var type = (PlayerStat) Enum.Parse(stat, booster.Attribute("stat").Value);

                Boosts[type] = boost;
            }
        }
    }
}
