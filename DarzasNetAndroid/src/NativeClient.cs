/*
 * A TCP client that connects on a background thread and then keeps one asynchronous receive
 * pending at a time. Each received chunk is copied into its own array, which Read drains by
 * advancing readIndex, and the handler is told through DataAvailable. A failed receive, an empty
 * receive or a failed send reports LostConnection unless manualDisconnect is set, then disposes
 * the socket. Initialize has to supply host and port before Connect is called.
 */
using System;
using DarzasNet;
using System.Threading;
using System.Net.Sockets;
using System.Security.Authentication;

namespace DarzasNetAndroid
{
    public class NativeClient : DarzasClient
    {
        Socket _socket;

        string _host;
        int _port;
        int readIndex;
        readonly byte[] readBuffer = new byte[65536];
        byte[] buffer;
        bool manualDisconnect;

        public bool CanSend
        {
            get
            {
                if (_socket == null)
                    return false;
                return _socket.Connected;
            }
        }

        public bool Connected
        {
            get
            {
                if (_socket == null)
                    return false;
                return _socket.Connected;
            }
        }

        public IClientHandler Handler { get; set; }

        public bool HasBytesAvailable
        {
            // Compares against the latest received chunk; buffer is first assigned when a receive
            // completes.
            get { return readIndex < buffer.Length; }
        }

        public void Connect(Action<bool> callback)
        {
            new Thread(() =>
            {
                try
                {
                    // Cleared so that losses on this new connection are reported to the handler.
                    manualDisconnect = false;
                    // creating socket
                    _socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    _socket.Connect(_host, _port);

                    // The callback gets the result before reading starts, so it runs before any
                    // DataAvailable for this connection.
                    callback(Connected);
                    BeginRead();
                }
                catch (Exception ex)
                {
                    Handler?.Log(ex);
                    callback(false);
                }
            }).Start();
        }

        /// <summary>
        /// Reads from the buffer, return the NUMBER OF BYTES READ!!!!
        /// </summary>
        public int Read(byte[] buffer, int length)
        {
            // Example: with a 10-byte chunk, readIndex 4 and length 8, remaining is 6, so max is
            // 6, bytes 4 to 9 are copied, and readIndex becomes 10.
            var remaining = this.buffer.Length - readIndex;
            var max = remaining < length ? remaining : length;
            Array.Copy(this.buffer, readIndex, buffer, 0, max);
            readIndex += max;
            return max;
        }

        void BeginRead()
        {
            if (_socket != null)
            {
                try
                {
                    // The socket itself is the async state, so ReadCallback can tell whether this
                    // receive belongs to the current socket.
                    _socket.BeginReceive(readBuffer, 0, readBuffer.Length, SocketFlags.None, ReadCallback, _socket);
                }
                catch (Exception ex)
                {
                    Handler?.Log(ex);

                    if (manualDisconnect == false)
                        Handler?.LostConnection();

                    Dispose();
                }
            }
        }

        void ReadCallback(IAsyncResult ar)
        {
            try
            {
                // After Dispose sets _socket to null, or after Connect creates a new socket, a
                // late callback from the old socket exits here.
                if ((Socket)ar.AsyncState != _socket)
                {
                    // disposed already
                    return;
                }

                // A graceful close from the peer gives zero bytes, which is treated as a
                // disconnect.
                var bytesRead = _socket.EndReceive(ar);
                if (bytesRead == 0)
                {
                    if (manualDisconnect == false)
                        Handler?.LostConnection();

                    Dispose();
                    return;
                }
                // A fresh array replaces the previous chunk, including any bytes Read had not yet
                // taken, and readIndex starts again at zero.
                buffer = new byte[bytesRead];
                Array.Copy(readBuffer, buffer, bytesRead);
                readIndex = 0;
            }
            catch (Exception ex)
            {
                Handler?.Log(ex);

                if (manualDisconnect == false)
                    Handler?.LostConnection();

                Dispose();
                return;
            }
            Handler?.DataAvailable();
            // The next receive starts only after the handler returns, so chunks are delivered one
            // at a time.
            BeginRead();
        }

        public void Disconnect(bool reconnect)
        {
            // Passing true leaves manualDisconnect false, so later failures still reach
            // LostConnection.
            manualDisconnect = !reconnect;
            Dispose();
        }

        public void DispatchAsync(Action action)
        {

        }

        public void Dispose()
        {
            if (_socket != null)
            {
                try
                {
                    // Close errors are ignored, and _socket is set to null either way.
                    _socket.Close();
                    _socket.Dispose();
                }
                catch { }
            }
            _socket = null;
        }

        public void Initialize(string ip, int port)
        {
            _host = ip;
            _port = port;
        }

        public void Send(byte[] bytes)
        {
            // When the socket is missing or not connected, the bytes are dropped without an error.
            if (Connected)
            {
                try
                {
                    // Blocking send on the caller's thread.
                    _socket.Send(bytes, bytes.Length, SocketFlags.None);
                }
                catch (Exception ex)
                {
                    Handler?.Log(ex);

                    if (manualDisconnect == false)
                        Handler?.LostConnection();

                    Dispose();
                }
            }
        }
    }
}
