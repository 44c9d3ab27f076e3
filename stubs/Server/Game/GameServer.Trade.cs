// Stand-in for the game server (stubs/Server), not the real one: trade between two players on
// one map (/trade, GmTradeChanged, GmTradeFinished).
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Game.Universal;
using WelleMex.Structures;

namespace Server.Game
{
    public partial class GameServer
    {
        /// <summary>
        /// The slots a trade offers: inventory 4-11, the eight the trade menu shows.
        /// </summary>
        private const int TradeFirst = 4, TradeSlots = 8;

        /// <summary>
        /// Two players trading: per side the bit mask of the slots it offers, how far it agreed
        /// (Changed, Accepted, Confirmed) and the items the other side was last shown of it.
        /// </summary>
        private class Trade
        {
            public readonly Session[] Sides;
            public readonly byte[] Offers = new byte[2];
            public readonly TradeStatus[] Agreed = { TradeStatus.Changed, TradeStatus.Changed };
            public readonly Item[][] Shown = new Item[2][];

            public Trade(Session a, Session b) => Sides = new[] { a, b };
        }

        private readonly List<Trade> _trades = new List<Trade>();

        /// <summary>
        /// Who asked whom to trade, until the other answers with /trade.
        /// </summary>
        private readonly Dictionary<Session, Session> _tradeRequests = new Dictionary<Session, Session>();

        private static Item[] TradeItems(Session session) => session.Character.Items.Skip(TradeFirst).Take(TradeSlots).ToArray();

        private Trade TradeOf(Session session, out int side)
        {
            var trade = _trades.FirstOrDefault(a => a.Sides.Contains(session));
            side = trade == null ? -1 : System.Array.IndexOf(trade.Sides, session);
            return trade;
        }

        /// <summary>
        /// /trade name: asks the player (GmTradeRequest), or, when that player asked first,
        /// opens the trade on both sides with the other's items (GmTradeStart).
        /// </summary>
        private void TradeCommand(Session session, string name)
        {
            var other = Named(name, session.Map);
            if (other == null || other == session || other.Character == null || session.Character == null)
            {
                Tell(session, $"No player named {name} here to trade with.", GameColor.ErrorRed);
                return;
            }

            if (TradeOf(session, out _) != null || TradeOf(other, out _) != null)
            {
                Tell(session, "A trade is already open.", GameColor.ErrorRed);
                return;
            }

            if (_tradeRequests.TryGetValue(other, out var asked) && asked == session)
            {
                _tradeRequests.Remove(other);
                _tradeRequests.Remove(session);
                var trade = new Trade(other, session);
                _trades.Add(trade);
                for (var i = 0; i < 2; i++)
                {
                    trade.Shown[1 - i] = TradeItems(trade.Sides[1 - i]);
                    trade.Sides[i].Send(new GmTradeStart { OtherName = trade.Sides[1 - i].Player.Get<string>(StatsType.Name), OtherItems = trade.Shown[1 - i], OtherIsNpc = false });
                }

                return;
            }

            _tradeRequests[session] = other;
            other.Send(new GmTradeRequest { From = session.Player.Get<string>(StatsType.Name) });
            Tell(session, $"You asked {other.Player.Get<string>(StatsType.Name)} to trade.", GameColor.InformativeYellow);
        }

        /// <summary>
        /// A side changes its offer (Selected = its slot mask) or agrees (Accepted, then
        /// Confirmed, Selected = the other's offer it agrees to). Each goes to the other side with
        /// this side's own offer; a changed offer undoes both sides' agreement. Both confirmed:
        /// the offered items change hands.
        /// </summary>
        [Handles(GmPacketType.TradeChanged)]
        private void TradeChanged(Session session, GmTradeChanged changed)
        {
            var trade = TradeOf(session, out var side);
            if (trade == null)
                return;
            var other = 1 - side;

            if (changed.Status == TradeStatus.Changed)
            {
                trade.Offers[side] = changed.Selected;
                trade.Agreed[0] = trade.Agreed[1] = TradeStatus.Changed;
            }
            else if (changed.Selected != trade.Offers[other] || changed.Status == TradeStatus.Confirmed && trade.Agreed[other] == TradeStatus.Changed)
            {
                return;
            }
            else
            {
                trade.Agreed[side] = changed.Status;
            }

            trade.Sides[other].Send(new GmTradeChanged { Selected = trade.Offers[side], Status = trade.Agreed[side] });
            if (trade.Agreed.All(a => a == TradeStatus.Confirmed))
                Exchange(trade);
        }

        [Handles(GmPacketType.TradeFinished)]
        private void TradeFinished(Session session, GmTradeFinished finished)
        {
            var trade = TradeOf(session, out _);
            if (trade != null)
                EndTrade(trade, TradeStatus.Canceled, "The trade was canceled.");
        }

        private void EndTrade(Trade trade, TradeStatus status, string line)
        {
            _trades.Remove(trade);
            foreach (var side in trade.Sides.Where(a => a.Player != null))
            {
                side.Send(new GmTradeFinished { Status = status });
                Tell(side, line, status == TradeStatus.Canceled ? GameColor.ErrorRed : GameColor.SuccessGreen);
            }
        }

        /// <summary>
        /// Each side's offered items leave it and go to free inventory slots of the other; the
        /// trade is canceled when one side has no room for what it gets.
        /// </summary>
        private void Exchange(Trade trade)
        {
            var given = new List<Item>[2];
            for (var i = 0; i < 2; i++)
            {
                var items = trade.Sides[i].Character.Items;
                given[i] = Enumerable.Range(0, TradeSlots).Where(a => (trade.Offers[i] >> a & 1) == 1)
                    .Select(a => items[TradeFirst + a]).Where(a => !a.IsBlank).ToList();
            }

            for (var i = 0; i < 2; i++)
            {
                var free = TradeItems(trade.Sides[i]).Count(a => a.IsBlank) + given[i].Count;
                if (free < given[1 - i].Count)
                {
                    EndTrade(trade, TradeStatus.Canceled, "The trade was canceled: not enough room.");
                    return;
                }
            }

            for (var i = 0; i < 2; i++)
                for (var slot = 0; slot < TradeSlots; slot++)
                    if ((trade.Offers[i] >> slot & 1) == 1)
                        trade.Sides[i].Character.Items[TradeFirst + slot] = Item.Blank;

            for (var i = 0; i < 2; i++)
            {
                var items = trade.Sides[i].Character.Items;
                foreach (var item in given[1 - i])
                    items[Enumerable.Range(TradeFirst, TradeSlots).First(a => items[a].IsBlank)] = item;
                UpdatePlayer(trade.Sides[i]);
            }

            EndTrade(trade, TradeStatus.Confirmed, "Trade done.");
        }

        /// <summary>
        /// Ends trades whose side left the map or the game; when a side's items change (swap,
        /// loot...), the other is shown them anew (GmTradeItems) and that side's offer is undone.
        /// </summary>
        [Ticks]
        private void Trades(GameMap map, long nowMs)
        {
            foreach (var trade in _trades.ToList())
            {
                var a = trade.Sides[0];
                if (trade.Sides.Any(c => c.Player == null || c.Character == null || c.Map != a.Map || !Sessions.Contains(c)))
                {
                    EndTrade(trade, TradeStatus.Canceled, "The trade was canceled.");
                    continue;
                }

                for (var i = 0; i < 2; i++)
                {
                    var items = TradeItems(trade.Sides[i]);
                    if (items.SequenceEqual(trade.Shown[i]))
                        continue;
                    trade.Shown[i] = items;
                    trade.Offers[i] = 0;
                    trade.Agreed[0] = trade.Agreed[1] = TradeStatus.Changed;
                    trade.Sides[1 - i].Send(new GmTradeItems { Items = items });
                }
            }
        }
    }
}
