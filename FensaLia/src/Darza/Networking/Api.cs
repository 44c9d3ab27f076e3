/*
 * A static REST client for the game's web API at Url + "/api/v1": one shared RestClient carries
 * every call, covering server status, version checks, guilds, accounts, asset updates and store
 * purchases. Each endpoint builds a RestRequest with query parameters and sends it through
 * GetAsync or PostAsync, which turn thrown exceptions into synthetic RequestTimeout or
 * InternalServerError responses, so endpoints branch on status codes rather than catching
 * transport errors. Results come back as null, a bool, a response object or an ApiRequest<T>
 * wrapper, depending on the endpoint. CheckVersionAsync can redirect all later calls by replacing
 * Url and Ip and rebuilding the client. UpdateAssetsAsync chains an asset version check, a
 * download and local FileVersions writes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using RestSharp;
using Newtonsoft.Json;
using System.Collections.Generic;
using FensaLia.Darza.Crypto;
using FensaLia.Data;
using FensaLia.Graphics;
using JalbeVia.Tools;
using WelleMex.Attributes;
using WelleMex.Packets;
using WelleMex.Packets.WebServer;
using WelleMex.Structures;
using WelleMex.Structures.Guilds;
using WelleMex.WebResponses;
using WelleMex.WebResponses.Purchasing;

namespace FensaLia.Darza.Networking
{
    public static class Api
    {
        #region API Connection

        /// <summary>
        /// Host name used to build HttpsAddress; CheckVersionAsync overwrites it together with Url.
        /// </summary>
        public static string Ip = "gameserver.example";
        public static string HttpsAddress => $"https://{Ip}";
        /// <summary>
        /// Evaluated once during type initialization from HttpsAddress, so a later change to Ip
        /// alone does not change Url; the client is always built from Url.
        /// </summary>
        public static string Url = HttpsAddress;
        public static bool OfflineMode = false;
        public static Dictionary<string, ServerInfo> Servers = new Dictionary<string, ServerInfo>();

        /// <summary>
        /// Static field initializers run before this body, so Url already holds its initial value
        /// when the first client is built.
        /// </summary>
        static Api()
        {
            CreateRest();
        }

        /// <summary>
        /// Replaces the shared client; call it after any change to Url, because an existing
        /// RestClient keeps the base address it was created with.
        /// </summary>
        public static void CreateRest()
        {
            _rest = new RestClient(new RestClientOptions(Url + "/api/v1")
            {
                ThrowOnAnyError = true,
                Timeout = TimeSpan.FromSeconds(30)
            });
        }

        private static RestClient _rest;

        /// <summary>
        /// Every endpoint that reads from the server goes through here; timeout is in seconds and
        /// defaults to 30, with callers passing 10 for quick status and version probes.
        /// </summary>
        private static async Task<RestResponse> GetAsync(RestRequest request, double timeout = 30)
        {
            try
            {
                // The await sits inside the using block, so the token source is disposed only
                // after the request finishes or is cancelled.
                using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(timeout)))
                {
                    return await _rest.GetAsync(request, cts.Token);
                }
            }
            catch (TaskCanceledException)
            {
                // Cancellation, including the token source expiring after timeout seconds, is
                // reported as a 408 so callers can treat it as "server unreachable".
                return new RestResponse { StatusCode = HttpStatusCode.RequestTimeout };
            }
            catch (HttpRequestException)
            {
                // Connection and HTTP failures raised as HttpRequestException are reported with
                // the same 408 code as a timeout.
                return new RestResponse()
                {
                    StatusCode = HttpStatusCode.RequestTimeout
                };
            }
            catch (System.Exception)
            {
                // Any other exception becomes a 500, which no endpoint here treats as success.
                return new RestResponse()
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }
        }

        /// <summary>
        /// Same exception-to-status mapping as GetAsync, with a fixed 30-second cancellation and no
        /// timeout parameter.
        /// </summary>
        private static async Task<RestResponse> PostAsync(RestRequest request)
        {
            try
            {
                using (var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)))
                {
                    return await _rest.PostAsync(request, cts.Token);
                }
            }
            catch (TaskCanceledException)
            {
                return new RestResponse { StatusCode = HttpStatusCode.RequestTimeout };
            }
            catch (HttpRequestException)
            {
                return new RestResponse()
                {
                    StatusCode = HttpStatusCode.RequestTimeout
                };
            }
            catch (System.Exception)
            {
                return new RestResponse()
                {
                    StatusCode = HttpStatusCode.InternalServerError
                };
            }
        }

        #endregion

        [Get]
        public static async Task<bool> IsServerOnlineAsync()
        {
            // The probe uses a 10-second cap rather than the 30-second default, so a down server
            // is reported quickly.
            var request = new RestRequest("/").AddQueryParameter("secret", "SERVER_STATUS_SECRET", true);
            var response = await GetAsync(request, 10);

            // True only for an exact 200; a timeout or error mapped by GetAsync yields false.
            return response.StatusCode == HttpStatusCode.OK;
        }

        [Get]
        public static async Task CheckVersionAsync(Action<bool> callback)
        {
            var request = new RestRequest("/checkversion").AddQueryParameter("version", "5.0.0", true);
            var timeout = 10d;

            // Android gets 30 seconds instead of 10; any other platform keeps the shorter limit.
            if (DarzaWindow.Platform == GamePlatform.Android)
            {
                timeout = 30;
            }
            
            var response = await GetAsync(request, timeout);

            // Each failure branch reports false and returns before Url, Ip and the client are
            // touched, so the previous address stays in use.
            if (!response.IsSuccessful)
            {
                callback?.Invoke(false);
                return;
            }

            if (string.IsNullOrEmpty(response.Content))
            {
                callback?.Invoke(false);
                return;
            }

            var checkVersionResponse = JsonConvert.DeserializeObject<CheckVersionResponse>(response.Content);

            if (checkVersionResponse == null)
            {
                callback?.Invoke(false);
                return;
            }

            // Url, Ip and the queue address all come from the server's reply, so later API and
            // queue connections follow wherever the server points.
            Url = checkVersionResponse.Url;
            Ip = checkVersionResponse.Ip;
            Queue.Ip = checkVersionResponse.QueueIp;
            
            // Must run after Url is replaced; without it the old client would keep calling the
            // previous base address.
            CreateRest();

            // Invoked only after the client is rebuilt, so work started from the callback already
            // uses the new address; callback may be null.
            callback?.Invoke(true);
        }

        [Post]
        public static async Task<bool> SendCrashReportAsync(string exception, string crashReport)
        {
            // Both texts travel as encoded query parameters, not in a request body.
            var request = new RestRequest("/crashreport")
                .AddQueryParameter("exception", exception, true)
                .AddQueryParameter("crashReport", crashReport, true);
            var response = await PostAsync(request);

            return response.IsSuccessful;
        }

        [Post]
        public static async Task<ApiRequest<GuildInfo>> SetGuildRank(string playerName, GuildRank newRank)
        {
            // The rank enum is sent as its integer value, and guildInfoHash is always "1".
            var request = new RestRequest("/guild/setrank")
                .AddQueryParameter("accessToken", Prefs.access_token, true)
                .AddQueryParameter("playerName", playerName, true)
                .AddQueryParameter("newRank", ((int)newRank).ToString(), true)
                .AddQueryParameter("guildInfoHash", "1", true);
            var response = await PostAsync(request);

            if (!response.IsSuccessful)
            {
                return ApiRequest<GuildInfo>.Error("Request failed");
            }

            if (string.IsNullOrEmpty(response.Content))
            {
                return ApiRequest<GuildInfo>.Error("No content returned from server");
            }

            try
            {
                // Success is any 2xx response whose body deserializes to GuildInfo; the error slot
                // is left null.
                return ApiRequest<GuildInfo>.Create(
                    JsonConvert.DeserializeObject<GuildInfo>(response.Content), null);
            }
            catch (JsonSerializationException)
            {
                // When the body is not a GuildInfo it is read as a JSON string message, so a body
                // of "\"Not in guild\"" becomes Error("Not in guild"); this read is outside the
                // try, so a body that is neither shape throws to the caller.
                var message = JsonConvert.DeserializeObject<string>(response.Content);
                return ApiRequest<GuildInfo>.Error(message);
            }
            catch (System.Exception e)
            {
                // Any other failure is logged and the full exception text becomes the error
                // message.
                Logger.Log(nameof(Api), e);
                return ApiRequest<GuildInfo>.Error(e.ToString());
            }
        }

        /// <summary>
        /// Same request shape and response handling as SetGuildRank, without the rank parameter.
        /// </summary>
        [Post]
        public static async Task<ApiRequest<GuildInfo>> GuildKick(string playerName)
        {
            var request = new RestRequest("/guild/kick")
                .AddQueryParameter("accessToken", Prefs.access_token, true)
                .AddQueryParameter("playerName", playerName, true)
                .AddQueryParameter("guildInfoHash", "1", true);
            var response = await PostAsync(request);

            if (!response.IsSuccessful)
            {
                return ApiRequest<GuildInfo>.Error("Request failed");
            }

            if (string.IsNullOrEmpty(response.Content))
            {
                return ApiRequest<GuildInfo>.Error("No content returned from server");
            }

            try
            {
                return ApiRequest<GuildInfo>.Create(
                    JsonConvert.DeserializeObject<GuildInfo>(response.Content), null);
            }
            catch (JsonSerializationException)
            {
                var message = JsonConvert.DeserializeObject<string>(response.Content);
                return ApiRequest<GuildInfo>.Error(message);
            }
            catch (System.Exception e)
            {
                Logger.Log(nameof(Api), e);
                return ApiRequest<GuildInfo>.Error(e.ToString());
            }
        }

        /// <summary>
        /// Uses GET with the default 30-second timeout, with the same handling as SetGuildRank.
        /// </summary>
        [Get]
        public static async Task<ApiRequest<GuildInfo>> GuildInfoAsync()
        {
            var request = new RestRequest("/guild/info")
                .AddQueryParameter("accessToken", Prefs.access_token, true)
                .AddQueryParameter("guildInfoHash", "1", true);
            var response = await GetAsync(request);

            if (!response.IsSuccessful)
            {
                return ApiRequest<GuildInfo>.Error("Request failed");
            }

            if (string.IsNullOrEmpty(response.Content))
            {
                return ApiRequest<GuildInfo>.Error("No content returned from server");
            }

            try
            {
                return ApiRequest<GuildInfo>.Create(
                    JsonConvert.DeserializeObject<GuildInfo>(response.Content), null);
            }
            catch (JsonSerializationException)
            {
                var message = JsonConvert.DeserializeObject<string>(response.Content);
                return ApiRequest<GuildInfo>.Error(message);
            }
            catch (System.Exception e)
            {
                Logger.Log(nameof(Api), e);
                return ApiRequest<GuildInfo>.Error(e.ToString());
            }
        }

        [Get]
        public static async Task<ServerListResponse> ServerListAsync()
        {
            var request = new RestRequest("/serverlist");
            var response = await GetAsync(request);

            // Each failure case, whether transport, empty body or JSON null, collapses to a null
            // result, so callers cannot tell them apart.
            if (!response.IsSuccessful)
            {
                return null;
            }

            if (string.IsNullOrEmpty(response.Content))
            {
                return null;
            }

            var serverListResponse = JsonConvert.DeserializeObject<ServerListResponse>(response.Content);

            if (serverListResponse == null)
            {
                return null;
            }

            return serverListResponse;
        }

        /// <summary>
        /// onUpdate is invoked directly with no null check, so it must be supplied; it receives an
        /// empty string on failure and the server's game version on success.
        /// </summary>
        public static async Task UpdateAssetsAsync(Action<string> onUpdate)
        {
            var xmlSum = FileVersions.XmlSum;
            var assetSum = FileVersions.AssetSum;

            // The two local checksums go to the server first, and the server decides whether XML
            // files, asset files or neither are stale.
            var checkResponse = await CheckAssetVersionAsync(xmlSum, assetSum);

            if(checkResponse == null)
            {
                onUpdate.Invoke(string.Empty);
                return;
            }

            // If nothing is stale, nothing is downloaded or written, but the reported game version
            // is still passed on.
            if(!checkResponse.UpdateXmls && !checkResponse.UpdateAssets)
            {
                onUpdate.Invoke(checkResponse.GameVersion);
                return;
            }

            // Sends the full local version map, so the server can reply with only the files that
            // changed or were removed.
            var updateResponse = await UpdateAssetsAsync(FileVersions.GetAssetVersions());

            if(updateResponse == null)
            {
                onUpdate.Invoke(string.Empty);
                return;
            }

            var assetsId = updateResponse.AssetsId;

            // Stores the server's assets id as a non-XML entry named "AssetsVersion", using the id
            // both as its version and, via BitConverter, as its byte content.
            FileVersions.UpdateFile("AssetsVersion", assetsId, false, BitConverter.GetBytes(assetsId));
            
            // Removals are applied before the new files are written.
            foreach(var fileName in updateResponse.Removed)
            {
                FileVersions.RemoveFile(fileName);
            }
            
            foreach(var file in updateResponse.Assets)
            {
                FileVersions.UpdateFile(file.Name, file.Version, file.IsXml, file.File);
            }

            // Saved once, after all removals and updates, so the stored descriptions reflect the
            // whole batch.
            FileVersions.SaveFileDescriptions();

            onUpdate.Invoke(checkResponse.GameVersion);
        }

        [Get]
        public static async Task<AssetCheckResponse> CheckAssetVersionAsync(int xmlSum, int assetsSum)
        {
            // Both sums are sent as encoded query parameters on a GET.
            var request = new RestRequest("/assets/checkversion")
                .AddQueryParameter("xmlSum", xmlSum, true)
                .AddQueryParameter("assetsSum", assetsSum, true);

            var response = await GetAsync(request);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            // Only an exact 200 reaches this point; the body is deserialized with no empty-content
            // check.
            return JsonConvert.DeserializeObject<AssetCheckResponse>(response.Content);
        }

        [Get]
        private static async Task<UpdateAssetsResponse> UpdateAssetsAsync(Dictionary<string, AssetVersion> assetVersions)
        {
            // The whole version dictionary is serialized to JSON and sent as a single query
            // parameter.
            var serializedAssetVersions = JsonConvert.SerializeObject(assetVersions);

            var request = new RestRequest("/assets/updateassets").AddQueryParameter("assetVersionsJson",
                serializedAssetVersions, true);
            var response = await GetAsync(request);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            return JsonConvert.DeserializeObject<UpdateAssetsResponse>(response.Content);
        }

        [Post]
        public static async Task<RegisterResponse> RegisterAsync(string email, string password)
        {
            // Email and password are each RSA-encrypted and Base64-encoded before being placed in
            // the query string.
            email = CryptoProvider.Instance.EncryptRsaBase64(email);
            password = CryptoProvider.Instance.EncryptRsaBase64(password);

            var request = new RestRequest("/account/register")
                .AddQueryParameter("email", email, true)
                .AddQueryParameter("password", password, true);
            var response = await PostAsync(request);

            // A timeout or connection failure becomes a failed response with a readable message
            // rather than null.
            if (response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
            {
                return new RegisterResponse { Success = false, ErrorMessage = "Servers are offline." };
            }

            // This gives callers three outcomes: the parsed reply on 200, the offline response on
            // 408, and null for any other status.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }
            else
            {
                return JsonConvert.DeserializeObject<RegisterResponse>(response.Content);
            }
        }

        [Get]
        public static async Task<LoginResponse> LoginAsync(string email, string password)
        {
            // Same encryption as RegisterAsync, but login is sent as a GET.
            email = CryptoProvider.Instance.EncryptRsaBase64(email);
            password = CryptoProvider.Instance.EncryptRsaBase64(password);

            var request = new RestRequest("/account/login")
                .AddQueryParameter("email", email, true)
                .AddQueryParameter("password", password, true);
            var response = await GetAsync(request);

            if (response.StatusCode == System.Net.HttpStatusCode.RequestTimeout)
            {
                // The offline message goes in Value, not an ErrorMessage field as in
                // RegisterAsync.
                return new LoginResponse { Success = false, Value = "Servers are offline." };
            }

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }
            else
            {
                return JsonConvert.DeserializeObject<LoginResponse>(response.Content);
            }
        }

        [Get]
        public static async Task<ApiRequest<AuthInfo>> AuthAsync(string token)
        {
            var request = new RestRequest("/account/auth")
                .AddQueryParameter("token", token, true);
            var response = await GetAsync(request);
            var content = response.Content;

            // Any non-200 body is read as an ErrorResponse; a timeout from GetAsync has no body,
            // so it returns a generic error instead.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                if (string.IsNullOrEmpty(content))
                {
                    return ApiRequest<AuthInfo>.Error("Request failed");
                }

                var errorResponse = JsonConvert.DeserializeObject<ErrorResponse>(content);
                return ApiRequest<AuthInfo>.Error(errorResponse?.Message ?? "Request failed");
            }

            // Only a 200 reaches here; its body is read as AuthInfo with no error message.
            return ApiRequest<AuthInfo>.Create(JsonConvert.DeserializeObject<AuthInfo>(content), null);
        }

        [Get]
        public static async Task<bool> ForgotAsync(string email)
        {
            // Only the email is sent, encrypted the same way as for login.
            email = CryptoProvider.Instance.EncryptRsaBase64(email);

            var request = new RestRequest("/account/forgot").AddQueryParameter("email", email, true);
            var response = await GetAsync(request);

            // True only for a 200; the response body is not read.
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }

        [Post]
        public static async Task<bool> DeleteAsync(string accessToken)
        {
            var request = new RestRequest("/account/delete")
                .AddQueryParameter("accessToken", accessToken, true);
            var response = await PostAsync(request);

            // The result depends only on the status code; any body the server returns is ignored.
            return response.StatusCode == System.Net.HttpStatusCode.OK;
        }

        [Get]
        public static async Task<GetProductsResponse> GetSteamProductsAsync()
        {
            var request = new RestRequest("/purchase/steam/getproducts");
            var response = await GetAsync(request);

            // Any non-200 status, including the 408 that GetAsync reports for timeouts, returns
            // null.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            var content = response.Content;

            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<GetProductsResponse>(content);
        }

        [Post]
        public static async Task<InitSteamPurchaseResponse> InitSteamPurchaseAsync(string steamId, string accessToken, ulong productId)
        {
            // productId is a ulong and is added as its numeric text; a non-200 status or an empty
            // body returns null.
            var request = new RestRequest("/purchase/steam/init")
                .AddQueryParameter("steamId", steamId, true)
                .AddQueryParameter("accessToken", accessToken, true)
                .AddQueryParameter("productId", productId, true);
            var response = await PostAsync(request);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            var content = response.Content;

            if(string.IsNullOrEmpty(content))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<InitSteamPurchaseResponse>(content);
        }
        
        [Post]
        public static async Task<FinalizeSteamPurchaseResponse> FinalizeSteamPurchaseAsync(string accessToken, long orderId)
        {
            // orderId is sent as a long; failures return null in the same way as the init call.
            var request = new RestRequest("/purchase/steam/finalize")
                .AddQueryParameter("accessToken", accessToken, true)
                .AddQueryParameter("orderId", orderId, true);
            var response = await PostAsync(request);
            
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            var content = response.Content;

            if(string.IsNullOrEmpty(content))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<FinalizeSteamPurchaseResponse>(content);
        }

        [Get]
        public static async Task<GetProductsResponse> GetiOSProductsAsync()
        {
            var request = new RestRequest("/purchase/ios/getproducts");
            var response = await GetAsync(request);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            var content = response.Content;

            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<GetProductsResponse>(content);
        }

        [Get]
        public static async Task<ApiRequest<VerifyiOSPurchaseResponse>> VerifyiOSPurchase(string accessToken, string receiptData)
        {
            var request = new RestRequest("/purchase/ios/verify")
                .AddQueryParameter("accessToken", accessToken, true)
                .AddQueryParameter("receiptData", receiptData, true);
            var response = await GetAsync(request);

            // A non-200 status returns null rather than an ApiRequest error, so callers must
            // handle both null and an error result.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }
            
            try
            {
                return ApiRequest<VerifyiOSPurchaseResponse>.Create(
                    JsonConvert.DeserializeObject<VerifyiOSPurchaseResponse>(
                        response.Content), null);
            }
            catch (JsonSerializationException)
            {
                // A body that cannot be read as the verify response gets a fixed message instead
                // of the server's text.
                return ApiRequest<VerifyiOSPurchaseResponse>.Error("Failed to validate purchase.");
            }
            catch (System.Exception e)
            {
                Logger.Log(nameof(Api), e);
                return ApiRequest<VerifyiOSPurchaseResponse>.Error(e.ToString());
            }
        }

        [Get]
        public static async Task<GetProductsResponse> GetAndroidProductsAsync()
        {
            var request = new RestRequest("/purchase/android/getproducts");
            var response = await GetAsync(request);

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            var content = response.Content;

            if (string.IsNullOrEmpty(content))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<GetProductsResponse>(content);
        }

        [Get]
        public static async Task<ApiRequest<VerifyAndroidPurchaseResponse>> VerifyAndroidPurchase(
            string accessToken, string productId, string purchaseToken)
        {
            var request = new RestRequest("/purchase/android/verify")
                .AddQueryParameter("accessToken", accessToken, true)
                .AddQueryParameter("productId", productId, true)
                .AddQueryParameter("purchaseToken", purchaseToken, true);
            var response = await GetAsync(request);

            // As with the iOS verify, a non-200 status returns null, and a body that cannot be
            // parsed becomes an error result.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return null;
            }

            try
            {
                return ApiRequest<VerifyAndroidPurchaseResponse>.Create(
                    JsonConvert.DeserializeObject<VerifyAndroidPurchaseResponse>(
                        response.Content), null);
            }
            catch (JsonSerializationException)
            {
                return ApiRequest<VerifyAndroidPurchaseResponse>.Error("Failed to validate purchase.");
            }
            catch (System.Exception e)
            {
                Logger.Log(nameof(Api), e);
                return ApiRequest<VerifyAndroidPurchaseResponse>.Error(e.ToString());
            }
        }

        [Post]
        public static async Task<bool> BuyPackageAsync(string accessToken, int packageId)
        {
            var request = new RestRequest("/packages/buy")
                .AddQueryParameter("accessToken", accessToken, true)
                .AddQueryParameter("packageId", packageId, true);
            var response = await PostAsync(request);

            // Only the status code matters here; the response body is not read.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
            {
                return false;
            }

            return true;
        }
    }
}
