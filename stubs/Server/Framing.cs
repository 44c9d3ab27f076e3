// Stand-in for the game's queue / game server (stubs/Server), not the real ones: what both TCP
// stand-ins share, listening on this machine and reading the length-framed packets.
using System;
using System.Buffers.Binary;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    /// <summary>
    /// Each packet on the wire is an Int32 little-endian length (id byte plus body), then the id
    /// byte and the body.
    /// </summary>
    public static class Framing
    {
        /// <summary>
        /// Accepts clients on 127.0.0.1:port until stopped, serving each on its own task.
        /// </summary>
        public static void Listen(int port, CancellationToken stop, Func<TcpClient, Task> serve)
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            stop.Register(() => listener.Stop());
            Task.Run(async () =>
            {
                while (!stop.IsCancellationRequested)
                {
                    TcpClient client;
                    try
                    {
                        client = await listener.AcceptTcpClientAsync(stop);
                    }
                    catch (Exception) when (stop.IsCancellationRequested)
                    {
                        return;
                    }

                    client.NoDelay = true;
                    _ = Task.Run(() => serve(client));
                }
            });
        }

        /// <summary>
        /// The next packet's id byte and body; throws EndOfStreamException when the client went
        /// away, InvalidDataException for a length below 1 or above maxLength.
        /// </summary>
        public static async Task<byte[]> ReadPacket(Stream stream, int maxLength)
        {
            var lengthBytes = new byte[4];
            await stream.ReadExactlyAsync(lengthBytes);
            var length = BinaryPrimitives.ReadInt32LittleEndian(lengthBytes);
            if (length < 1 || length > maxLength)
                throw new InvalidDataException($"Invalid packet length {length}.");

            var data = new byte[length];
            await stream.ReadExactlyAsync(data);
            return data;
        }
    }
}
