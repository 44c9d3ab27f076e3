/*
 * A guild invitation popup. Join sends a "/join" chat command with the guild name, while Ignore
 * leaves it to the base class to remove the popup.
 */
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Nodes;
using WelleMex.Packets.Game.Client;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.UI.Menus.Requests
{
    public class JoinGuildRequest : GameRequest
    {
        private string _inviter;
        private readonly string _guild;

        protected override string OkayText => "Join";
        protected override string CancelText => "Ignore";

        public JoinGuildRequest(string inviter, string guild, Vector2 size, GameRequestsManager manager) : base($"{inviter} invited you to join", guild, size, manager)
        {
            _inviter = inviter;
            _guild = guild;
        }

        protected override void CancelPressed()
        {
            return;
        }

        protected override void OkayPressed()
        {
            // Trim removes surrounding whitespace from the command before it is sent as a chat
            // packet.
            string command = $"/join {_guild}".Trim();
            Client.SendPacket(new GmChat { Text = command });
        }
    }
}
