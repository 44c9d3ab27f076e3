/*
 * A trade request popup from the named sender. Trade sends a "/trade" chat command naming that
 * player, while Ignore only lets the base class remove the popup.
 */
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Nodes;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.UI.Menus.Requests
{
    public class TradeRequest: GameRequest
    {
        private readonly string _otherName;

        protected override string OkayText => "Trade";
        protected override string CancelText => "Ignore";

        /// <summary>
        /// packet.From is used both as the bold line and as the trade target.
        /// </summary>
        public TradeRequest(GmTradeRequest packet, Vector2 size, GameRequestsManager manager) : base("Trade with", packet.From, size, manager)
        {
            _otherName = packet.From;
        }

        protected override void OkayPressed()
        {
            string command = $"/trade {_otherName}".Trim();
            Client.SendPacket(new GmChat { Text = command });
        }

        protected override void CancelPressed()
        {
            return;
        }
    }
}
