/*
 * Lets the player pick a game server from a list sent by the server. The constructor shows a
 * loading overlay, sends GetServersPacket and adds a SERVERLIST handler. That handler lays out one
 * ServerButton per server in a two-column grid inside a scroll node, preselects the one matching
 * the stored IP and removes the overlay. selectServer moves the highlight by changing button
 * alphas. Back returns to the menu if the selection still matches the starting IP. Otherwise it
 * saves the new IP, disconnects and restarts through LoadingScene.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Textures;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Servers;
using FensaLia.Networking.Packets.Utils;

using FensaLia.Data;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Networking;

namespace FensaLia.Main.Src.GameScenes
{
    public class ServerScene : Scene
    {
        public LoadingOverlay loading;
        public ScrollNode scroll;

        public ServerButton[] servers;
        public ServerButton currentServer;

        public string start;

        public ServerScene(Vector2 size) : base(size)
        {
            loading = new LoadingOverlay(this);
            addChild(loading);

            // One quarter of the scene width, so Back is centred at one eighth of the width.
            float w = size.X / 4;

            LabelNode back = new LabelNode();
            back.textSize = size.Y * 0.08f;
            back.position = new Vector2(w - w / 2, size.Y * 0.1f);
            back.text = "Back";
            back.bold = true;
            back.touchable = true;
            back.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                if (c)
                {
                    // return to menu if server hasnt changed
                    if (currentServer == null || start == currentServer.server.IP)
                        MainGame.FadeTo(new MainMenuScene(size));
                    else
                    { // load game
                        GameSettings.setString("current_ip", currentServer.server.IP);
                        GameSettings.Flush();
                        Client.shared.disconnect(false);
                        MainGame.FadeTo(new LoadingScene(size));
                    }
                }
            };
            addChild(back);

            BackgroundSprite backSprite = new BackgroundSprite(this);
            addChild(backSprite);


            // Covers the top part of the scene and takes its touches, so scrolled buttons under it
            // cannot be pressed.
            SpriteNode menuBlocker = new SpriteNode(TextureLibrary.MenuBlocker);
            menuBlocker.scale = backSprite.scale;
            menuBlocker.layer = -1;
            menuBlocker.touchable = true; // blocks touches
            menuBlocker.anchorPoint = Vector2.Zero; // relative to top left of scene
            addChild(menuBlocker);

            float blocked_height = size.Y * 0.20f;
            // The crop height is in texture pixels, so the scene height is divided by the scale.
            // For example, 200 units at scale 2 gives a crop of 100.
            menuBlocker.crop.Height = (int)(blocked_height / menuBlocker.scale.Y);
            // A child square with the background's dim colour and alpha, so the blocked strip
            // matches the dimmed background.
            menuBlocker.addChild(new SquareNode(new Vector2(menuBlocker.texture.Width, menuBlocker.crop.Height)) { alpha = backSprite.backDim.alpha, color = backSprite.backDim.color, anchorPoint = Vector2.Zero });

            // Fills the 80% of the scene below the blocked strip and is drawn behind it.
            scroll = new ScrollNode(new Vector2(size.X, size.Y * 0.8f));
            float node_y = blocked_height;

            scroll.position.Y = node_y;
            scroll.layer = -2;
            addChild(scroll);

            loading.show();

            // An empty string if no server has been stored yet.
            start = GameSettings.getString("current_ip", ""); // remember which server user started on

            GetServersPacket getServers = new GetServersPacket();
            Client.shared.Send(getServers);

            PacketHandler.AddHandler(PacketType.SERVERLIST, (Packet packet) => {
                ServerListPacket serverListPacket = packet as ServerListPacket;

                ServerInfo[] infos = serverListPacket.servers;

                Vector2 node_size = new Vector2(size.X / 2, size.Y * 0.15f);
                servers = new ServerButton[infos.Length];

                for (int i = 0; i < infos.Length; i++)
                {
                    // Declared before it is assigned so the callback lambda can refer to this same
                    // button.
                    ServerButton btn = null;
                    btn = new ServerButton(infos[i], node_size, new Callback(() => { selectServer(btn); }));
                    // The column comes from i % 2 (centres at 25% and 75% of the width) and the
                    // row from i / 2. For example, i = 3 is placed at x = 0.75 of the width and y
                    // = 1.5 button heights.
                    btn.position = new Vector2(size.X * (0.25f) + (i % 2) * (size.X / 2), node_size.Y / 2 + node_size.Y * (i / 2));

                    if (btn.server.IP == start)
                        selectServer(btn);

                    servers[i] = btn;
                    scroll.addChild(btn);
                }

                // The number of rows is rounded up, for example 5 servers give (5+1)/2 = 3 rows.
                scroll.contentSize = ((servers.Length + 1)/2) * node_size.Y;

                loading.dismiss();
                loading.dispose();

                return true;
            }); 
        }

        /// <summary>
        /// The previous highlight goes back to 0.2 alpha, and the new one is raised to 0.4.
        /// </summary>
        void selectServer(ServerButton btn)
        {
            if (currentServer != null)
                currentServer.back.alpha = 0.2f;

            currentServer = btn;
            currentServer.back.alpha = 0.4f;
        }
    }

    /// <summary>
    /// A dark touchable rectangle with the server name label and a status label on top.
    /// </summary>
    public class ServerButton : Node
    {
        public ServerInfo server;
        public SquareNode back;

        public ServerButton(ServerInfo server, Vector2 size, Callback onTouch)
        {
            this.server = server;

            back = new SquareNode(size);
            back.color = Microsoft.Xna.Framework.Color.Black;
            back.alpha = 0.2f;
            back.touchable = true;
            back.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                // The callback only runs when the touch-end flag is true.
                if (c)
                    onTouch.Invoke();
            };
            addChild(back);

            LabelNode name = new LabelNode();
            name.bold = true;
            name.textSize = size.Y * 0.5f;
            // Underscores in the name are shown as spaces.
            name.text = server.Name.Replace("_", " ") + ":   ";
            name.hAlign = HorizontalAlignment.Left;
            addChild(name);

            LabelNode status = new LabelNode();
            status.bold = true;
            // White means Normal, yellow means Crowded, and any other status is red.
            status.color = server.Status == ServerStatus.Normal ? Microsoft.Xna.Framework.Color.White : server.Status == ServerStatus.Crowded ? Microsoft.Xna.Framework.Color.Yellow : Microsoft.Xna.Framework.Color.Red;
            status.text = server.Status.ToString();
            status.textSize = size.Y * 0.5f;
            status.hAlign = HorizontalAlignment.Right;
            addChild(status);

            // The name label is left-aligned at -w/2 and the status label right-aligned at w/2, so
            // together they are centred on the button.
            float w = name.size.X + status.size.X;

            name.position = new Vector2(-w / 2, 0);
            status.position = new Vector2(w / 2, 0);
        }
    }
}
