using System;
using System.Buffers.Binary;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using JalbeVia.Networking;
using JalbeVia.Tools;

namespace FensaLia.Darza.Networking;

/// <summary>
/// TCP connection to a server that speaks length-prefixed packets. On the wire each packet is an
/// Int32 little-endian length (id byte plus body), then the id byte and the body. Received packets
/// are parsed with ParsePacket (given the bytes from the id byte on) and handed to HandlePacket on
/// the receiving thread. OnDisconnect is raised once when an established connection closes, fails
/// or is disconnected; Dispose closes without raising it.
/// </summary>
public class ProgramConnection<T> : IDisposable where T : Packet
{
    private const int LengthSize = 4;
    private const int ReceiveSize = 8192;

    public Action<T> HandlePacket;
    public Func<byte[], T> ParsePacket;
    public Action OnDisconnect;

    private readonly string _host;
    private readonly int _port;
    private readonly int _timeout;

    private Socket _socket;
    private volatile bool _connected;
    private int _closed;

    private readonly System.Collections.Generic.Queue<(byte[] Data, Action Callback)> _sendQueue =
        new System.Collections.Generic.Queue<(byte[] Data, Action Callback)>();
    private bool _sending;

    /// <summary>
    /// The timeout is in milliseconds and only limits the connect.
    /// </summary>
    public ProgramConnection(string host, int port, int timeout)
    {
        _host = host;
        _port = port;
        _timeout = timeout;
    }

    public bool Connected => _connected && Volatile.Read(ref _closed) == 0;

    /// <summary>
    /// Connects in the background and reports the result through the callback, on a pool thread.
    /// Receiving starts after the callback returns, so handlers set inside it see every packet. A
    /// connection closed while it was still connecting drops the socket and never calls back.
    /// </summary>
    public void Connect(Action<bool> callback)
    {
        Task.Run(async () =>
        {
            Socket socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
            bool connected;
            try
            {
                using (CancellationTokenSource timeout = new CancellationTokenSource(_timeout))
                    await socket.ConnectAsync(_host, _port, timeout.Token);
                connected = true;
            }
            catch (Exception e)
            {
                Logger.Log(nameof(ProgramConnection<T>), $"Could not connect to {_host}:{_port}: {e.Message}");
                socket.Dispose();
                connected = false;
            }

            if (connected)
            {
                _socket = socket;
                _connected = true;
            }

            if (Volatile.Read(ref _closed) == 1)
            {
                socket.Dispose();
                return;
            }

            try
            {
                callback?.Invoke(connected);
            }
            catch (Exception e)
            {
                Logger.Log(nameof(ProgramConnection<T>), $"Connect callback failed: {e}");
            }

            if (connected)
                await ReceiveLoop(socket);
        });
    }

    /// <summary>
    /// Queues the packet's bytes; packets go out in the order they were sent, each callback running
    /// once its packet is written. A packet sent while not connected is dropped.
    /// </summary>
    public void Send(T packet, Action callback = null)
    {
        if (!Connected)
        {
            Logger.Log(nameof(ProgramConnection<T>), $"Not connected, packet {packet.Id} dropped.");
            return;
        }

        byte[] data = packet.GetData();
        lock (_sendQueue)
        {
            _sendQueue.Enqueue((data, callback));
            if (_sending)
                return;
            _sending = true;
        }

        Task.Run(SendQueued);
    }

    public void Disconnect()
    {
        Close("Disconnected.", true);
    }

    public void Dispose()
    {
        Close("Disposed.", false);
    }

    private void SendQueued()
    {
        while (true)
        {
            (byte[] Data, Action Callback) next;
            lock (_sendQueue)
            {
                if (_sendQueue.Count == 0 || Volatile.Read(ref _closed) == 1)
                {
                    _sendQueue.Clear();
                    _sending = false;
                    return;
                }

                next = _sendQueue.Dequeue();
            }

            try
            {
                int sent = 0;
                while (sent < next.Data.Length)
                    sent += _socket.Send(next.Data, sent, next.Data.Length - sent, SocketFlags.None);
            }
            catch (Exception e)
            {
                lock (_sendQueue)
                {
                    _sendQueue.Clear();
                    _sending = false;
                }

                Close($"Send failed: {e.Message}", true);
                return;
            }

            next.Callback?.Invoke();
        }
    }

    /// <summary>
    /// Reads until the socket closes, cutting the stream into packets by their length prefix. The
    /// buffer grows to hold the largest packet seen.
    /// </summary>
    private async Task ReceiveLoop(Socket socket)
    {
        byte[] buffer = new byte[ReceiveSize];
        int count = 0;
        try
        {
            while (true)
            {
                int read = await socket.ReceiveAsync(buffer.AsMemory(count), SocketFlags.None);
                if (read == 0)
                {
                    Close("Connection closed by the server.", true);
                    return;
                }

                count += read;
                int offset = 0;
                while (count - offset >= LengthSize)
                {
                    int length = BinaryPrimitives.ReadInt32LittleEndian(buffer.AsSpan(offset));
                    if (length < 1)
                    {
                        Close($"Invalid packet length {length}.", true);
                        return;
                    }

                    if (count - offset - LengthSize < length)
                        break;

                    byte[] data = buffer.AsSpan(offset + LengthSize, length).ToArray();
                    offset += LengthSize + length;
                    Receive(data);
                }

                if (offset > 0)
                {
                    Buffer.BlockCopy(buffer, offset, buffer, 0, count - offset);
                    count -= offset;
                }

                if (count >= LengthSize)
                {
                    int needed = LengthSize + BinaryPrimitives.ReadInt32LittleEndian(buffer);
                    if (needed > buffer.Length)
                        Array.Resize(ref buffer, needed);
                }
            }
        }
        catch (Exception e)
        {
            Close($"Receive failed: {e.Message}", true);
        }
    }

    /// <summary>
    /// A packet that fails to parse or to handle is logged and skipped; the length prefix keeps
    /// the stream in step.
    /// </summary>
    private void Receive(byte[] data)
    {
        if (Volatile.Read(ref _closed) == 1)
            return;
        T packet;
        try
        {
            packet = ParsePacket(data);
        }
        catch (Exception e)
        {
            Logger.Log(nameof(ProgramConnection<T>), $"Could not parse packet {data[0]}: {e.Message}");
            return;
        }

        try
        {
            HandlePacket?.Invoke(packet);
        }
        catch (Exception e)
        {
            Logger.Log(nameof(ProgramConnection<T>), $"Handling packet {packet.Id} failed: {e}");
        }
    }

    /// <summary>
    /// Closes once; later calls do nothing. OnDisconnect is raised only when asked and only for a
    /// connection that had been established.
    /// </summary>
    private void Close(string reason, bool signal)
    {
        if (Interlocked.Exchange(ref _closed, 1) == 1)
            return;

        Socket socket = _socket;
        if (socket != null)
        {
            Logger.Log(nameof(ProgramConnection<T>), $"{_host}:{_port} {reason}");
            try
            {
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // The peer may already be gone; the socket is closed below either way.
            }

            socket.Close();
        }

        if (signal && _connected)
            OnDisconnect?.Invoke();
    }
}
