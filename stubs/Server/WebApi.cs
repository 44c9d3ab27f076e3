// Stand-in for the game's web API / queue server (stubs/Server), not the real one: the web API the
// client's Darza/Networking/Api calls, in plain HTTP on this machine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using WelleMex.Packets.WebServer;
using WelleMex.WebResponses;
using WelleMex.WebResponses.Purchasing;

namespace Server
{
    /// <summary>
    /// Serves every route of the client's Api under /api/v1, with the method and query parameters
    /// it uses, answering JSON of WelleMex's response classes. Failures that the client reads as a
    /// status carry an ErrorResponse; refusals that it reads from the body (register, login, the
    /// guild routes) come with 200, as the client expects them.
    /// </summary>
    public class WebApi
    {
        private const string Prefix = "/api/v1";
        private const string StatusSecret = "SERVER_STATUS_SECRET";

        private readonly State _state;
        private readonly Dictionary<string, (string Method, Func<Request, Reply> Handler)> _routes;
        private HttpListener _listener;

        /// <summary>
        /// A request's query parameters, unescaped without reading '+' as a space, since the
        /// client's Base64 values keep theirs.
        /// </summary>
        public class Request
        {
            public readonly Dictionary<string, string> Query = new Dictionary<string, string>(StringComparer.Ordinal);

            public string this[string name] => Query.TryGetValue(name, out var value) ? value : null;
        }

        public readonly struct Reply
        {
            public readonly HttpStatusCode Status;
            public readonly object Body;

            public Reply(HttpStatusCode status, object body)
            {
                Status = status;
                Body = body;
            }

            public static Reply Ok(object body) => new Reply(HttpStatusCode.OK, body);

            public static Reply Error(HttpStatusCode status, string message) => new Reply(status, ErrorResponse.Create(message));
        }

        public WebApi(State state)
        {
            _state = state;
            _routes = new Dictionary<string, (string, Func<Request, Reply>)>(StringComparer.Ordinal)
            {
                ["/"] = ("GET", Status),
                ["/checkversion"] = ("GET", CheckVersion),
                ["/crashreport"] = ("POST", CrashReport),
                ["/account/register"] = ("POST", Register),
                ["/account/login"] = ("GET", Login),
                ["/account/auth"] = ("GET", Auth),
                ["/account/forgot"] = ("GET", Forgot),
                ["/account/delete"] = ("POST", Delete),
                ["/serverlist"] = ("GET", ServerList),
                ["/assets/checkversion"] = ("GET", CheckAssets),
                ["/assets/updateassets"] = ("GET", UpdateAssets),
                ["/guild/info"] = ("GET", GuildInfo),
                ["/guild/setrank"] = ("POST", GuildSetRank),
                ["/guild/kick"] = ("POST", GuildKick),
                ["/purchase/steam/getproducts"] = ("GET", r => Products("steam")),
                ["/purchase/ios/getproducts"] = ("GET", r => Products("ios")),
                ["/purchase/android/getproducts"] = ("GET", r => Products("android")),
                ["/purchase/steam/init"] = ("POST", SteamInit),
                ["/purchase/steam/finalize"] = ("POST", SteamFinalize),
                ["/purchase/ios/verify"] = ("GET", IosVerify),
                ["/purchase/android/verify"] = ("GET", AndroidVerify),
                ["/packages/buy"] = ("POST", BuyPackage),
            };
        }

        public void Start(CancellationToken stop)
        {
            _listener = new HttpListener();
            _listener.Prefixes.Add($"{_state.WebUrl}/");
            _listener.Start();
            stop.Register(() => _listener.Stop());
            Task.Run(() => Listen(stop));
        }

        private async Task Listen(CancellationToken stop)
        {
            while (!stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (stop.IsCancellationRequested)
                {
                    return;
                }

                _ = Task.Run(() => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var raw = context.Request.RawUrl ?? "/";
            var queryStart = raw.IndexOf('?');
            var path = Uri.UnescapeDataString(queryStart < 0 ? raw : raw.Substring(0, queryStart));
            var request = new Request();
            if (queryStart >= 0)
                ParseQuery(raw.Substring(queryStart + 1), request.Query);

            Reply reply;
            try
            {
                reply = Route(context.Request.HttpMethod, path, request);
            }
            catch (Exception e)
            {
                Console.WriteLine($"[web] {path} failed: {e}");
                reply = Reply.Error(HttpStatusCode.InternalServerError, "The server failed to answer.");
            }

            Console.WriteLine($"[web] {context.Request.HttpMethod} {path} -> {(int)reply.Status}");

            var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply.Body));
            var response = context.Response;
            try
            {
                response.StatusCode = (int)reply.Status;
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body);
                response.Close();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is System.IO.IOException)
            {
                // The client gave up waiting.
            }
        }

        private Reply Route(string method, string path, Request request)
        {
            if (!path.StartsWith(Prefix, StringComparison.Ordinal))
                return Reply.Error(HttpStatusCode.NotFound, $"No route {path}.");
            var route = path.Substring(Prefix.Length).TrimEnd('/');
            if (route.Length == 0)
                route = "/";

            if (!_routes.TryGetValue(route, out var entry))
                return Reply.Error(HttpStatusCode.NotFound, $"No route {path}.");
            if (!string.Equals(entry.Method, method, StringComparison.OrdinalIgnoreCase))
                return Reply.Error(HttpStatusCode.MethodNotAllowed, $"{path} takes {entry.Method}.");
            return entry.Handler(request);
        }

        private static void ParseQuery(string query, Dictionary<string, string> into)
        {
            foreach (var pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                var equals = pair.IndexOf('=');
                var name = Uri.UnescapeDataString(equals < 0 ? pair : pair.Substring(0, equals));
                into[name] = equals < 0 ? "" : Uri.UnescapeDataString(pair.Substring(equals + 1));
            }
        }

        #region Server

        private Reply Status(Request request)
        {
            if (request["secret"] != StatusSecret)
                return Reply.Error(HttpStatusCode.Forbidden, "Wrong status secret.");
            return Reply.Ok(new { Online = true, State.GameVersion });
        }

        /// <summary>
        /// Moves the client to this machine's stand-ins: Url is the web API (the client adds
        /// /api/v1), QueueIp the queue's host.
        /// </summary>
        private Reply CheckVersion(Request request)
        {
            var version = request["version"];
            if (version != State.GameVersion)
                return Reply.Error(HttpStatusCode.UpgradeRequired, $"Version {version} is not served; {State.GameVersion} is.");

            return Reply.Ok(new CheckVersionResponse
            {
                Ip = State.Host,
                Url = _state.WebUrl,
                QueueIp = State.Host
            });
        }

        private Reply CrashReport(Request request)
        {
            var exception = request["exception"];
            var report = request["crashReport"];
            if (exception == null || report == null)
                return Reply.Error(HttpStatusCode.BadRequest, "exception and crashReport are needed.");

            _state.CrashReports.Enqueue((exception, report));
            Console.WriteLine($"[web] crash report: {exception.Split('\n')[0]}");
            return Reply.Ok("Crash report received.");
        }

        private Reply ServerList(Request request)
        {
            return Reply.Ok(new ServerListResponse { Servers = _state.Servers });
        }

        #endregion

        #region Accounts

        private Reply Register(Request request)
        {
            if (!_state.Key.TryDecrypt(request["email"], out var email) || !_state.Key.TryDecrypt(request["password"], out var password))
                return Reply.Ok(new RegisterResponse { Success = false, ErrorMessage = "Could not read the email or password." });

            var token = _state.Accounts.Register(email, password, out var error);
            return Reply.Ok(new RegisterResponse { Success = token != null, AccessToken = token, ErrorMessage = error });
        }

        /// <summary>
        /// On success Value is the access token, otherwise the message the login menu shows.
        /// </summary>
        private Reply Login(Request request)
        {
            if (!_state.Key.TryDecrypt(request["email"], out var email) || !_state.Key.TryDecrypt(request["password"], out var password))
                return Reply.Ok(new LoginResponse { Success = false, Value = "Could not read the email or password." });

            var token = _state.Accounts.Login(email, password, out var account, out var error);
            return Reply.Ok(new LoginResponse
            {
                Success = token != null,
                Value = token ?? error,
                Username = account?.Username,
                EmailVerified = false
            });
        }

        /// <summary>
        /// An unknown token is 404 with an ErrorResponse: the client reads the message of a
        /// non-200 answer, and its RestClient (ThrowOnAnyError) keeps the body of a 404 only.
        /// </summary>
        private Reply Auth(Request request)
        {
            var account = _state.Accounts.FindByToken(request["token"]);
            if (account == null)
                return Reply.Error(HttpStatusCode.NotFound, "Your session has expired. Please log in again.");
            return Reply.Ok(_state.Accounts.GetAuthInfo(account));
        }

        private Reply Forgot(Request request)
        {
            if (!_state.Key.TryDecrypt(request["email"], out var email))
                return Reply.Error(HttpStatusCode.BadRequest, "Could not read the email.");
            if (!_state.Accounts.RequestRecovery(email))
                return Reply.Error(HttpStatusCode.NotFound, "No account has this email.");
            Console.WriteLine($"[web] recovery asked for {email} (no mail is sent by the stand-in)");
            return Reply.Ok("Recovery email sent.");
        }

        private Reply Delete(Request request)
        {
            if (!_state.Accounts.Delete(request["accessToken"]))
                return Unauthorized();
            return Reply.Ok("Account deleted.");
        }

        private Account Caller(Request request) => _state.Accounts.FindByToken(request["accessToken"]);

        private static Reply Unauthorized() => Reply.Error(HttpStatusCode.Unauthorized, "Invalid access token.");

        #endregion

        #region Assets

        private Reply CheckAssets(Request request)
        {
            if (!int.TryParse(request["xmlSum"], out var xmlSum) || !int.TryParse(request["assetsSum"], out var assetsSum))
                return Reply.Error(HttpStatusCode.BadRequest, "xmlSum and assetsSum must be numbers.");
            return Reply.Ok(_state.Assets.Check(xmlSum, assetsSum, State.GameVersion));
        }

        private Reply UpdateAssets(Request request)
        {
            Dictionary<string, AssetVersion> versions;
            try
            {
                versions = JsonConvert.DeserializeObject<Dictionary<string, AssetVersion>>(request["assetVersionsJson"] ?? "");
            }
            catch (JsonException)
            {
                versions = null;
            }

            if (versions == null)
                return Reply.Error(HttpStatusCode.BadRequest, "assetVersionsJson must be a JSON object of asset versions.");
            return Reply.Ok(_state.Assets.Update(versions));
        }

        #endregion

        #region Guilds

        /// <summary>
        /// A guild answer is the GuildInfo, or a JSON string with the reason it was refused; an
        /// unknown token is refused by status.
        /// </summary>
        private static Reply GuildReply(WelleMex.Structures.Guilds.GuildInfo info, string error)
        {
            return Reply.Ok((object)info ?? error);
        }

        private Reply GuildInfo(Request request)
        {
            var account = Caller(request);
            if (account == null)
                return Unauthorized();
            var info = _state.Guilds.Info(account.Username, out var error);
            return GuildReply(info, error);
        }

        private Reply GuildSetRank(Request request)
        {
            var account = Caller(request);
            if (account == null)
                return Unauthorized();
            if (!int.TryParse(request["newRank"], out var rank))
                return Reply.Error(HttpStatusCode.BadRequest, "newRank must be a number.");
            var info = _state.Guilds.SetRank(account.Username, request["playerName"], rank, out var error);
            return GuildReply(info, error);
        }

        private Reply GuildKick(Request request)
        {
            var account = Caller(request);
            if (account == null)
                return Unauthorized();
            var info = _state.Guilds.Kick(account.Username, request["playerName"], out var error);
            return GuildReply(info, error);
        }

        #endregion

        #region Purchases

        private Reply Products(string platform)
        {
            return Reply.Ok(_state.Billing.Products(platform));
        }

        private Reply SteamInit(Request request)
        {
            if (Caller(request) == null)
                return Unauthorized();
            return Reply.Ok(_state.Billing.InitSteam(request["productId"]));
        }

        private Reply SteamFinalize(Request request)
        {
            if (Caller(request) == null)
                return Unauthorized();
            if (!long.TryParse(request["orderId"], out var orderId))
                return Reply.Error(HttpStatusCode.BadRequest, "orderId must be a number.");
            return Reply.Ok(_state.Billing.FinalizeSteam(orderId));
        }

        private Reply IosVerify(Request request)
        {
            if (Caller(request) == null)
                return Unauthorized();
            return Reply.Ok(_state.Billing.VerifyiOS());
        }

        private Reply AndroidVerify(Request request)
        {
            if (Caller(request) == null)
                return Unauthorized();
            return Reply.Ok(_state.Billing.VerifyAndroid(request["productId"]));
        }

        /// <summary>
        /// The client reads only the status, so an unpaid package is 402 Payment Required.
        /// </summary>
        private Reply BuyPackage(Request request)
        {
            if (Caller(request) == null)
                return Unauthorized();
            if (!int.TryParse(request["packageId"], out _))
                return Reply.Error(HttpStatusCode.BadRequest, "packageId must be a number.");
            return Reply.Error(HttpStatusCode.PaymentRequired, Billing.Unpaid);
        }

        #endregion
    }
}
