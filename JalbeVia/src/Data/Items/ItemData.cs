/*
 * Reads an item's settings from XML after GameObjectData's parsing. Most values are flags set when
 * a child element exists, or numbers parsed from element text or attributes with defaults. Some
 * groups are read only when a controlling element or flag is present: Price, Hat, Emote,
 * GivesTitle, Spawns and EssenceReward. The subclasses call this Parse first and then read their
 * own elements.
 */
#region

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using JalbeVia.Structures;
using JalbeVia.Tools;

#endregion

namespace JalbeVia.Data.Items
{
    public class ItemData : GameObjectData
    {
        public SlotType SlotType;
        public byte BagType;
        public bool Consumable;
        public byte MaxStack;
        public int RestoreHp;
        public int RestoreMp;
        public bool Backpack;
        public Dictionary<PlayerStat, short> StatIncrease = new Dictionary<PlayerStat, short>();
        public EssenceReward Reward = EssenceReward.None;
        public bool RemoveSkin;
        public bool RemoveLargeTextile;
        public bool RemoveSmallTextile;
        public bool RemoveHat;
        public bool Hat;
        public bool HatBehind;
        public bool HatFront;
        public float OffsetX;
        public float OffsetY;
        public float OffsetRotation;
        public bool Generator;
        public float Scale;
        public bool Emote;
        public string EmoteCommand;
        public bool Admin;
        public bool EventItem;
        public bool QuestItem;
        public bool CraftingMaterial;
        public bool NoWiki;
        public string WikiNote;
        public bool NoSwap;
        public Currency Currency;
        public int Price;
        public int PurchaseAmount;
        public int ConsumeLimit;
        public string ConvertOnMaxStack;
        public string Filter;
        public bool MeasureTime;
        public bool MeasureDPS;
        public bool MeasureTPS;
        public bool MeasureHPS;
        public bool MeasureMPS;
        public bool MeasureBossDamage;
        public bool GivesTitle;
        public short TitleType;
        public string[] RollGroups;
        public short Spawns;
        public short SpawnsMax;
        public double ConsumeCooldown;
        /// <summary>
        /// Second line under the item name in tooltips, drawn in Color; empty for none.
        /// </summary>
        public string SubDesc = "";
        public GameColor Color;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            // Without a Price element, Currency keeps its default value and Price and
            // PurchaseAmount stay 0.
            if (ElementExists(element, "Price"))
            {
                // Enum.Parse accepts either a member name or a numeric string, and the default "0"
                // is numeric.
                Currency = (Currency) Enum.Parse(typeof (Currency),
                    AttributeValue(element.Element("Price"), "currency", "0"));
                Price = int.Parse(ElementValue(element, "Price", "0"));
                PurchaseAmount = int.Parse(AttributeValue(element.Element("Price"), "amount", "1"));
            }

            // Unlike CharacterData's slot parsing, no ignoreCase flag is passed, so member names
            // here must match case exactly.
            SlotType = (SlotType) Enum.Parse(typeof (SlotType), ElementValue(element, "SlotType", "0"));
            BagType = byte.Parse(ElementValue(element, "BagType", "0"));
            Consumable = ElementExists(element, "Consumable");
            // MaxStack is a byte, so a Stacks value above 255 throws OverflowException.
            MaxStack = byte.Parse(ElementValue(element, "Stacks", "1"));
            RestoreHp = int.Parse(ElementValue(element, "RestoreHP", "0"));
            RestoreMp = int.Parse(ElementValue(element, "RestoreMP", "0"));
            Backpack = ElementExists(element, "Backpack");
            // The stat attribute must be a number, because it is parsed as a byte and then cast,
            // unlike StatBoosterData, which parses names. A missing attribute throws
            // NullReferenceException, and a repeated stat keeps its last amount.
            foreach (XElement elem in element.Elements("StatIncrease"))
            {
                var stat = (PlayerStat) byte.Parse(elem.Attribute("stat").Value);
                var amount = short.Parse(elem.Value);
                StatIncrease[stat] = amount;
            }
            if (ElementExists(element, "EssenceReward"))
            {
                XElement reward = element.Element("EssenceReward");
                // The element text is read as a byte, 0 to 255, and then cast to EssenceType.
                int type = byte.Parse(ElementValue(element, "EssenceReward", "-1"));
                var cost = short.Parse(AttributeValue(reward, "cost", "-1"));
                var maxClaims = byte.Parse(AttributeValue(reward, "maxClaims", "0"));

                EssenceType essenceType = (EssenceType) type;
                Reward.EssenceType = essenceType;
                Reward.Cost = cost;
                Reward.MaxClaims = maxClaims;
            }
            RemoveSkin = ElementExists(element, "RemoveSkin");
            RemoveLargeTextile = ElementExists(element, "RemoveLargeTextile");
            RemoveSmallTextile = ElementExists(element, "RemoveSmallTextile");
            RemoveHat = ElementExists(element, "RemoveHat");
            Hat = ElementExists(element, "Hat");
            // HatBehind and HatFront stay false unless Hat is present. bool.Parse accepts "true"
            // or "false" in any case and throws on other text.
            if (Hat)
            {
                HatBehind = bool.Parse(AttributeValue(element.Element("Hat"), "behind", "false"));
                HatFront = bool.Parse(AttributeValue(element.Element("Hat"), "front", "false"));
            }

            // float.Parse uses the invariant culture, so "0.5" is read with a dot decimal separator
            // whatever the current culture is.
            OffsetX = float.Parse(ElementValue(element, "OffsetX", "0.0"), CultureInfo.InvariantCulture);
            OffsetY = float.Parse(ElementValue(element, "OffsetY", "0.0"), CultureInfo.InvariantCulture);
            OffsetRotation = float.Parse(ElementValue(element, "OffsetRotation", "0.0"), CultureInfo.InvariantCulture);
            Admin = ElementExists(element, "Admin");
            EventItem = ElementExists(element, "EventItem");
            QuestItem = ElementExists(element, "QuestItem");
            CraftingMaterial = ElementExists(element, "CraftingMaterial");
            Generator = ElementExists(element, "Generator");
            // Scale is 1.0 when absent.
            Scale = float.Parse(ElementValue(element, "Scale", "1.0"), CultureInfo.InvariantCulture);
            NoWiki = ElementExists(element, "NoWiki");
            WikiNote = ElementValue(element, "WikiNote", "Default");
            NoSwap = ElementExists(element, "NoSwap");
            Emote = ElementExists(element, "Emote");
            if (Emote)
            {
                // An Emote element without a command attribute throws NullReferenceException here.
                EmoteCommand = element.Element("Emote").Attribute("command").Value;
            }
            ConsumeLimit = int.Parse(ElementValue(element, "ConsumeLimit", "0"));
            ConvertOnMaxStack = ElementValue(element, "ConvertOnMaxStack", "");
            Filter = ElementValue(element, "Filter", "");
            MeasureTime = ElementExists(element, "MeasureTime");
            MeasureDPS = ElementExists(element, "MeasureDPS");
            MeasureTPS = ElementExists(element, "MeasureTPS");
            MeasureHPS = ElementExists(element, "MeasureHPS");
            MeasureMPS = ElementExists(element, "MeasureMPS");
            MeasureBossDamage = ElementExists(element, "MeasureBossDamage");
            GivesTitle = ElementExists(element, "GivesTitle");
            if (GivesTitle)
            {
                // TitleType is read only when GivesTitle is present; otherwise it stays 0.
                TitleType = short.Parse(ElementValue(element, "GivesTitle", "0"));
            }

            RollGroups = Array.Empty<string>();
            // Spawns is parsed from the default text even when the element is absent. SpawnsMax is
            // read only when the element exists and otherwise stays 0.
            Spawns = StringUtils.ParseShort(ElementValue(element, "Spawns", "0x0"));
            if (ElementExists(element, "Spawns"))
            {
                SpawnsMax =
                    StringUtils.ParseShort(AttributeValue(element.Element("Spawns"), "max", "-1"));
            }
            ConsumeCooldown = double.Parse(ElementValue(element, "ConsumeCooldown", "0.0"), CultureInfo.InvariantCulture);
            SubDesc = ElementValue(element, "SubDesc", "");
            // Color comes from the color attribute of the SubDesc element, with "FFFFFF" passed as
            // the fallback text.
            Color = ColorParser.Parse(AttributeValue(element.Element("SubDesc"), "color", "FFFFFF"));
        }
    }
}
