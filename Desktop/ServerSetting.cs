using System;
using System.IO;
using FensaLia;
using FensaLia.Darza.Crypto;
using FensaLia.Darza.Networking;
using Newtonsoft.Json;

namespace Desktop
{
    /// <summary>
    /// The servers the desktop start talks to, read from server.json beside the program: the web
    /// API's address, the host of the queue, and the public key the web API decrypts credentials
    /// with. It points the client at this machine's stand-ins (stubs/Server) instead of the
    /// addresses written in the code; the version check then hands on the rest.
    /// </summary>
    public class ServerSetting
    {
        public string ApiUrl;
        public string Host;
        public string PublicKey;

        public static void Apply()
        {
            var setting = JsonConvert.DeserializeObject<ServerSetting>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "server.json")));

            Api.Url = setting.ApiUrl;
            Api.Ip = setting.Host;
            Queue.Ip = setting.Host;
            Api.CreateRest();
            CryptoProvider.Instance = new CryptoProvider(new RSA(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, setting.PublicKey))));
        }
    }
}
