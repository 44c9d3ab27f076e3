/*
 * Drives ProgramConnection against a raw TcpListener on loopback. The test side frames and parses
 * packets by hand, so both directions are checked on the wire. The connection's callbacks complete
 * TaskCompletionSource objects. Each wait has a ten-second limit, so a missing callback fails the
 * test instead of hanging it. The second test takes a port nobody listens on and expects the
 * connect callback to report false.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using FensaLia.Darza.Networking;
using WelleMex.Packets.Queue;
using Xunit;

namespace Tests
{
    public class ConnectionTests
    {
        /// <summary>
        /// Reads a 4-byte length, then exactly that many further bytes. The returned body leaves
        /// out the prefix, which is the form QPacket.Parse is given here.
        /// </summary>
        private static byte[] ReadPacket(NetworkStream stream)
        {
            var prefix = ReadExactly(stream, 4);
            return ReadExactly(stream, BitConverter.ToInt32(prefix, 0));
        }

        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[count];
            // Stream.ReadExactly blocks until all count bytes have arrived. If the peer closes
            // first, it throws EndOfStreamException.
            stream.ReadExactly(buffer, 0, count);
            return buffer;
        }

        [Fact]
        public async Task PacketsCrossLoopbackBothWaysAndDisconnectIsReported()
        {
            // Port 0 makes the system pick a free port, which is then read back from
            // LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;

            // RunContinuationsAsynchronously keeps the awaiting test code off the connection's own
            // callback thread. TrySetResult keeps only the first value if a callback fires again.
            var received = new TaskCompletionSource<QPacket>(TaskCreationOptions.RunContinuationsAsynchronously);
            var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var sent = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var disconnected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var connection = new ProgramConnection<QPacket>("127.0.0.1", port, 5000)
            {
                ParsePacket = QPacket.Parse,
                HandlePacket = p => received.TrySetResult(p),
                OnDisconnect = () => disconnected.TrySetResult(true)
            };
            connection.Connect(ok => connected.TrySetResult(ok));

            // The server side has to accept before the connect callback can be trusted, and only
            // then is the stream used.
            using var server = await listener.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(10));
            var stream = server.GetStream();
            Assert.True(await connected.Task.WaitAsync(TimeSpan.FromSeconds(10)));

            // The raw stream reads the client's packet, and the send callback must complete too.
            connection.Send(new QHello { GameServerName = "Local" }, () => sent.TrySetResult(true));
            var hello = Assert.IsType<QHello>(QPacket.Parse(ReadPacket(stream)));
            Assert.Equal("Local", hello.GameServerName);
            Assert.True(await sent.Task.WaitAsync(TimeSpan.FromSeconds(10)));

            // Two packets in one write, the second split off from the first, as TCP may deliver them.
            var bytes = new QPosition { Position = 3 }.GetData().Concat(new QPosition { Position = 4 }.GetData()).ToArray();
            // Splitting at byte 7 sends a partial packet first. The client has to keep those bytes
            // until the rest arrives, then take two packets from one buffer.
            stream.Write(bytes, 0, 7);
            stream.Flush();
            // The pause makes it likely that the two halves arrive as separate reads.
            Thread.Sleep(50);
            stream.Write(bytes, 7, bytes.Length - 7);
            // received holds only the first handled packet. Position 3 therefore shows the packets
            // were parsed in order.
            var position = Assert.IsType<QPosition>(await received.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal(3, position.Position);

            // Closing the accepted socket must reach the client as OnDisconnect.
            server.Close();
            Assert.True(await disconnected.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            listener.Stop();
        }

        [Fact]
        public async Task RefusedConnectionReportsFailure()
        {
            // The listener is started only to get a free port, then stopped at once, so the
            // connect is refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var connected = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            var connection = new ProgramConnection<QPacket>("127.0.0.1", port, 5000) { ParsePacket = QPacket.Parse };
            connection.Connect(ok => connected.TrySetResult(ok));

            Assert.False(await connected.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        }
    }
}
