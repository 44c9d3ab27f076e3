// Stand-in for the game server (stubs/Server), not the real one: attainments and their rewards,
// the daily gold attainments, the loot shrine, paying respects at graves, and what a kill adds
// to them (glory, essence, progress).
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Data.Entities;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// The prices the LootShrine and Grave buttons show, in gold and glory.
        /// </summary>
        public const int LootShrineCost = 15, RespectsCost = 6;

        /// <summary>
        /// Loot boost a shrine adds; the code leaves it open, the plainest is ten minutes.
        /// </summary>
        public const int LootBoostSeconds = 600;

        private readonly Dictionary<int, long> _lootBoostUntil = new Dictionary<int, long>();
        private readonly Dictionary<int, (DateTime Reset, AttainmentSaveData[] Data)> _dailyGold = new Dictionary<int, (DateTime, AttainmentSaveData[])>();

        /// <summary>
        /// The killer's character gains the enemy's experience as glory, collects the map's
        /// essence and counts the kill for its attainments.
        /// </summary>
        private void Killed(Session killer, MapObject enemy)
        {
            killer.Character.Glory += int.TryParse(((EnemyData)enemy.Data).Exp, out var exp) ? exp : 0;
            killer.Player?.Set(StatsType.Glory, killer.Character.Glory);
            CollectEssence(killer);
            Progress(killer, AttainmentType.EnemyKill);
        }

        /// <summary>
        /// Value "gold": the shrine's price buys LootBoostSeconds more loot boost (LootBoost stat,
        /// seconds left).
        /// </summary>
        [Activates("LootShrine")]
        private void LootShrine(Session session, MapObject shrine, GmActivateObject activate)
        {
            if (activate.Value != "gold" || !Pay(session, Currency.Gold, LootShrineCost))
            {
                Tell(session, "Not enough gold.", GameColor.ErrorRed);
                return;
            }

            var account = session.Account;
            _lootBoostUntil[account.Id] = Math.Max(Now, _lootBoostUntil.GetValueOrDefault(account.Id)) + LootBoostSeconds * 1000L;
            session.Player.Set(StatsType.LootBoost, LootBoostLeft(account));
            Progress(session, AttainmentType.DungeonBoostLootShrine);
        }

        private short LootBoostLeft(Account account)
        {
            return (short)Math.Clamp((_lootBoostUntil.GetValueOrDefault(account.Id) - Now) / 1000, 0, short.MaxValue);
        }

        /// <summary>
        /// Value "glory": paying respects costs the character RespectsCost glory.
        /// </summary>
        [Activates("Grave")]
        private void Grave(Session session, MapObject grave, GmActivateObject activate)
        {
            if (activate.Value != "glory" || !Pay(session, Currency.Glory, RespectsCost))
            {
                Tell(session, "Not enough glory.", GameColor.ErrorRed);
                return;
            }

            Tell(session, $"You paid respects to {grave.Get<string>(StatsType.Name)}.", GameColor.SuccessGreen);
            Progress(session, AttainmentType.PlayerRespectOtherGrave);
        }

        /// <summary>
        /// The account's progress on an attainment, kept with the account (/account/auth sends it).
        /// </summary>
        private static AttainmentSaveData SaveData(Account account, Attainment attainment)
        {
            if (!account.AttainmentsSaveData.TryGetValue(attainment.Type, out var data))
                account.AttainmentsSaveData[attainment.Type] = data = AttainmentSaveData.FromAttainment(attainment);
            return data;
        }

        /// <summary>
        /// The account's daily gold progress of today (UTC), new each day; entering the game
        /// counts for AccountDailyLogin.
        /// </summary>
        private (DateTime Reset, AttainmentSaveData[] Data) DailyGold(Account account)
        {
            if (!_dailyGold.TryGetValue(account.Id, out var daily) || DateTime.UtcNow >= daily.Reset)
            {
                var daySaveData = State.Accounts.DailyGold.Select(AttainmentSaveData.FromAttainment).ToArray();
                for (var i = 0; i < daySaveData.Length; i++)
                    Advance(State.Accounts.DailyGold[i], daySaveData[i], AttainmentType.AccountDailyLogin);
                _dailyGold[account.Id] = daily = (DateTime.UtcNow.Date.AddDays(1), daySaveData);
            }

            return daily;
        }

        private void SendDailyGold(Session session)
        {
            var daily = DailyGold(session.Account);
            var attainments = State.Accounts.DailyGold;
            session.Send(new GmDailyGold
            {
                NextDailyReset = daily.Reset,
                DailyGold = new DailyGold { Id = daily.Reset.AddDays(-1).ToString("yyyy-MM-dd"), EasyAttainment = attainments[0], MediumAttainment = attainments[1], HardAttainment = attainments[2], NextReset = daily.Reset },
                DailyGoldSaveData = DailySaveData(daily.Data)
            });
        }

        private static DailyGoldSaveData DailySaveData(AttainmentSaveData[] data) => new DailyGoldSaveData { DailyData1 = data[0], DailyData2 = data[1], DailyData3 = data[2] };

        /// <summary>
        /// Counts amount for every attainment (daily ones included) whose current class is of
        /// that kind; the client gets the changed progress.
        /// </summary>
        public void Progress(Session session, AttainmentType kind, int amount = 1)
        {
            var account = session.Account;
            foreach (var attainment in State.Accounts.Attainments)
            {
                var data = SaveData(account, attainment);
                if (Advance(attainment, data, kind, amount))
                    session.Send(new GmUpdateAttainmentSaveData { Data = data });
            }

            var daily = DailyGold(account);
            var changed = false;
            for (var i = 0; i < daily.Data.Length; i++)
                changed |= Advance(State.Accounts.DailyGold[i], daily.Data[i], kind, amount);
            if (changed)
                session.Send(new GmUpdateDailyGold { DailyGold = DailySaveData(daily.Data) });
        }

        /// <summary>
        /// Adds amount to the current stage of the current class when it is of that kind; a
        /// stage whose Amount is reached is completed and the count goes on in the next one
        /// (then the next class).
        /// </summary>
        private static bool Advance(Attainment attainment, AttainmentSaveData data, AttainmentType kind, int amount = 1)
        {
            if (data.Completed || attainment.Classes[data.ClassIndex].Attainment != kind)
                return false;

            var stages = attainment.Classes[data.ClassIndex].Stages;
            var classData = data.ClassSaveData[data.ClassIndex];
            var total = classData.StageSaveData[classData.StageIndex].Amount + amount;
            classData.StageSaveData[classData.StageIndex].Amount = total;
            while (!classData.Completed && total >= stages[classData.StageIndex].Amount)
            {
                classData.StageSaveData[classData.StageIndex].Completed = true;
                if (classData.StageIndex + 1 < stages.Length)
                    classData.StageSaveData[++classData.StageIndex].Amount = total;
                else
                    classData.Completed = true;
            }

            if (classData.Completed && data.ClassIndex + 1 < attainment.Classes.Length)
                data.ClassIndex++;
            else if (classData.Completed)
                data.Completed = true;
            return true;
        }

        /// <summary>
        /// A completed, unclaimed stage (of today's daily gold when IsDailyGold, AttainmentType
        /// -1 to -3) gives its rewards once: GmClaimAttainmentRewardResult, then the progress.
        /// </summary>
        [Handles(GmPacketType.ClaimAttainmentReward)]
        private void ClaimAttainmentReward(Session session, GmClaimAttainmentReward claim)
        {
            var account = session.Account;
            var daily = DailyGold(account);
            var attainments = claim.IsDailyGold ? State.Accounts.DailyGold : State.Accounts.Attainments;
            var index = Array.FindIndex(attainments, a => a.Type == claim.AttainmentType);
            var data = index < 0 ? null : claim.IsDailyGold ? daily.Data[index] : SaveData(account, attainments[index]);
            var stage = data != null && claim.ClassIndex < data.ClassSaveData.Length && claim.StageIndex < data.ClassSaveData[claim.ClassIndex].StageSaveData.Length
                ? data.ClassSaveData[claim.ClassIndex].StageSaveData[claim.StageIndex]
                : null;
            if (stage == null || !stage.Completed || stage.Claimed)
            {
                session.Send(new GmClaimAttainmentRewardResult { Success = false, Message = "There is no reward to claim." });
                return;
            }

            stage.Claimed = true;
            foreach (var reward in attainments[index].Classes[claim.ClassIndex].Stages[claim.StageIndex].Rewards)
            {
                stage.ClaimedCount[reward.GetHashCode()] = (short)(stage.ClaimedCount.GetValueOrDefault(reward.GetHashCode()) + 1);
                Give(session, reward);
            }

            session.Send(new GmClaimAttainmentRewardResult { Success = true, Message = "" });
            if (claim.IsDailyGold)
                session.Send(new GmUpdateDailyGold { DailyGold = DailySaveData(daily.Data) });
            else
                session.Send(new GmUpdateAttainmentSaveData { Data = data });
        }

        /// <summary>
        /// Gold goes to the account, an item (by id) into the character's first free slots.
        /// </summary>
        private void Give(Session session, AttainmentReward reward)
        {
            if (reward.Type == AttainmentRewardEnum.Gold)
            {
                session.Account.Gold += reward.Amount;
                session.Player?.Set(StatsType.Gold, session.Account.Gold);
            }
            else if (reward.Type == AttainmentRewardEnum.Item && Data.Items.Values.FirstOrDefault(a => a.Id == reward.Item) is { } item)
            {
                for (var i = 0; i < reward.Amount; i++)
                    GiveItem(session, new Item(item.Type));
            }
        }
    }
}
