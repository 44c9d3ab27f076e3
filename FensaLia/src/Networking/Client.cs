/*
 * Connects the game to its server and exchanges length-prefixed, encrypted packets with it. The
 * server address is used from settings or fetched from a manager service through GetIP. Send
 * frames and encrypts each packet, and queues any that arrive while another is being sent or while
 * the socket cannot accept data. DataAvailable gathers incoming bytes until a whole frame is in,
 * then decrypts it and hands it to PacketHandler. A static failure count links startReconnect to
 * connect, so the address is looked up again after a failure.
 */
using DarzasNet;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine;
using FensaLia.Data;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Utils;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Main.Src.Menus.Settings;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src;
using Microsoft.Xna.Framework;
using FensaLia.Networking.Packets.Servers;
using System.IO;
using System;
using System.Threading.Tasks;
namespace FensaLia.Networking
{
using BitConverter = System.BitConverter;
using DateTime = System.DateTime;
using System.Net;
public class Client : IClientHandler
{
    public static Client shared;

    public DarzasClient native;
    public const string managerIP = "203.0.113.10:5454";
    public const bool Allow_Custom_IP = false;
    public const int Fail_Count_Max = 1;
    private const string Unable_To_Connect_Error = "Try again, or check http://reddit.com/r/FensaLia for updates";

    /// <summary>
    /// Holds one incoming frame at a time. It is created in Initialize and reset after each frame
    /// is dispatched.
    /// </summary>
    private PacketBuffer buffer;


    public Client()
    {
        PacketHandler.AddHandler(PacketType.CHALLENGEUPDATED, handleChallengeCompleted);
    }

    /// <summary>
    /// A positive NewTier replaces the stored entry. Otherwise only the value changes, the known
    /// tier is kept, and an unseen challenge gets a tier-0 entry.
    /// </summary>
    public bool handleChallengeCompleted(Packet packet)
    {
        var pack = packet as ChallengeUpdatedPacket;
        if(pack.NewTier > 0)
        {
            MainGame.Log("Challenge Completed: " + pack.Challenge);
            Globals.challengeData[pack.Challenge] =  new ChallengeData() { Tier = pack.NewTier, Id = pack.Challenge, Value = pack.Value};
        }
        else
        {
            ChallengeData oldData;
            if(Globals.challengeData.ContainsKey(pack.Challenge))
            {
                oldData = Globals.challengeData[pack.Challenge];
                oldData.Value = pack.Value;
            }
            else
            {
                oldData = new ChallengeData() { Tier = 0, Id = pack.Challenge, Value = pack.Value };
            }
            // Stored in both branches, so an unseen challenge is added and a known one is replaced
            // by its updated record.
            Globals.challengeData[pack.Challenge] = oldData;
        }

        return false;
    }
    public bool connected { get { return native.Connected; } }

    private object _sendLock = new object();
    private ConcurrentList<Packet> packetsToSend = new ConcurrentList<Packet>();
    /// <summary>
    /// Shared by all instances. Any count of 1 or more makes the next connect fetch a fresh
    /// address, and that connect resets the count to 0.
    /// </summary>
    private static int failCount = 0;
    public static void connectionFailed()
    {
        failCount++;
    }
    public void disconnect(bool reconnect)
    {
        native.Disconnect(reconnect);
    }
    /// <summary>
    /// Each failure raises failCount and waits for the player to press Ok. A failed retry calls
    /// this again, so the player is asked until a connection succeeds.
    /// </summary>
    public void startReconnect(Callback onConnect)
    {
        connectionFailed();
        MainGame.Log("Connection Failed, retrying");
        MainGame.Message(new MessageInfo()
        {
            title = "Connection Error",
            message = "Unable to connect to the server",
            buttons = new[] { "Ok" },
            call = (index) =>
            {
                connect((success) =>
                {
                    if(success)
                    {
                        onConnect();
                    }
                    else
                    {
                        startReconnect(onConnect);
                    }
                });
            }
        });
    }

    public static DateTime lastGetIP = DateTime.Now;


    DateTime lastChat = DateTime.Now;

    /// <summary>
    /// Allows one chat message every three seconds. Text sent sooner is dropped, not queued.
    /// </summary>
    public void sendChat(string text)
    {
        if(DateTime.Now > lastChat.AddSeconds(3))
        {
            lastChat = DateTime.Now;
            Send(new ChatPacket() { text = text });
        }
    }

    public void connect(string ip, int port, System.Action<bool> callback)
    {
        native.Initialize(ip, port);
        native.Connect(callback);
    }

    public void connect(System.Action<bool> callback)
    {
        if(native.Connected)
        {
            callback(true);
            return;
        }
        var ip = GameSettings.getString("current_ip", "");
        int port = 2626;
        
        native.Initialize(ip, port);

        // The address is fetched from the manager when the stored one is empty, is the text null,
        // or any failure has been counted. Otherwise the address set by the earlier Initialize is
        // used.
        if(ip == "" || failCount >= 1 || ip == "null" && failCount == 0)
        {
            failCount = 0;
            ip = "_";
            var returned = false;
            GetIP((st) =>
            {
                if(returned) return;
                MainGame.Log(st);
                // A reply that does not split into four dot-separated parts is treated as error
                // text, such as the timeout message. It is shown to the player, and the callback
                // then reports failure.
                if(st.Split('.').Length != 4)
                {
                    MainGame.Message(new MessageInfo("Network Error", st, (index) =>
                    {
                        callback(false);
                    }));
                }
                else
                {
                    returned = true;
                    ip = st;
                    GameSettings.setString("current_ip", ip);
                    GameSettings.Flush();
                    if(st == "null" || st == "")
                    {
                        callback(false);
                        return;
                    }
                    native.Initialize(ip, port);

                    try
                    {
                        native.Connect(callback);
                    }
                    catch(System.Exception e)
                    {
                        MainGame.Log(e.ToString());
                        callback(false);
                    }
                }
            });
        }
        else
        {
            native.Connect(callback);
        }
        
    }

    /// <summary>
    /// S encrypts outgoing frames and R decrypts incoming ones. Both are static, so every Client
    /// shares them.
    /// </summary>
    static FensaLia.Networking.Packets.Utils.RC4 S = new FensaLia.Networking.Packets.Utils.RC4(
        (RC4Key)StringUtils.Unify(new[] {"SEND_KEY_PART_1", "SEND_KEY_PART_2", "SEND_KEY_PART_3", "SEND_KEY_PART_4", "SEND_KEY_PART_5"}, new[] {1, 3, 0, 2, 4},
            new[] {"SEND_PAD_1", "SEND_PAD_2", "SEND_PAD_3", "SEND_PAD_4", "SEND_PAD_5", "SEND_PAD_6"}));
    static RC4 R = new RC4((RC4Key)StringUtils.Unify(new[] { "RECV_KEY_PART_1", "RECV_KEY_PART_2", "RECV_KEY_PART_3", "RECV_KEY_PART_4", "RECV_KEY_PART_5" }, new[] { 3, 1, 4, 2, 0}, new[] { "RECV_PAD_1", "RECV_PAD_2", "RECV_PAD_3", "RECV_PAD_4" }));
    /// <summary>
    /// The wrapper lets only the first call reach the callback. Whichever comes first, the server's
    /// reply or the error text sent after five seconds, is delivered and the other is ignored.
    /// </summary>
    public static async void GetIP(System.Action<string> callback)
    {
        string ret = "";
        var original = callback;
        int done = 0;
        callback = (s) =>
        {
            if(System.Threading.Interlocked.Exchange(ref done, 1) == 0)
                original(s);
        };
        MainGame.Log("Get IP started...");
        lastGetIP = System.DateTime.Now;

        // On iOS the request goes to the platform through a notification, and its reply passes
        // through the same wrapper.
        if(Linker.IOS)
        {
            Linker.post(Notifications.Http_GetIP, new GetIpInfo()
                {
                    callback = (str) =>
                    {
                        callback(str);
                    }
                });
            await Task.Delay(5000);
            callback(Unable_To_Connect_Error);
            return;
        }
        
        try
        {
            var request = (HttpWebRequest)WebRequest.Create(string.Format("http://{0}/Servers/Get", managerIP));
            request.BeginGetResponse(GetResponseCallback, new System.Tuple<HttpWebRequest, System.Action<string>>(request, callback));
        }
        catch(System.Exception e)
        {
            MainGame.Log(e.ToString());
            // A request that cannot be started passes an empty string, which connect shows as an
            // error.
            callback(ret);
        }

        await Task.Delay(5000);
        callback(Unable_To_Connect_Error);
    
    }

    /// <summary>
    /// A non-OK status passes an empty string. An exception is only logged, which leaves the
    /// five-second timeout in GetIP to report failure.
    /// </summary>
    static void GetResponseCallback(System.IAsyncResult ar)
    {
        string ret = "";
        var state = (System.Tuple<HttpWebRequest, System.Action<string>>)ar.AsyncState;
        try
        {
            var response = (HttpWebResponse)state.Item1.EndGetResponse(ar); 

            if (response.StatusCode == HttpStatusCode.OK)
            {
                using (var sr = new StreamReader(response.GetResponseStream()))
                {
                    ret = sr.ReadToEnd();
                }
            }
            state.Item2(ret);
        }
        catch(System.Exception e)
        {
            MainGame.Log(e.ToString());
        }
    }

    /// <summary>
    /// Must run before any data arrives: it makes this object the native client's handler and
    /// creates the receive buffer.
    /// </summary>
    public void Initialize()
    {
        native.Handler = this;
        buffer = new PacketBuffer();
    }
        
        
    /// <summary>
    /// The first four bytes of each frame hold its total length, including those four bytes, in the
    /// platform's byte order, which matches how Send writes it. A read of 0 or -1, or a length
    /// under 4, is handled as the server dropping the client.
    /// </summary>
    public void DataAvailable()
    {
        while(native.HasBytesAvailable)
        {
            byte[] temp = buffer.GetBuffer();
            int i = native.Read(temp, temp.Length);
            if(i == 0 || i == -1)
            {
                ServerKicked();
                return;
            }
            buffer.Advance(i, temp);
            // When exactly four bytes are in, the length prefix is complete, so the buffer is
            // resized to the frame's size.
            if(buffer.Index == 4)
            {
                int size = BitConverter.ToInt32(buffer.Bytes, 0);
                if(size < 4)
                {
                    ServerKicked();
                    return;
                }
                buffer.Resize(size);
            }
            else if(buffer.BytesRemaining() <= 0)
            {
                var packet = buffer.Bytes;
                // Only the bytes after the prefix are decrypted, matching what Send encrypts. The
                // decrypted frame is then turned into a packet and dispatched.
                R.Process(packet, 4, packet.Length - 4);
                PacketHandler.Handle(Packet.Create(packet));
                buffer.Reset();
            }
        }
    }


    public void Log(object obj)
    {
        MainGame.Log(obj.ToString());
    }

#region Communication
    public void LostConnection()
    {
        MainGame.Log("Lost Connection");
        MainGame.Message(new MessageInfo() { title="Disconnected", message="Lost connection to the server", call=(obj) => 
            {
                native.Disconnect(true);
                MainGame.FadeTo(new LoadingScene(MainGame.currentScene.size));
            }
        });
    }

    /// <summary>
    /// Like LostConnection, this waits for the player to press the button, then disconnects with
    /// reconnect set and fades to the loading scene.
    /// </summary>
    public void ServerKicked()
    {
        MainGame.Log("Server Disconnected Client");
        MainGame.Message(new MessageInfo() { title="Disconnected", message= "You have been disconnected from the server", call=(obj) => 
        {
                native.Disconnect(true);
                MainGame.FadeTo(new LoadingScene(MainGame.currentScene.size));
        }});
    }

    /// <summary>
    /// Sends at most one queued packet. Because Send calls this again after each send, the queue
    /// drains through nested calls on the same thread, which the lock allows because it can be
    /// re-entered.
    /// </summary>
    public void SendQueue()
    {
        lock(_sendLock)
        {
            if(packetsToSend.Count > 0)
            {
                var next = packetsToSend.Get(0);
                packetsToSend.RemoveAt(0);
                Send(next);
            }
        }
    }

    private bool _sending;

    /// <summary>
    /// Packets are dropped when null or while not connected. They are queued when the socket cannot
    /// send or another send is under way.
    /// </summary>
    public void Send(Packet packet)
    {
        if(packet == null)
            return;

        if(!native.Connected)
            return;

        if(!native.CanSend)
        {
            packetsToSend.Add(packet);
            return;
        }
        if(_sending)
        {
            packetsToSend.Add(packet);
            return;
        }
        _sending = true;

        var stream = new MemoryStream();
        byte[] result;
        using(PacketWriter pw = new PacketWriter(stream))
        {
            // A zero placeholder reserves the length prefix. Its four bytes are overwritten below
            // with the final frame length, so the receiver can size its buffer, and the prefix
            // itself is left unencrypted.
            pw.Write((int)0);
            pw.Write(packet.Id);
            packet.Write(pw);
        }
        result = stream.ToArray();
        var sizeOfPacket = BitConverter.GetBytes(result.Length);
        result[0] = sizeOfPacket[0];
        result[1] = sizeOfPacket[1];
        result[2] = sizeOfPacket[2];
        result[3] = sizeOfPacket[3];
        S.Process(result, 4, result.Length - 4);

        native.Send(result);
        // The flag is cleared before draining, so the packet SendQueue passes back in is sent
        // rather than queued again.
        _sending = false;
        SendQueue();
    }
#endregion
 }
}
