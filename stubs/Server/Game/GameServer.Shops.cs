// Stand-in for the game server (stubs/Server), not the real one: shops: BuyableItem objects that
// sell an item for gold, glory or platinum, and emotes and titles bought with GmBuyItem.
using System;
using System.Linq;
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
        /// The shops of the map show their Maps.xml item (ItemSet) and its prices: the gold,
        /// glory and platinum attributes as CostRealm, CostFame and CostPlatinum.
        /// </summary>
        [Ticks]
        private void Shops(GameMap map, long now)
        {
            foreach (var shop in map.Objects.Values.Where(a => a.Data.Class == "BuyableItem" && a.Get<short>(StatsType.ItemSet) == 0))
            {
                shop.Set(StatsType.ItemSet, JalbeVia.Tools.StringUtils.ParseShort(shop.Attribute("item")));
                foreach (var (name, stat) in new[] { ("gold", StatsType.CostRealm), ("glory", StatsType.CostFame), ("platinum", StatsType.CostPlatinum) })
                    if (shop.Attribute(name) != null)
                        shop.Set(stat, int.Parse(shop.Attribute(name)));
            }
        }

        /// <summary>
        /// Value "Currency|item id": the shop's item for its price in that currency, into the
        /// first free slot. Refused with a chat line when the shop does not sell it so, the
        /// inventory is full or the currency short.
        /// </summary>
        [Activates("BuyableItem")]
        private void BuyableItem(Session session, MapObject shop, GmActivateObject activate)
        {
            var parts = activate.Value.Split('|');
            var item = Data.Items[shop.Get<short>(StatsType.ItemSet)];
            var price = parts.Length == 2 && parts[1] == item.Id ? shop.Attribute(parts[0].ToLowerInvariant()) : null;
            if (price == null || !Enum.TryParse<Currency>(parts[0], true, out var currency))
                Tell(session, "This is not sold for that.", GameColor.ErrorRed);
            else if (session.Character == null || session.Character.Items.Skip(4).All(a => !a.IsBlank))
                Tell(session, "Your inventory is full.", GameColor.ErrorRed);
            else if (!Pay(session, currency, int.Parse(price)))
                Tell(session, $"Not enough {currency}.", GameColor.ErrorRed);
            else
            {
                GiveItem(session, new Item(item.Type));
                Tell(session, $"You bought {item.Id}.", GameColor.SuccessGreen);
            }
        }

        /// <summary>
        /// Buys an emote or a title item for its Price: GmBuyItemAck, then the account's
        /// unlocked emotes or titles. Refused (the ack's Error) when it is not for sale, already
        /// had or the currency short.
        /// </summary>
        [Handles(GmPacketType.BuyItem)]
        private void BuyItem(Session session, GmBuyItem buy)
        {
            var account = session.Account;
            Data.Items.TryGetValue(buy.ItemType, out var item);
            string error = null;
            if (item == null || item.Price <= 0 || !(item.Emote || item.GivesTitle))
                error = "That is not for sale.";
            else if (item.Emote ? account.Emotes.Contains(item.Type) : account.TitlesUnlocked.Contains(item.TitleType))
                error = "You have it already.";
            else if (!Pay(session, item.Currency, item.Price))
                error = $"Not enough {item.Currency}.";

            session.Send(new GmBuyItemAck { Error = error ?? "", ItemType = buy.ItemType });
            if (error != null)
                return;
            if (item.Emote)
            {
                account.Emotes.Add(item.Type);
                session.Send(new GmUpdateEmotes { Emotes = account.Emotes.ToArray() });
            }
            else
            {
                account.TitlesUnlocked.Add(item.TitleType);
                session.Send(new GmUpdateTitlesUnlocked { TitlesUnlocked = account.TitlesUnlocked.ToList() });
            }
        }

        /// <summary>
        /// Takes the price from the account's gold or platinum or the character's glory and shows
        /// the new balance; false when short (or another currency).
        /// </summary>
        public bool Pay(Session session, Currency currency, int price)
        {
            var account = session.Account;
            switch (currency)
            {
                case Currency.Gold when account.Gold >= price:
                    account.Gold -= price;
                    session.Player?.Set(StatsType.Gold, account.Gold);
                    return true;
                case Currency.Platinum when account.Platinum >= price:
                    account.Platinum -= price;
                    session.Player?.Set(StatsType.Platinum, account.Platinum);
                    return true;
                case Currency.Glory when session.Character != null && session.Character.Glory >= price:
                    session.Character.Glory -= price;
                    session.Player?.Set(StatsType.Glory, session.Character.Glory);
                    return true;
                default:
                    return false;
            }
        }
    }
}
