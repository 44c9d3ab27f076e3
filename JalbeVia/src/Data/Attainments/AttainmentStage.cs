/*
 * Holds one stage of an attainment class: a required Amount and its rewards, with copy, binary
 * write and binary read keeping the same field order.
 */
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data.Attainments
{
    public class AttainmentStage
    {
        public int Amount { get; set; }
        public int TotalAmount { get; set; }
        public AttainmentReward[] Rewards { get; set; }

        /// <summary>
        /// TotalAmount is not read from XML and stays 0 here; Rewards follow the order of the
        /// Reward children.
        /// </summary>
        public static AttainmentStage Parse(XElement e) => new AttainmentStage
        {
            Amount = int.Parse(XmlUtils.String(e, "Amount", true)),
            Rewards = e.Elements("Reward").Select(AttainmentReward.Parse).ToArray()
        };

        public AttainmentStage Clone() => new AttainmentStage
        {
            Amount = Amount,
            TotalAmount = TotalAmount,
            Rewards = Rewards.Select(reward => reward.Clone()).ToArray()
        };

        public void Write(ByteWriter w)
        {
            w.Write(Amount);
            w.Write(TotalAmount);

            // Rewards are prefixed by an Int32 count that Read uses to size the array before
            // reading each reward.
            w.Write(Rewards.Length);
            foreach (var i in Rewards)
                i.Write(w);
        }

        public void Read(ByteReader r)
        {
            Amount = r.ReadInt32();
            TotalAmount = r.ReadInt32();

            var totalRewards = r.ReadInt32();
            Rewards = new AttainmentReward[totalRewards];
            for (int i = 0; i < totalRewards; i++)
            {
                var reward = new AttainmentReward();
                reward.Read(r);
                Rewards[i] = reward;
            }
        }
    }
}
