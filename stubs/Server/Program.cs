// Stand-in for the game's web API / queue / game server (stubs/Server), not the real ones: starts
// all three on this machine for local runs of the client.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Server
{
    /// <summary>
    /// dotnet run --project stubs/Server [-- --web-port 8080 --queue-port 6412 --admit-ms 1000
    /// --assets DIR --key PEM]. Listens on 127.0.0.1 only until stopped (Ctrl+C or SIGTERM).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string>
            {
                ["--web-port"] = "8080",
                ["--queue-port"] = "6412",
                ["--admit-ms"] = "1000",
                ["--assets"] = Path.Combine(AppContext.BaseDirectory, "Assets"),
                ["--key"] = Path.Combine(AppContext.BaseDirectory, "Keys", "standin-private.pem")
            };

            for (var i = 0; i < args.Length; i += 2)
            {
                if (!options.ContainsKey(args[i]) || i + 1 >= args.Length)
                {
                    Console.Error.WriteLine($"Unknown or incomplete option {args[i]}. Options: {string.Join(", ", options.Keys)}, each with a value.");
                    return 2;
                }

                options[args[i]] = args[i + 1];
            }

            if (!int.TryParse(options["--web-port"], out var webPort) || !int.TryParse(options["--queue-port"], out var queuePort)
                || !int.TryParse(options["--admit-ms"], out var admitMs) || admitMs < 0)
            {
                Console.Error.WriteLine("--web-port, --queue-port and --admit-ms take numbers.");
                return 2;
            }

            var state = new State(webPort, options["--assets"], options["--key"]);
            var data = state.Assets.Data;
            Console.WriteLine($"Assets: {state.Assets.Assets.Count} files, {data.Objects.Count} objects, {data.Items.Count} items, " +
                              $"{data.Tiles.Count} tiles, {data.Assets.Count} sheets (assets id {state.Assets.AssetsId})");

            using var stop = new CancellationTokenSource();
            using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
            using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);

            void Stop(PosixSignalContext context)
            {
                context.Cancel = true;
                stop.Cancel();
            }

            new WebApi(state).Start(stop.Token);
            new QueueServer(queuePort, TimeSpan.FromMilliseconds(admitMs), state.IsKnownServer, state.QueueTokens).Start(stop.Token);
            new Game.GameServer(state, options["--assets"]).Start(stop.Token);
            Console.WriteLine($"Web API stand-in on {state.WebUrl}/api/v1, queue stand-in on {State.Host}:{queuePort}, " +
                              $"game server stand-in on {State.Host}:{Game.GameServer.Port}. Ctrl+C stops.");

            try
            {
                Task.Delay(Timeout.Infinite, stop.Token).Wait();
            }
            catch (AggregateException)
            {
            }

            return 0;
        }
    }
}
