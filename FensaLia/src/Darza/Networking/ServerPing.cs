/*
 * Measures the ICMP round-trip time to a server's host and stores it in Time, returning itself so
 * that callers can await many pings and then read each result. Time stays -1 when the reply is not
 * a success and is set to -2 on platforms where pinging is skipped.
 */
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using JalbeVia.Tools;
using WelleMex.Packets;
using WelleMex.Structures;
using FensaLia.Graphics;

namespace FensaLia.Darza.Networking;

public class ServerPing
{
    public ServerInfo Server;
    public int Time = -1;

    public ServerPing(ServerInfo server)
    {
        Server = server;
    }

    public async Task<ServerPing> GetRoundtripTimeAsync()
    {
        // DesktopGl, WebGl and Android skip the ping and mark Time as -2, which keeps those
        // results distinguishable from a failed ping.
        if (DarzaWindow.Platform == GamePlatform.DesktopGl ||
            DarzaWindow.Platform == GamePlatform.WebGl ||
            DarzaWindow.Platform == GamePlatform.Android)
        {
            Logger.Log(this, $"Platform that cannot Ping Detected.");
            Time = -2;
            return this;
        }

        var ping = new Ping();

        // Uses a 10000 ms timeout; a timed-out reply has a non-Success status, so Time stays -1,
        // while exceptions from SendPingAsync propagate to the awaiting caller.
        var pingReply = await ping.SendPingAsync(Server.Host, 10000);

        if (pingReply.Status != IPStatus.Success)
        {
            Logger.Log(this, $"Failed to Ping {Server.Host}");
            return this;
        }

        Time = (int)pingReply.RoundtripTime;

        Logger.Log(this, $"Reply from {Server.Host} took {Time}ms");
        return this;
    }
}
