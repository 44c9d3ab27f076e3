/*
 * Runs the start-up sequence from connecting to the server up to the main menu. The constructor
 * connects; if that fails it retries through startReconnect. onConnect then plays the logo
 * animation, sends the asset versions and, after a delay, either registers a new account or logs
 * in. Each step calls advanceLoad, so the bar fills in quarters. On the registration path the
 * account comes back in handleRegisterResp, which then calls login. The CHARINFO and HELLORESP
 * replies each store their packet and call finish. Only the call that finds both packets stored
 * goes on to wait for assets and move to MainMenuScene.
 */
using System.Linq;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Textures;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Utils;
using Settings = FensaLia.Main.Src.Menus.Settings;

using FensaLia.Data;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Networking;

namespace FensaLia.Main.Src.GameScenes
{
    public class LoadingScene : Scene
    {
        SquareNode loading;

        HelloRespPacket h_resp;
        CharacterInfoPacket chars;

        LabelNode description;
        /// <summary>
        /// Reads and writes the bottom status label's text.
        /// </summary>
        string text { get { return description.text; } set { description.text = value; } }

        public const float start_delay = 2f;
        /// <summary>
        /// The four steps are: the delayed run in onConnect, login, the character info reply and
        /// the hello reply. Registration does not add a step.
        /// </summary>
        public const int taskCount = 4;
        int tasks_done = 0;

        object login_sync = new object();

		public LoadingScene(Vector2 size) : base(size) 
        {
            description = new LabelNode();
            description.bold = true;
            description.textSize = size.Y * 0.05f;
            description.position = new Vector2(size.X / 2, size.Y * 0.96f);
            description.vAlign = VerticalAlignment.Bottom;
            // Hidden when the "first_open" setting is true, and also when the setting is missing.
            description.hidden = GameSettings.getBool("first_open", true);

            addChild(description);


            // Cleared here so that finish waits until asset loading sets it true again.
            GameObjectSheet.ready = false;

            // On a failed connect, onConnect is passed to startReconnect as its callback, so the
            // sequence continues once a reconnect succeeds.
            Client.shared.connect((bool success) => 
            {
                if (success)
                    onConnect(); 
                else
                {
                    Client.shared.startReconnect(new Callback(onConnect));
                }
            }); //1 task

            PacketHandler.AddHandler(PacketType.RECONNECT, handleReconnectPacket);
            PacketHandler.AddHandler(PacketType.MESSAGE, handleMessagePacket);
		}

        public override void dispose()
        {
            base.dispose();

            PacketHandler.RemoveHandler(PacketType.MESSAGE, handleMessagePacket);
            PacketHandler.RemoveHandler(PacketType.CHARINFO, handleCharacterInfo);
            PacketHandler.RemoveHandler(PacketType.HELLORESP, handleHelloResp);
            PacketHandler.RemoveHandler(PacketType.REGISTERRESP, handleRegisterResp);
            PacketHandler.RemoveHandler(PacketType.RECONNECT, handleReconnectPacket);
        }

        /// <summary>
        /// Saves the IP the server points to and disconnects. It then opens a fresh LoadingScene,
        /// which starts the whole connect and login sequence again.
        /// </summary>
        public bool handleReconnectPacket(Packet packet)
        {
            MainGame.Log("Received Reconnect", true);
            ReconnectPacket rec_p = packet as ReconnectPacket;

            GameSettings.setString("current_ip", rec_p.ip);
            if (rec_p.testing)
            { // logging into test server, new set of accounts
                // Emptying uuid makes the next onConnect take the registration path.
                Settings.Settings.uuid = "";
                Settings.Settings.auth = "";
            }
            GameSettings.Flush();

            Client.shared.disconnect(false);

            MainGame.MoveTo(new LoadingScene(size));

            return false;
        }
        public bool handleMessagePacket(Packet packet)
        {
            MessagePacket msg_p = packet as MessagePacket;

            MessageInfo messageInfo = new MessageInfo();
            messageInfo.title = "Error";
            messageInfo.message = msg_p.Message;
            messageInfo.buttons = new string[] {"Ok"};
            // Whichever button is pressed, the client disconnects and loading starts again.
            messageInfo.call = (int index) => {
                Client.shared.disconnect(true);
                MainGame.FadeTo(new LoadingScene(size));
            };

            MainGame.Message(messageInfo);

            return false;
        }

        public void onConnect()
        {
            // run on main thread
            DispatchQueue.dispatch(() => {
                MainGame.Log("Client Connected", true);
                text = "";

                SpriteNode logo = new SpriteNode(TextureLibrary.texture("Logo"));
                // Scales the logo so its height is half the scene's height.
                logo.scale = new Vector2(size.Y * 0.5f / logo.texture.Height);
                logo.alpha = 0;
                logo.position = size * 0.5f;
                addChild(logo);

                SpriteNode blur = new SpriteNode(TextureLibrary.texture("Logo_b"));
                blur.alpha = 0;
                logo.addChild(blur);

                // With start_delay 2 the logo fades in from 2s to 2.8s and holds for 1s. It then
                // fades out from 3.8s to 4.6s and is removed.
                logo.run(GAction.sequence(
                    GAction.wait(start_delay),
                    GAction.fadeIn(0.8f, StepType.easeInSin),
                    GAction.wait(1f),
                    GAction.fadeOut(0.8f, StepType.easeOutSin),
                    GAction.removeFromParent(true)
                ));

                // The blur fades in together with the logo but fades out after 0.5s, ending at
                // 3.3s.
                blur.run(GAction.sequence(
                    GAction.wait(start_delay),
                    GAction.fadeIn(0.8f, StepType.easeInSin),
                    GAction.fadeOut(0.5f, StepType.easeOutSin),
                    GAction.removeFromParent(true) // remove blur
                ));

                {
                    // The bar is 60% of the scene height wide. Its anchor is on the left edge and
                    // its x scale starts at 0, so it grows to the right. Shifting it left by half
                    // its width centres it once it is full.
                    loading = new SquareNode(new Vector2(size.Y * 0.6f, size.Y * 0.06f));
                    loading.position = size * 0.5f;
                    loading.position.X -= loading.size.X / 2;
                    loading.scale = new Vector2(0, 1);
                    loading.anchorPoint = new Vector2(0, 0.5f);

                    addChild(loading);
                }

                // after logo appears, perform next actions
                run(GAction.sequence(
                    GAction.wait(start_delay + 3.5f),
                    GAction.run(() => {
                        // An empty uuid means there is no stored account, so a new one is
                        // registered instead.
                        if (Settings.Settings.uuid == "")
                        {
                            advanceLoad();
                            // The handler is added before the packet is sent, so it is in place
                            // when the reply arrives.
                            PacketHandler.AddHandler(PacketType.REGISTERRESP, handleRegisterResp);
                            Client.shared.Send(new RegisterPacket() { auth = "" });
                        }
                        else
                        {
                            advanceLoad();
                            login();
                        }
                    })
                ));

                // handle ping packet
                PacketHandler.AddHandler(PacketType.PING, (Packet p) => {
                    Client.shared.Send(new PingPacket());
                    return false;
                });

                AssetVersionsPacket packet = new AssetVersionsPacket();

                // Each XML and image file's version is sent, cast to short, keyed by its name.
                // Both loops iterate over a ToArray copy.
                foreach (KeyValuePair<string, ManagedFile> file in VersionControl.infoFile.xmls.ToArray())
                {
                    packet.XmlVersions.Add(file.Key, (short)file.Value.version);
                }

                foreach (KeyValuePair<string, ManagedFile> file in VersionControl.infoFile.images.ToArray())
                {
                    packet.ImageVersions.Add(file.Key, (short)file.Value.version);
                }

                Client.shared.Send(packet);
            });
        }
        /// <summary>
        /// Stores and flushes the new credentials, then logs in with them.
        /// </summary>
        public bool handleRegisterResp(Packet packet)
        {
            RegisterRespPacket reg_resp = packet as RegisterRespPacket;

            MainGame.Log(string.Format("Received Account: {0}", reg_resp.uuid), true);

            Settings.Settings.uuid = reg_resp.uuid;
            Settings.Settings.auth = reg_resp.auth;

            GameSettings.Flush();

            login();
            return true;
        }
        public void login()
        {
            // Counts as one of the four steps on both paths.
            advanceLoad();

            PacketHandler.AddHandler(PacketType.CHARINFO, handleCharacterInfo); //1 task
            PacketHandler.AddHandler(PacketType.HELLORESP, handleHelloResp); // 1 task

            HelloPacket hello = new HelloPacket();
            hello.uuid = Settings.Settings.uuid;
            hello.auth = Settings.Settings.auth;
            // Sent in the form "version-build".
            hello.version = MainGame.version + "-" + MainGame.build;
            hello.dataVersion = "0";
            hello.platform = Linker.IOS ? "ios" : "android";
            Client.shared.Send(hello);

            MainGame.Log(string.Format("Logging in with Account: {0}", hello.uuid), true);
            text = "Logging In...";
        }
        /// <summary>
        /// Keeps the packet locally for finish's check and also puts it in Globals for later
        /// scenes.
        /// </summary>
        public bool handleCharacterInfo(Packet packet)
        {
            CharacterInfoPacket char_p = packet as CharacterInfoPacket;

            advanceLoad();

            chars = char_p;
            Globals.characters = char_p;

            finish();
            return true;
        }
        public bool handleHelloResp(Packet packet)
        {
            HelloRespPacket hello_p = packet as HelloRespPacket;

            advanceLoad();

            h_resp = hello_p;
            Globals.h_resp = hello_p;

            // Splits the comma-separated challenge data into ChallengeData entries keyed by Id.
            // ToDictionary throws if two entries share an Id.
            Globals.challengeData = FensaLia.Data.Utils.componentsSplitByComma<ChallengeData>(hello_p.challengeData, (string a) => { return new ChallengeData(a); }).ToDictionary(a => a.Id);
            Globals.linkedEmail = hello_p.linkedEmail;

            finish();

            text = "Logged In";

            return true;
        }

        //Only to be done on 1 thread, need lock because two events can be triggred at the same time
        public void finish()
        { // happening on networking thread
            // The two replies can arrive at the same moment, and the lock makes sure only one
            // caller runs this block.
            lock (login_sync)
            {
                // The first of the two replies returns here; the second, finding both set,
                // continues.
                if (chars == null || h_resp == null)
                    return;

                text = "Loading Assets...";

                // wait for assets to load
                while (!GameObjectSheet.ready);

                text = "Loaded Assets";

                description.run(GAction.fadeOut(0.5f, StepType.linear));

                // The notification registration request is posted from the second launch on.
                if (Settings.Settings.app_lauch_count >= 2)
                    Linker.post("notif_register", null);

                // The bar waits 0.5s while the label fades, then fades out itself before the scene
                // changes.
                loading.run(GAction.sequence(
                    GAction.wait(0.5f),
                    GAction.fadeOut(0.5f, StepType.easeOutSin),
                    GAction.run(() => {
                    MainGame.MoveTo(new MainMenuScene(size));
                    Linker.post("gamecenter_authenticate", null); // single request, no callback necessary
                }))); 
            }
        }

        /// <summary>
        /// Needs the bar that onConnect creates. removeAllActions stops any unfinished scale
        /// animation, so each call animates from where the bar is. For example, the third call
        /// scales x to 3/4 = 0.75 over 0.3s.
        /// </summary>
        public void advanceLoad()
        {
            tasks_done++;

            loading.removeAllActions();
            loading.run(GAction.scaleToX(tasks_done/(float)taskCount, 0.3f, StepType.linear));
        }
    }
}
