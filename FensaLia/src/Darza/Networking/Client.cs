/*
 * Keeps a single live game-server connection in the static _shared, along with a static table of
 * packet handlers keyed by packet type that outlives reconnects. Connect quietly disposes any
 * current client, opens a socket and records it as the pending attempt; when the attempt reports
 * back, the socket is promoted to _shared only if it is still the latest attempt, and otherwise it
 * is disposed. Incoming Ping packets are answered with a Pong directly, and all other packets go
 * to the registered handlers, where any handler that returns true is removed after running. A
 * dropped connection sends the UI back to the main menu through the world's main-thread queue.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Networking;
using JalbeVia.Tools;
using FensaLia.Darza.Game;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;

namespace FensaLia.Darza.Networking;

public class Client
{
    private readonly ProgramConnection<GmPacket> _connection;
    public bool Connected = true;
    public static string CurrentHost;
    public static string CurrentQueueToken = "";
    public static long CurrentCharacter = -1;
    public static string CurrentServerName = null;
    public static double Ping;
    public static DateTime LastPing;

    private static Client _shared;
    private static bool _connecting;
    private static Action<bool> _onConnect;
    /// <summary>
    /// Holds the most recent connection attempt; callbacks from older sockets compare unequal in
    /// ConnectionCallback and are discarded.
    /// </summary>
    private static ProgramConnection<GmPacket> _connectingSocket;

    /// <summary>
    /// Keyed by packet type; every read and write happens under lock(_handlers).
    /// </summary>
    private static readonly Dictionary<GmPacketType, List<Func<GmPacket, bool>>> _handlers =
        new Dictionary<GmPacketType, List<Func<GmPacket, bool>>>();

    #region Connection Methods

    public static DateTime lastPing;

    private Client(ProgramConnection<GmPacket> connection, Action<GmPacket> handler)
    {
        _connection = connection;
        // Routes incoming packets to the static dispatcher and server drops to Disconnected.
        _connection.HandlePacket = HandlePacket;
        _connection.ParsePacket = GmPacket.Parse;
        _connection.OnDisconnect = Disconnected;
    }

    public static void Disconnected(string reason)
    {
        Logger.Log(nameof(Client), $"Disconnect Reason: {reason} @ {CurrentHost}.");
        // The scene change is queued through World.Shared; if no world exists, nothing happens.
        World.Shared?.RunOnMainThread(w => { DarzaWindow.SetScene(new MainMenuScene()); });
    }

    public static void Disconnected()
    {
        Logger.Log(nameof(Client), $"Disconnected from server @ {CurrentHost}.");
        World.Shared?.RunOnMainThread(w => { DarzaWindow.SetScene(new MainMenuScene()); });
    }

    private void Send(GmPacket packet, Action callback = null)
    {
        _connection.Send(packet, callback);
    }

    /// <summary>
    /// Clearing OnDisconnect before disconnecting suppresses the main-menu redirect; with
    /// signalDisconnect true the handler stays wired.
    /// </summary>
    private void Dispose(string from, bool signalDisconnect = false)
    {
        if (!signalDisconnect)
            _connection.OnDisconnect = null;
        Logger.Log(nameof(Client), $"Connection Disposed From: {from}");
        _connection.Disconnect();
    }

    public static void Connect(string host, int port, Action<bool> callback)
    {
        if (_shared != null)
        {
            // The old client is disposed without signalling, so switching servers does not bounce
            // the player to the main menu.
            _shared.Dispose("Connecting to new server.");
            _shared = null;
        }

        _onConnect = callback;
        var socket = new ProgramConnection<GmPacket>(host, port, 5000);
        _connectingSocket = socket;
        socket.Connect(connected => ConnectionCallback(socket, connected));
    }

    public static void Connect(string host, Action<bool> callback)
    {
        if (_shared != null)
        {
            _shared.Dispose("Connecting from Queue.");
            _shared = null;
        }

        _onConnect = callback;
        var socket = new ProgramConnection<GmPacket>(host, 6410, 5000);
        _connectingSocket = socket;
        try
        {
            socket.Connect(connected => ConnectionCallback(socket, connected));
        }
        catch (Exception)
        {
        }
    }

    #endregion Connection Methods

    #region Handler Methods

    /// <summary>
    /// Adding the same delegate twice stores two entries, and each entry is called.
    /// </summary>
    public static void AddHandler(GmPacketType type, Func<GmPacket, bool> handler)
    {
        lock (_handlers)
        {
            if (_handlers.ContainsKey(type))
                _handlers[type].Add(handler);
            else
                _handlers[type] = new List<Func<GmPacket, bool>> { handler };
        }
    }

    public static void RemoveHandler(GmPacketType type, Func<GmPacket, bool> handler)
    {
        lock (_handlers)
        {
            if (!_handlers.ContainsKey(type))
                return;
            var list = _handlers[type];
            if (!list.Contains(handler))
                return;
            list.Remove(handler);
        }
    }

    #endregion Handler Methods

    #region Handling Methods

    private static void ConnectionCallback(ProgramConnection<GmPacket> connection, bool connected)
    {
        if (connection != _connectingSocket)
        {
            connection.Dispose();
            return;
        }

        // On success the socket becomes the shared client; on failure it is disposed. In both
        // cases the pending slot is cleared before the stored callback receives the result.
        if (connected)
            _shared = new Client(connection, HandlePacket);
        else
            _connectingSocket.Dispose();
        _connectingSocket = null;
        _onConnect?.Invoke(connected);
        _connecting = false;
    }

    private static void HandlePacket(GmPacket packet)
    {
        if (packet.Type == GmPacketType.Ping)
        {
            SendPacket(new GmPong());
            return;
        }

        lock (_handlers)
        {
            if (!_handlers.ContainsKey(packet.Type))
                return;
            var list = _handlers[packet.Type];
            for (var i = 0; i < list.Count; i++)
            {
                // Handlers run while the lock is held; because the lock is reentrant, a handler
                // that adds another handler for this type appends to the list, and the new one
                // runs in this same pass since Count is re-read each iteration.
                if (!list[i](packet))
                    continue;
                list.RemoveAt(i);
                // Stepping back keeps the next handler, which has shifted into slot i, from being
                // skipped: with [A, B] where A returns true, A is removed, i becomes -1 and then
                // 0, and B runs.
                i--;
            }

            // Dropping the empty list makes later packets of this type return early at the
            // ContainsKey check.
            if (list.Count == 0)
                _handlers.Remove(packet.Type);
        }
    }

    public static void SendPacket(GmPacket packet, Action callback = null)
    {
        // With no shared client, for example before connecting or after Disconnect, the packet is
        // dropped without any error.
        _shared?.Send(packet, callback);
    }

    /// <summary>
    /// Unless told otherwise the disconnect is signalled, which sends the player back to the main
    /// menu.
    /// </summary>
    public static void Disconnect(string from, bool signalDisconnect = true)
    {
        _shared?.Dispose(from, signalDisconnect);
        // Clearing _shared makes SendPacket a no-op until the next successful Connect.
        _shared = null;
    }

    #endregion Handling Methods
}
