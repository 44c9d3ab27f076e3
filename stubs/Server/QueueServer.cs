// Stand-in for the game's web API / queue server (stubs/Server), not the real one: the queue in
// front of the game server, speaking WelleMex's QPacket over TCP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using WelleMex.Packets.Queue;

namespace Server
{
    /// <summary>
    /// Join tokens the queue hands out, each for one game server; the game server's stand-in
    /// redeems them once.
    /// </summary>
    public class QueueTokens
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, string> _servers = new Dictionary<string, string>(StringComparer.Ordinal);

        public string Issue(string serverName)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            lock (_lock)
                _servers[token] = serverName;
            return token;
        }

        /// <summary>
        /// True once for a token issued for that server.
        /// </summary>
        public bool Redeem(string token, string serverName)
        {
            lock (_lock)
            {
                if (token == null || !_servers.TryGetValue(token, out var server) || server != serverName)
                    return false;
                _servers.Remove(token);
                return true;
            }
        }
    }

    /// <summary>
    /// Each packet on the wire is an Int32 little-endian length (id byte plus body), the id byte and
    /// the body. A client says QHello with the game server's name; an unknown name gets QError.
    /// Otherwise it waits in line: it is told its place with QPosition on joining and whenever it
    /// moves up, and the head of the line is let through every admit interval with QJoin carrying
    /// a join token. The client closes the connection after QJoin or QError; the stand-in closes
    /// it itself a while later.
    /// </summary>
    public class QueueServer
    {
        private const int MaxPacketLength = 4096;
        private static readonly TimeSpan LingerAfterAnswer = TimeSpan.FromSeconds(30);

        private readonly int _port;
        private readonly TimeSpan _admitInterval;
        private readonly Func<string, bool> _isKnownServer;
        private readonly QueueTokens _tokens;
        private readonly object _lock = new object();
        private readonly List<Waiting> _line = new List<Waiting>();

        private class Waiting
        {
            public TcpClient Client;
            public NetworkStream Stream;
            public string Address;
            public string ServerName;
            public int LastPosition;
        }

        public QueueServer(int port, TimeSpan admitInterval, Func<string, bool> isKnownServer, QueueTokens tokens)
        {
            _port = port;
            _admitInterval = admitInterval;
            _isKnownServer = isKnownServer;
            _tokens = tokens;
        }

        public void Start(CancellationToken stop)
        {
            Framing.Listen(_port, stop, Serve);
            Task.Run(() => AdmitLoop(stop));
        }

        private async Task Serve(TcpClient client)
        {
            var waiting = new Waiting { Client = client, Stream = client.GetStream(), Address = client.Client.RemoteEndPoint?.ToString() };
            try
            {
                while (true)
                {
                    byte[] data;
                    try
                    {
                        data = await Framing.ReadPacket(waiting.Stream, MaxPacketLength);
                    }
                    catch (InvalidDataException e)
                    {
                        Answer(waiting, new QError { Message = e.Message });
                        return;
                    }

                    QPacket packet;
                    try
                    {
                        packet = QPacket.Parse(data);
                    }
                    catch (Exception)
                    {
                        Answer(waiting, new QError { Message = $"Unknown packet {data[0]}." });
                        return;
                    }

                    if (packet is QHello hello)
                        Hello(waiting, hello);
                    else
                        Answer(waiting, new QError { Message = $"Unexpected packet {packet.Type}." });
                }
            }
            catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException || e is SocketException)
            {
                // The client went away; it leaves the line below.
            }
            finally
            {
                lock (_lock)
                {
                    if (_line.Remove(waiting))
                        TellPositions();
                }

                client.Dispose();
            }
        }

        private void Hello(Waiting waiting, QHello hello)
        {
            if (!_isKnownServer(hello.GameServerName))
            {
                Answer(waiting, new QError { Message = $"Unknown game server \"{hello.GameServerName}\"." });
                return;
            }

            lock (_lock)
            {
                waiting.ServerName = hello.GameServerName;
                if (!_line.Contains(waiting))
                    _line.Add(waiting);
                waiting.LastPosition = 0;
                TellPositions();
            }

            Log($"{waiting.Address} queued for {hello.GameServerName}");
        }

        private async Task AdmitLoop(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(_admitInterval, stop);
                }
                catch (OperationCanceledException)
                {
                    return;
                }

                Waiting head;
                lock (_lock)
                {
                    if (_line.Count == 0)
                        continue;
                    head = _line[0];
                    _line.RemoveAt(0);
                    TellPositions();
                }

                Answer(head, new QJoin { QueueToken = _tokens.Issue(head.ServerName) });
                Log($"{head.Address} let through to {head.ServerName}");
            }
        }

        /// <summary>
        /// Sends QPosition (1 for the head of the line) to each waiting client whose place changed.
        /// Runs under the lock.
        /// </summary>
        private void TellPositions()
        {
            for (var i = 0; i < _line.Count; i++)
            {
                var waiting = _line[i];
                if (waiting.LastPosition == i + 1)
                    continue;
                waiting.LastPosition = i + 1;
                Send(waiting, new QPosition { Position = i + 1 });
            }
        }

        /// <summary>
        /// A final answer (QJoin or QError); the connection is closed after a grace period if the
        /// client keeps it open.
        /// </summary>
        private void Answer(Waiting waiting, QPacket packet)
        {
            Send(waiting, packet);
            Task.Delay(LingerAfterAnswer).ContinueWith(_ => waiting.Client.Dispose());
        }

        private static void Send(Waiting waiting, QPacket packet)
        {
            try
            {
                lock (waiting)
                    waiting.Stream.Write(packet.GetData());
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException)
            {
                // The client went away; its read loop ends and removes it.
            }
        }

        private static void Log(string message)
        {
            Console.WriteLine($"[queue] {message}");
        }
    }
}
