/*
 * Declares a plain class with no base type and no fields, whose only member is a parameterless
 * constructor, in the same namespace as the essence slot menus.
 */
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Data;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Net.Sockets;
using WelleMex.Packets;
using FensaLia.Darza.Game.Objects;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;

namespace FensaLia.Darza.Game.UI.Menus.Essences
{
    /// <summary>
    /// Holds no state or behaviour; constructing it does nothing.
    /// </summary>
    public class DiscoveredEssencesNode
    {

        /// <summary>
        /// The body is empty, so creating an instance sets nothing up and needs no other calls
        /// before or after it.
        /// </summary>
        public DiscoveredEssencesNode()
        {
        }
    }
}
