// Stand-in for the game server (stubs/Server), not the real one: the account's essences:
// equipping and dropping them in its slots, collecting them where they are found, exchanging
// them for items.
using System;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// Drop empties an unlocked slot (index below EssenceSlotCount); otherwise it holds the
        /// essence from now on, counting from 0 unless it held it already. An essence held in
        /// another slot is refused. The client gets the essences as they are either way.
        /// </summary>
        [Handles(GmPacketType.EditEssence)]
        private void EditEssence(Session session, GmEditEssence edit)
        {
            var essences = session.Account.Essences;
            var index = edit.Index;
            if (index >= 0 && index < session.Account.EssenceSlotCount)
            {
                if (edit.Drop)
                    essences[index] = Essence.None;
                else if (essences[index].EssenceType != edit.EssenceType && essences.All(a => a.EssenceType != edit.EssenceType))
                    essences[index] = new Essence { EssenceType = edit.EssenceType, Amount = 0 };
            }

            SendEssences(session);
        }

        /// <summary>
        /// The item for its EssenceReward cost of the essence at the index, into the first free
        /// slot, at most MaxClaims times (0 = no limit); GmExchangeEssenceResp says whether.
        /// </summary>
        [Handles(GmPacketType.ExchangeEssence)]
        private void ExchangeEssence(Session session, GmExchangeEssence exchange)
        {
            var account = session.Account;
            Data.Items.TryGetValue(exchange.ItemType, out var item);
            var index = exchange.Index;
            account.EssenceRewardClaimCount.TryGetValue(exchange.ItemType, out var claims);
            var success = item != null && item.Reward != EssenceReward.None && index >= 0 && index < account.Essences.Length
                          && account.Essences[index].EssenceType == item.Reward.EssenceType && account.Essences[index].Amount >= item.Reward.Cost
                          && (item.Reward.MaxClaims == 0 || claims < item.Reward.MaxClaims)
                          && GiveItem(session, new Item(item.Type));
            if (success)
            {
                account.Essences[index].Amount -= item.Reward.Cost;
                account.EssenceRewardClaimCount[item.Type] = (byte)(claims + 1);
            }

            session.Send(new GmExchangeEssenceResp { Success = success });
            SendEssences(session);
        }

        /// <summary>
        /// A kill on a map whose essence the killer holds in a slot adds one of it.
        /// </summary>
        private void CollectEssence(Session session)
        {
            if (!Enum.TryParse<EssenceType>(session.Map.Definition.Attribute("essence")?.Value, out var type))
                return;
            var essences = session.Account.Essences;
            var index = Array.FindIndex(essences, a => a.EssenceType == type);
            if (index < 0)
                return;
            essences[index].Amount++;
            SendEssences(session);
        }

        public void SendEssences(Session session)
        {
            var account = session.Account;
            session.Send(new GmUpdateEssences
            {
                Essences = account.Essences.ToArray(),
                EssenceCount = account.EssenceSlotCount,
                EssenceMaxClaims = account.EssenceRewardClaimCount.ToDictionary(a => a.Key, a => a.Value)
            });
        }
    }
}
