// Stand-in for the game server (stubs/Server), not the real one: one client's connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using WelleMex.Packets.Game;

namespace Server.Game
{
    /// <summary>
    /// A connected client: its account once GmHello is accepted, the map it is on, its player
    /// object and character (null on the character-select map), and what its world holds: the
    /// objects it was sent and the id of its next GmUpdate (0 after each GmMapInfo).
    /// </summary>
    public class Session
    {
        public readonly TcpClient Client;
        public readonly NetworkStream Stream;
        public readonly string Address;

        public Account Account;
        public Character Character;
        public GameMap Map;
        public MapObject Player;

        /// <summary>
        /// True once the client asked for updates of the current map (GmStartUpdate).
        /// </summary>
        public bool Started;
        public int NextUpdateId;
        public readonly HashSet<int> Known = new HashSet<int>();

        /// <summary>
        /// The player's own shots by bullet id: the damage a hit by it does.
        /// </summary>
        public readonly Dictionary<int, int> Shots = new Dictionary<int, int>();

        /// <summary>
        /// The damage of the player's last ability projectiles, whose ids the client does not
        /// send.
        /// </summary>
        public int AbilityDamage;

        public Session(TcpClient client)
        {
            Client = client;
            Stream = client.GetStream();
            Address = client.Client.RemoteEndPoint?.ToString();
        }

        public void Send(GmPacket packet)
        {
            try
            {
                lock (this)
                    Stream.Write(packet.GetData());
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                // The client went away; its read loop ends and removes it.
            }
        }
    }
}
