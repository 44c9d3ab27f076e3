/*
 * Keeps one static connection to the queue server along with its own handler table, which
 * dispatches by the same rule as the game client: any handler that returns true is removed after
 * it runs. Connect replaces any earlier connection, wires parsing, dispatch and disconnect
 * handling, and reports the outcome through the stored callback. On failure the connection is
 * disconnected and cleared, so SendPacket drops packets. Disonnect with removeCallback set first
 * unhooks the callback and disconnect handler, so the close does not redirect to the main menu.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Networking;
using FensaLia.Darza.Game;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using WelleMex.Packets;
using WelleMex.Packets.Queue;

namespace FensaLia.Darza.Networking;

public class Queue
{
    public static string Ip = "203.0.113.10";
    public static int Port => 6412;

    private static readonly Dictionary<QPacketType, List<Func<QPacket, bool>>> _handlers =
        new Dictionary<QPacketType, List<Func<QPacket, bool>>>();

    private static ProgramConnection<QPacket> _connection;
    private static Action<bool> _onConnect;

    public static void Connect(Action<bool> callback)
    {
        // Any earlier connection is closed before being replaced; its OnDisconnect is not cleared
        // first.
        _connection?.Disconnect();
        _onConnect = callback;
        _connection = new ProgramConnection<QPacket>(Ip, Port, 5000);
        _connection.HandlePacket = HandlePacket;
        _connection.ParsePacket = QPacket.Parse;
        _connection.OnDisconnect = Disconnected;
        _connection.Connect(ConnectCallback);
    }

    public static void SendPacket(QPacket packet, Action callback = null)
    {
        // Without a connection the packet is dropped without any error.
        _connection?.Send(packet, callback);
    }

    public static void AddHandler(QPacketType type, Func<QPacket, bool> handler)
    {
        lock (_handlers)
        {
            if (_handlers.ContainsKey(type))
                _handlers[type].Add(handler);
            else
                _handlers[type] = new List<Func<QPacket, bool>> { handler };
        }
    }

    public static void RemoveHandler(QPacketType type, Func<QPacket, bool> handler)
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

    private static void HandlePacket(QPacket packet)
    {
        lock (_handlers)
        {
            if (!_handlers.ContainsKey(packet.Type))
                return;
            var list = _handlers[packet.Type];
            for (var i = 0; i < list.Count; i++)
            {
                if (!list[i](packet))
                    continue;
                list.RemoveAt(i);
                // Stepping back keeps the handler that shifts into slot i from being skipped after
                // a removal.
                i--;
            }

            // An emptied list is removed so later packets of this type return early.
            if (list.Count == 0)
                _handlers.Remove(packet.Type);
        }
    }

    private static void Disconnected()
    {
        // The scene change is queued through World.Shared; if no world exists, nothing happens.
        World.Shared?.RunOnMainThread(world => { DarzaWindow.SetScene(new MainMenuScene()); });
    }

    public static void Disonnect(bool removeCallback = false)
    {
        // Unhooking first means this close neither invokes a later connect callback nor triggers
        // the main-menu redirect.
        if (removeCallback)
        {
            _onConnect = null;
            if (_connection != null)
                _connection.OnDisconnect = null;
        }

        _connection?.Disconnect();
    }

    private static void ConnectCallback(bool success)
    {
        // The callback runs before the failure cleanup, so during it _connection still refers to
        // the failed socket.
        _onConnect?.Invoke(success);
        if (success)
            return;
        _connection.Disconnect();
        // Afterwards SendPacket and Disonnect do nothing until Connect is called again.
        _connection = null;
    }
}
