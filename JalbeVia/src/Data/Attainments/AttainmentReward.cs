/*
 * Describes one reward of an attainment stage: its type, an amount, an optional item text and a
 * MaxRewards limit. It is parsed from XML, copied, and written to or read from the binary stream
 * in a fixed order.
 */
using JalbeVia.Tools;

using System;
using System.Linq;
using System.Xml.Linq;


namespace JalbeVia.Data.Attainments
{
    public class AttainmentReward
    {
        public int MaxRewards;

        public AttainmentRewardEnum Type { get; set; }
        public int Amount { get; set; }
        public string Item { get; set; }

        /// <summary>
        /// Combines Type, Amount and Item with the 17/23 scheme; MaxRewards is left out, and a null
        /// or empty Item adds nothing, so both hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = 17;
            hash = hash * 23 + this.Type.GetHashCode();
            hash = hash * 23 + this.Amount.GetHashCode();
            if (!string.IsNullOrEmpty(this.Item))
                hash = hash * 23 + HashString(this.Item);

            return hash;
        }

        /// <summary>
        /// Folds the characters from seed 23 as current * 31 + c; for "ab" that is (23 * 31 + 97) *
        /// 31 + 98 = 25208.
        /// </summary>
        public int HashString(string text) => text.Aggregate(23, (current, c) => current * 31 + c);

        public static AttainmentReward Parse(XElement e)
        {
            var reward = new AttainmentReward
            {
                Type = XmlUtils.Attribute(e, "type", true).ToEnum<AttainmentRewardEnum>()
            };

            // Item rewards take the element text as Item and the count attribute as Amount.
            // ClassUnlock takes only the text and leaves Amount at 0. Every other type parses the
            // text as Amount and sets Item to empty.
            switch (reward.Type)
            {
                case AttainmentRewardEnum.Item:
                    reward.Item = e.Value;
                    reward.Amount = int.Parse(XmlUtils.Attribute(e, "count", true));
                    break;
                case AttainmentRewardEnum.ClassUnlock:
                    reward.Item = e.Value;
                    break;
                default:
                    reward.Amount = int.Parse(e.Value);
                    reward.Item = string.Empty;
                    break;
            }
            reward.MaxRewards = int.Parse(XmlUtils.Attribute(e, "maxRewards", true));

            return reward;
        }

        public AttainmentReward Clone() => new AttainmentReward
        {
            Type = Type,
            Amount = Amount,
            Item = Item,
            MaxRewards = MaxRewards
        };

        public void Write(ByteWriter w)
        {
            w.Write((int)Type);
            w.Write(Amount);
            // A null or empty Item is written as a false flag alone, so Read leaves Item null on a
            // fresh instance.
            var hasItem = !string.IsNullOrEmpty(this.Item);
            w.Write(hasItem);
            if (hasItem)
                w.WriteString8(this.Item);

            w.Write(MaxRewards);
        }

        public void Read(ByteReader r)
        {
            Type = (AttainmentRewardEnum)r.ReadInt32();
            Amount = r.ReadInt32();
            if (r.ReadBool())
                this.Item = r.ReadString8();

            MaxRewards = r.ReadInt32();
        }
    }
}
