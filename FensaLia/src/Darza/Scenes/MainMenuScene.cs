/*
 * Runs the game's title screen. Begin loads the menu map and then either builds the interface at
 * once in offline mode or starts an async chain: fetch the server list, ping every server, pick a
 * preferred host, then check any saved access token. The async methods hand their outcome to
 * Update through boolean flags (_pingsFinished, _tokenAuthenticationFinished, _removeDots,
 * _gotoGame), and Update acts on them on a later tick. LoadUI builds the animated backdrop, the
 * labels and the menu once; the menu's callbacks drive server choice, login, settings and the
 * connect flow that ends in GameScene.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Linq;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.MainMenu;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Data;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using JalbeVia.Maps;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex;
using WelleMex.Packets;
using WelleMex.Packets.WebServer;
using WelleMex.Structures;
using WelleMex.Structures.Guilds;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Scenes
{
    /// <summary>
    /// Scene holding the title screen's UI, login state and the steps that lead into a game
    /// session.
    /// </summary>
    public class MainMenuScene : Scene
    {
        /// <summary>
        /// Account data from the last successful token check; UpdateLoggedInStatus reads its
        /// Username.
        /// </summary>
        private AuthInfo _auth;
        private SpriteNode _discordButton;
        private LoadingDots _dots;
        /// <summary>
        /// Set by ConnectCallback on success; Update consumes it and switches to GameScene.
        /// </summary>
        private bool _gotoGame;
        /// <summary>
        /// True when the authenticated account has a non-blank email, which decides between the
        /// "Link Account" and "Logged in as" texts.
        /// </summary>
        private bool _linkedEmail;
        private LabelNode _loginLogout;
        private OptionsMenu _optionsMenu;
        private MainMenu.MainMenu _mainMenu;
        /// <summary>
        /// Raised by GetServerIps once a preferred host is settled; Update then either loads the UI
        /// or authenticates the saved token.
        /// </summary>
        private bool _pingsFinished;
        /// <summary>
        /// Guards GotoGame against re-entry while a connect is in flight; it is cleared again on
        /// each failure path.
        /// </summary>
        private bool _playPressed;
        private LabelNode _registerName;
        /// <summary>
        /// Asks Update to drop the loading dots on its next pass; Update checks it before
        /// _pingsFinished, so a request made while handling pings is carried out one tick later.
        /// </summary>
        private bool _removeDots;
        private bool _tokenAuthenticated;
        /// <summary>
        /// One-shot signal from AuthenticateToken, on both success and failure, that Update should
        /// load the UI and refresh the login labels.
        /// </summary>
        private bool _tokenAuthenticationFinished;
        /// <summary>
        /// Makes LoadUI run its body only once, even though both the ping path and the
        /// authentication path call it.
        /// </summary>
        private bool _uiLoaded;
        private GameObjectLayer _gol;
        private World         _world;
        private Node          container;
        private GameObject    DarzaObject;

        public override void Begin(DarzaWindow window)
        {
            // Reports "Main Menu" to the platform broker before the base scene is set up.
            DarzaWindow.Broker.UpdateServer("Main Menu");

            base.Begin(window);
            Origin = new Vector2(0, 0);

            DarzaWindow.DarzaTime.RealTime = -1;
            // The returned bytes are read as an RmapReader and wrapped in a World only when result
            // comes back false.
            var data = FileVersions.LoadMenuMap(out var result);
            if (!result)
            {
                RmapReader map;
                using (var stream = new MemoryStream(data))
                 map = new RmapReader(stream);

                 _world = new World(this, map);
            }

            container = new Node();
            Scene.DebugLabel.Hidden = true;

            // Offline mode skips the server list and authentication entirely and builds the UI
            // straight away after the alert.
            if (Api.OfflineMode)
            {
                Alert.Present(this, "Unable to connect to server", "Game will start in offline mode.",
                              id => { return; }, "Ok");
                Scene.DebugLabel.Hidden = true;
                LoadUI();

                return;
            }

            // Fire-and-forget; its outcome arrives later through _pingsFinished.
            GetServerIps();
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            // Token check done: clear the flag first so this block runs once per check, remove the
            // dots, then build the UI before UpdateLoggedInStatus, which needs the labels LoadUI
            // creates.
            if (_tokenAuthenticationFinished)
            {
                _tokenAuthenticationFinished = false;

                if (_dots != null)
                {
                    RemoveChild(_dots);
                    _dots = null;
                }

                LoadUI();
                UpdateLoggedInStatus();
            }

            if (_removeDots)
            {
                _removeDots = false;
               
                if (_dots != null)
                {
                    // Removed through Parent rather than this scene, so it works whichever node
                    // the dots were attached to.
                    _dots.Parent.RemoveChild(_dots);
                    _dots = null;
                }
            }

            if (_pingsFinished)
            {
                _pingsFinished = false;

                var accessToken = Prefs.access_token;

                // No saved token means there is nothing to authenticate, so the UI is shown in its
                // logged-out form; the dots go on the next tick through _removeDots.
                if (string.IsNullOrWhiteSpace(accessToken))
                {
                    _removeDots = true;
                    LoadUI();
                }
                else AuthenticateToken(accessToken);
            }

            if (_gotoGame)
            {
                _gotoGame = false;
                // The saved token goes to GameScene, so a token cleared before this point is
                // passed on as empty.
                DarzaWindow.SetScene(new GameScene(Prefs.access_token));
            }

            // The options menu can be closed from elsewhere; dropping the stale reference lets
            // ToggleOptions build a fresh one next time.
            if (_optionsMenu != null && _optionsMenu.Parent == null)
                _optionsMenu = null;
        }

        /// <summary>
        /// Fetches the server list, records it in Api.Servers, makes sure the saved preference
        /// names a listed server, fills it with the fastest host when empty, and finally raises
        /// _pingsFinished. Each failure shows a close-game alert and returns without raising it.
        /// ConnectCallback also calls it again after a failed connect.
        /// </summary>
        private async void GetServerIps()
        {
            if (_dots == null)
            {
                _dots       = new LoadingDots(Size) {Layer = int.MaxValue};
                AddChild(_dots);
            }
            // A different web server makes the stored host and name meaningless, so both are
            // cleared and saved.
            if (Prefs.last_web_server_ip != Api.Url)
            {
                Prefs.last_web_server_ip    = Api.Url;
                Prefs.preferred_server_host = "";
                Prefs.preferred_server_name = "";
                GameSettings.Flush();
            }

            // Null when either the call or its Servers list is null; either case is treated as no
            // servers being up.
            var hosts = (await Api.ServerListAsync())?.Servers.ToArray();
            if (hosts == null) {
                Alert.PresentCloseGame(this, "Error Occurred", "There are currently no servers up. Please try again later.");
                return;
            }

            foreach (var host in hosts)
                Api.Servers[host.Host] = host;

            var found = false;
            // A preference that is not in the current list is wiped so the fallback below can
            // replace it.
            foreach (var host in hosts)
            {
                if (host.Host == Prefs.preferred_server_host)
                {
                    found = true;
                    break;
                }
            }

            if (!found)
            {
                Prefs.preferred_server_host = "";
                Prefs.preferred_server_name = "";
                GameSettings.Flush();
            }

            var bestHost = await GetBestHostAsync(hosts);
            if (string.IsNullOrEmpty(bestHost))
            {
                Alert.PresentCloseGame(this, "Error Occurred", "There is currently no best host.");
                return;
            }

            // An existing valid preference is kept; only an empty one is overwritten with the ping
            // winner.
            if (string.IsNullOrEmpty(Prefs.preferred_server_host))
            {
                Prefs.preferred_server_host = bestHost;
                Prefs.preferred_server_name = Api.Servers[Prefs.preferred_server_host].ServerName;
                GameSettings.Flush();
            }

            Logger.Log(this, "Pinging Servers Finished", ConsoleColor.Gray);
            _pingsFinished = true;
        }

        /// <summary>
        /// Pings every server, writes each measured time back into Api.Servers, and returns the
        /// host of the best result or null. A Time of -2 is picked at once and ends the scan, so
        /// entries after it keep their old time. Otherwise the smallest non-negative time wins.
        /// Example: times 40, -1, 25 pick the third server; times 40, -2, 10 pick the second and
        /// leave the third's time unwritten. All-negative results return null.
        /// </summary>
        private async Task<string> GetBestHostAsync(ServerInfo[] servers)
        {
            Logger.Log(this, string.Format("Pinging {0} Server(s)...", servers.Length), ConsoleColor.Gray);

            var results = await RingPingsAync(servers);
            if (results == null)
                return null;
            if (results.Length == 0)
                return null;

            ServerPing bestServer = null;
            var        lowest     = int.MaxValue;
            foreach (var result in results)
            {
                // The entry is read, changed and stored back under the same host key rather than
                // changed in place.
                var newInfo = Api.Servers[result.Server.Host];
                newInfo.Time = result.Time;
                Api.Servers[result.Server.Host] = newInfo;

                if (result.Time == -2)
                {
                    bestServer = result;
                    break;
                }

                if (result.Time >= 0 && result.Time < lowest)
                {
                    bestServer = result;
                    lowest     = result.Time;
                }
            }

            return bestServer?.Server.Host;
        }

        /// <summary>
        /// Starts one round-trip measurement per server so they run at the same time, waits for all
        /// of them, and returns the results in the same order as the input. Null or empty input
        /// returns null, which GetBestHostAsync also reports as null.
        /// </summary>
        private static async Task<ServerPing[]> RingPingsAync(ServerInfo[] servers)
        {
            if (servers == null)
                return null;
            if (servers.Length == 0)
                return null;

            var tasks = new Task<ServerPing>[servers.Length];
            for (var i = 0; i < servers.Length; i++)
            {
                var server = servers[i];
                tasks[i] = new ServerPing(server).GetRoundtripTimeAsync();
            }

            await Task.WhenAll(tasks);

            return tasks.Select(task => task.Result).ToArray();
        }

        /// <summary>
        /// Builds the whole visible menu under container, which fades from alpha 0 to 1 over 0.4
        /// seconds. Most sizes scale by screen height divided by 800, so at a height of 1200 the
        /// logo and figures draw at scale 1.5. Resize handlers recompute these scales.
        /// </summary>
        private void LoadUI()
        {
            if (_uiLoaded)
                return;
            _uiLoaded = true;

            container.Size              = Size;
            container.OnSceneResized    = (width,height) => {container.Size = Size;};
            container.Alpha             = 0f;
            container.RunAction(NodeAction.FadeIn(0.4f, StepModifier.InverseExponential, 1f));
            UI.AddChild(container);

            Node backgroundContainer = new Node();
            backgroundContainer.OnSceneResized = (width, height) => {backgroundContainer.ScaleAspectHeight(height * 0.6f);};
            container.AddChild(backgroundContainer);

            var shadow = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Ground_Shadow);            
            shadow.Color = ColorUtils.GetColor("#241327", 1) * 0.85f;
            // The shadow pulses between 0.9 and 1.1 scale, taking 15 seconds for each half of the
            // cycle.
            shadow.RunAction(NodeAction.RepeatForever(
                             NodeAction.Sequence(NodeAction.ScaleTo(0.9f, StepModifier.Linear, 15f),
                                                 NodeAction.ScaleTo(1.1f, StepModifier.Linear, 15f))));
            backgroundContainer.AddChild(shadow);
            backgroundContainer.Size = shadow.Size;
            backgroundContainer.ScaleAspectHeight(Size.Y * 0.6f);

            // The figures, version text and login labels go on this layer, so it must exist before
            // MakeLoginLabel is called below.
            _gol = new GameObjectLayer();
            _gol.Size = Size;
            container.AddChild(_gol);

            Node logoContainer = new Node();
            logoContainer.ParentAnchor = new Vector2(0.5f, 0.9f);
            logoContainer.Scale = new Vector3(Size.Y / 800f);
            logoContainer.OnSceneResized = (width, height) => {logoContainer.Scale = new Vector3(height / 800f);};
            container.AddChild(logoContainer);
            var logo = new SpriteNode(TextureManager.MainMenuTextures.DarzaLogo, TextureManager.MainMenuTextures.DarzaLogo.Point.Bounds);
            logo.Color = ColorUtils.GetColor("#9877A9", 1f);
            logo.Scale = new Vector3(.8f);
            logoContainer.AddChild(logo);

            DarzaObject = new GameObject(GameData.Shared.ObjectsId["Apex Darza"]);
            DarzaObject.Size = new Vector2(300f);
            DarzaObject.Scale = new Vector3(Size.Y / 800f);
            DarzaObject.AlphaOutline = true;
            DarzaObject.ParentAnchor = new Vector2(0.5f,0.45f);
            DarzaObject.UseParentAnchor = true;
            DarzaObject.Position = new Vector3(0,-20,0);
            DarzaObject.CurrentAnimation.AttackFps = new[] {0.5f};
            DarzaObject.OnSceneResized = (width, height) => { DarzaObject.Scale = new Vector3(height / 800f); };
            // Bobs the figure between y 0 and y -20, three seconds each way, forever.
            DarzaObject.RunAction(NodeAction.RepeatForever(NodeAction.Sequence(NodeAction.MoveYTo(0,StepModifier.Exponential,3f), NodeAction.MoveYTo(-20,StepModifier.InverseExponential,3f))));

            _gol.AddChild(DarzaObject);

            GameObject LH = new GameObject(GameData.Shared.ObjectsId["Left Hand of Apex Darza"]);
            LH.Size = new Vector2(200f);
            LH.Scale = new Vector3(Size.Y / 800f);
            // Places the left hand to one side of the shared 0.5, 0.45 anchor by 1.45 of its
            // scaled width and shifts it vertically by half its scaled height; the right hand
            // mirrors this with a positive x.
            LH.Position = new Vector3(-LH.ScaledSize.X * 1.45f, -LH.ScaledSize.Y * 0.5f,0);
            LH.AlphaOutline = true;
            LH.ParentAnchor = new Vector2(0.5f,0.45f);
            LH.UseParentAnchor = true;
            LH.CurrentAnimation.AttackFps = new[] { 0.75f };
            LH.OnSceneResized = (width,height) =>
            {
                LH.Scale = new Vector3(height / 800f);
                LH.Position = new Vector3(-LH.ScaledSize.X * 1.45f, -LH.ScaledSize.Y * 0.5f,0);
            };
            // The bob targets are taken from the position at creation time: 20 units from the
            // start Y and back.
            LH.RunAction(NodeAction.RepeatForever(NodeAction.Sequence(NodeAction.MoveYTo(LH.Position.Y-20f,StepModifier.Exponential,3f), NodeAction.MoveYTo(LH.Position.Y,StepModifier.InverseExponential,3f))));
            _gol.AddChild(LH);

            GameObject RH = new GameObject(GameData.Shared.ObjectsId["Right Hand of Apex Darza"]);
            RH.Size = new Vector2(200f);
            RH.Scale = new Vector3(Size.Y / 800f);
            RH.Position = new Vector3(RH.ScaledSize.X * 1.45f, -RH.ScaledSize.Y * 0.5f,0);
            RH.AlphaOutline = true;
            RH.ParentAnchor = new Vector2(0.5f, 0.45f);
            RH.UseParentAnchor = true;
            // Faces the right hand the other way so the two hands mirror each other.
            RH.CurrentAnimation.Direction = Direction.Left;
            RH.CurrentAnimation.AttackFps = new[] {0.75f};
            RH.OnSceneResized = (width, height) =>
            {
                RH.Scale = new Vector3(height / 800f);
                RH.Position = new Vector3(RH.ScaledSize.X * 1.45f, -RH.ScaledSize.Y * 0.5f,0);
            };
            RH.RunAction(NodeAction.RepeatForever(NodeAction.Sequence(NodeAction.MoveYTo(RH.Position.Y-20f,StepModifier.Exponential,3f), NodeAction.MoveYTo(RH.Position.Y,StepModifier.InverseExponential,3f))));
            _gol.AddChild(RH);

            // version
            LabelNode versionText = new LabelNode();
            versionText.Font         = GameFont.Jaunt32;
            versionText.Origin       = new Vector2(1f, 0);
            versionText.Alignment   = Alignment.Right;
            versionText.ParentAnchor = new Vector2(1f, 0);
            versionText.Position     = new Vector3(-Size.X * 0.1f, Size.Y * 0.01f,0);
            versionText.Scale        = new Vector3(1f, 1f, 1);
            versionText.Text         = "<c#775C87>Darza's Dominion<c/> <c#87CEEB>5.1.0<c/>";
            _gol.AddChild(versionText);

            _loginLogout               = MakeLoginLabel();
            _loginLogout.Text         = "Login";
            // Pulled in from the right edge by a tenth of the screen width plus the window's width
            // offset.
            _loginLogout.Position      = new Vector3(-Size.X * 0.1f - DarzaWindow.WidthOffset, -Size.Y * 0.01f,0);
            _loginLogout.OnTouchEnd    = OnLoginLogoutTouch;

            _mainMenu = new MainMenu.MainMenu(406, 314, Size);
            _mainMenu.ParentAnchor = new Vector2(0.5f, 0.2f);
            _mainMenu.SetPlayClicked(Play);
            _mainMenu.SetServersClicked(Servers);
            _mainMenu.SetMapEditorClicked(MapEditor);
            _mainMenu.SetDiscordClicked(Discord);
            _mainMenu.SetSettingsClicked(Settings);
            _mainMenu.SetExitClicked(Exit);
            container.AddChild(_mainMenu);

            // Offline mode stops here, so _registerName is never created; UpdateLoggedInStatus,
            // which uses it, is only reached through token authentication on the online path.
            if (Api.OfflineMode) {
                _loginLogout.Touchable = false;
                _loginLogout.Text      = "Restart the game in online mode to play";

                return;
            }

            _registerName               = MakeLoginLabel();
            _registerName.Text          = "Register";
            // Puts Register to the left of the Login label: its width times its x scale plus a gap
            // of 5% of the screen height.
            _registerName.Position      = new Vector3(_loginLogout.Position.X - _loginLogout.Size.X * _loginLogout.Scale.X - Size.Y * 0.05f,
                                                       _loginLogout.Position.Y, 0);
            _registerName.OnTouchEnd    = OnRegisterTouch;

            UI.AddChild(new MouseInfo(_world));
        }

        /// <summary>
        /// Checks a token with the server. On failure it clears the auth and email flags. On
        /// success it stores the account, adds the gold and platinum buttons, and copies the
        /// account data into the static Player fields. Both paths end by raising
        /// _tokenAuthenticationFinished so Update refreshes the labels.
        /// </summary>
        private async void AuthenticateToken(string token)
        {
            if (_dots == null)
            {
                // Dots sit on the top layer so they draw above the menu while the request runs.
                _dots       = new LoadingDots(Size);
                _dots.Layer = int.MaxValue;
                AddChild(_dots);
            }

            var authResult = await Api.AuthAsync(token);
            if (!authResult.Success)
            {
                _tokenAuthenticated           = false;
                _tokenAuthenticationFinished = true;
                _linkedEmail                  = false;
                return;
            }

            var auth           = authResult.Data;
            _tokenAuthenticated = true;
            _auth              = auth;

            // Both shop buttons are sized at 7.5% of the screen height and right-aligned at 95% of
            // the width, stacked at heights 0.85 and 0.77.
            BuyPlatinumNode platinum3 = new BuyPlatinumNode(Size.Y * 0.075f);
            platinum3.ParentAnchor = new Vector2(0.95f, 0.85f);
            platinum3.Origin = new Vector2(1, 0.5f);
            container.AddChild(platinum3);
            BuyGoldNode gold3 = new BuyGoldNode(Size.Y * 0.075f);
            gold3.ParentAnchor = new Vector2(0.95f,0.77f);
            gold3.Origin = new Vector2(1, 0.5f);
            container.AddChild(gold3);

            if (_tokenAuthenticated)
            {
                Player.MyName                 = auth.Username;
                Player.MyEmail                = auth.Email;
                Player.Challenges             = auth.Challenges.ToDictionary(a => a.Id);
                Player.LockedPlayers          = new HashSet<long>(auth.LockedPlayers);
                Player.MutedPlayers           = new HashSet<long>(auth.MutedPlayers);
                Player.UnlockedClasses        = new HashSet<short>(auth.UnlockedCharacters);
                Player.Essences               = auth.Essences;
                Player.EssenceSlotsCount      = auth.EssenceSlotCount;
                Player.DiscoveredEssences     = auth.DiscoveredEssences;
                Player.UnlockedEmotes         = new HashSet<short>(auth.Emotes);
                Player.UnlockedTitles         = new HashSet<short>(auth.TitlesUnlocked);
                Player.MyGold                 = auth.Gold;
                Player.MyPlatinum             = auth.Platinum;
                // Packages are sorted by ascending cost before being stored.
                Player.Packages               = auth.Packages.ToList().OrderBy(a => a.Cost).ToArray();
                Player.PurchasedPackages      = auth.PurchasedPackages;
                Player.EssencesMaxClaims      = auth.EssenceRewardClaimCount;

                Player.Attainments.Clear();
                Player.Attainments = auth.Attainments.ToDictionary(a => a.Type);

                Player.CategorizedAttainments.Clear();

                // Groups attainments by Category, creating a list the first time a category
                // appears and storing it back under that key.
                foreach (var attainment in auth.Attainments)
                {
                    if (!Player.CategorizedAttainments.TryGetValue(attainment.Category, out var list))
                        list = new List<Attainment>();

                    list.Add(attainment);

                    Player.CategorizedAttainments[attainment.Category] = list;
                }

                Player.AttainmentsSaveData = auth.AttainmentsSaveData.ToDictionary(a => a.Type);

                Player.CategorizedAttainmentsSaveData.Clear();

                // Save data is grouped under the category of the attainment with the same Type;
                // entries without a matching attainment stay in AttainmentsSaveData but join no
                // category.
                foreach (var saveData in auth.AttainmentsSaveData)
                    if (Player.Attainments.TryGetValue(saveData.Type, out var attainment))
                    {
                        if (!Player.CategorizedAttainmentsSaveData.TryGetValue(attainment.Category, out var list))
                            list = new List<AttainmentSaveData>();

                        list.Add(saveData);

                        Player.CategorizedAttainmentsSaveData[attainment.Category] = list;
                    }
            }

            _linkedEmail = !string.IsNullOrWhiteSpace(_auth.Email);

            _tokenAuthenticationFinished = true;
        }

        /// <summary>
        /// Syncs the two labels with the auth flags. Logged out shows "Login" and "Register".
        /// Logged in without an email shows a touchable "Link Account!". Logged in with an email
        /// shows a non-touchable "Logged in as" with the name, or Guest when empty. Both labels are
        /// hidden while authenticated.
        /// </summary>
        private void UpdateLoggedInStatus()
        {
            _loginLogout.Text         = _tokenAuthenticated ? "Logout" : "Login";
            _registerName.Touchable   = !_tokenAuthenticated || !_linkedEmail;
            _registerName.Color       = _tokenAuthenticated ? !_linkedEmail ? Color.White : UIColors.TextLerp : Color.White;
            _registerName.Text        = _tokenAuthenticated ? _linkedEmail
                                                                  ? "Logged in as " +
                                                                    (string.IsNullOrEmpty(_auth.Username)
                                                                         ? "Guest"
                                                                         : _auth.Username)
                                                                  : "Link Account<c#ff0000>!<c/>" : "Register";
            _loginLogout.Hidden       = _tokenAuthenticated;
            _registerName.Hidden      = _tokenAuthenticated;
            _registerName.Position    = new Vector3(_loginLogout.Position.X - (_loginLogout.Size.X + 20) * _loginLogout.Scale.X,
                                                    _loginLogout.Position.Y, 0);

            // A logged-out state also wipes the saved token and resets the player's glory, gold,
            // platinum and guild fields.
            if (!_tokenAuthenticated)
            {
                Prefs.access_token     = "";

                Player.MyGlory         = 0;
                Player.MyGold          = 0;
                Player.MyPlatinum      = 0;
                Player.MyGuildName     = "";
                Player.MyGuildRank     = GuildRank.Emperor;

            }
        }

        /// <summary>
        /// Passed to the login and register menus: the new token is saved and flushed before it is
        /// checked, so it survives even if the check is still running when the game closes.
        /// </summary>
        private void OnSuccessfulLogin(string accessToken)
        {
            Prefs.access_token = accessToken;
            GameSettings.Flush();

            AuthenticateToken(accessToken);
        }

        private void OnLoginLogoutTouch(Node n, TouchLocation t, bool c)
        {
            // Acts only when c is true, for this and the other touch handlers.
            if (!c)
                return;

            // When signed in, the label logs out locally by clearing and flushing the token;
            // otherwise it opens the login menu.
            if (_tokenAuthenticated)
            {
                Prefs.access_token      = "";
                GameSettings.Flush();
                _tokenAuthenticated = false;
                UpdateLoggedInStatus();
                return;
            }

            var lm = new LoginMenu(Size, OnSuccessfulLogin);
            UI.AddChild(lm);
        }

        /// <summary>
        /// Same local logout as the label's logout branch, exposed publicly for other code to call.
        /// </summary>
        public void ForceLogout()
        {
            Prefs.access_token = "";
            GameSettings.Flush();
            _tokenAuthenticated = false;
            UpdateLoggedInStatus();
        }

        private void OnRegisterTouch(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            // The flag tells the register menu that a signed-in account has no email linked yet.
            var lm = new RegisterMenu(Size, _tokenAuthenticated && !_linkedEmail, OnSuccessfulLogin);
            UI.AddChild(lm);
        }

        private LabelNode MakeLoginLabel()
        {
            // On mobile the size follows the screen height (6%); elsewhere it is a fixed 35.
            var fontSize = DarzaWindow.IsMobile ? Size.Y * 0.06f : 35;

            var label = new LabelNode();
            label.Font           = GameFont.Jaunt32;
            label.ScaleTo(fontSize);
            label.Alignment      = Alignment.Right;
            label.Origin         = new Vector2(1, 1);
            label.Color          = Color.White;
            label.Touchable      = true;
            label.TouchColorShift = true;
            // Anchored to the bottom-right corner of the layer with origin 1, 1, so Position
            // offsets count back from that corner.
            label.ParentAnchor   = new Vector2(1f, 1f);
            _gol.AddChild(label);

            return label;
        }

        /// <summary>
        /// Builds a touchable label stacked by index from the top-left corner. Each row is 1.1
        /// times the font size below the last. Example on desktop: index 2 gives y = 20 + 80 * 1.1
        /// * 2 = 196.
        /// </summary>
        private LabelNode MakeOption(int index, string text)
        {
            var offset    = DarzaWindow.IsMobile ? Size.Y * 0.02f : 20;
            var fontSize  = DarzaWindow.IsMobile ? Size.Y * 0.12f : 80;

            var label = new LabelNode();
            label.Font                  = GameFont.Jaunt;
            label.Origin                = new Vector2(0, 0);
            label.ParentAnchor          = new Vector2(0, 0);
            label.ParagraphWidth        = 400;
            label.Touchable             = true;
            label.TouchColorShift       = true;
            label.Position              = new Vector3(offset + DarzaWindow.WidthOffset, offset + fontSize * 1.1f * index, 0);
            label.ScaleTo(fontSize);
            label.Text                  = text;
            // Added to the scene itself, not to _gol or container.
            AddChild(label);

            return label;
        }

        public void OnServersTouched(Node n, TouchLocation t, bool c) {

        }

        public void Servers() {
            var serverNames = new List<string>();
            // Sorted by last ping time, so the alert's button index refers to this sorted array
            // and is used directly in the callback.
            var servers = Api.Servers.Values.OrderBy(a => a.Time).ToArray();

            foreach (var server in servers) {
                // Desktop and web builds list name and region only; other platforms also show the
                // ping in ms. The current preferred server is tinted cyan.
                if (DarzaWindow.Platform == GamePlatform.Windows || DarzaWindow.Platform == GamePlatform.Mac || DarzaWindow.Platform == GamePlatform.Web)
                    serverNames.Add(Prefs.preferred_server_name == server.ServerName
                                        ? "<c#00ffff>" + server.ServerName + " (" + server.Region + ")<c/>"
                                        : server.ServerName + " (" + server.Region + ")");
                else
                    serverNames.Add(Prefs.preferred_server_name == server.ServerName
                        ? $"<c#00ffff>{server.ServerName} {server.Time}ms ({server.Region})<c/>"
                        : $"{server.ServerName} {server.Time}ms ({server.Region})");
            }

            Alert.Present(this, "Servers", "Select a server to play on", serverIndex =>
            {
                Prefs.preferred_server_host = servers[serverIndex].Host;
                Prefs.preferred_server_name = servers[serverIndex].ServerName;
            }, serverNames.ToArray()).CloseOnSceneChange = true;
        }

        public void OnPlayTouched(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            GotoGame();
        }

        /// <summary>
        /// The first play must accept the Terms of Service; button 0 ("Okay") saves the acceptance
        /// and continues, any other choice does nothing.
        /// </summary>
        public void Play() {
            if (!Prefs.tos_opened)
            {
                Alert.PresentWithTOS(Scene, "Terms of Service", "By playing Darza's Dominion, you agree to the Terms of Service:",
                                     id =>
                                     {
                                         if (id == 0)
                                         {
                                             Prefs.tos_opened = true;
                                             GameSettings.Flush();
                                             GotoGame();
                                         }
                                     }, "Okay", "Cancel");
                return;
            }

            GotoGame();
        }

        public void MapEditor()
        {
            DarzaWindow.SetScene(new MapMakerScene());
        }

        public void Discord()
        {
            Alert.Present(Scene, "Opening URL",
                                 "Are you sure you want to open \n<c#ffff77>" + PlatformBroker.Discord_URL + "<c/>?", id =>
                                 {
                                     // Button 0 is "Okay"; only it opens the link.
                                     if (id == 0)
                                         DarzaWindow.Broker.OpenURL(PlatformBroker.Discord_URL);
                                 }, "Okay", "Cancel");
        }

        public void Settings() {
            ToggleOptions();
        }

        /// <summary>
        /// Opens the options menu on layer 9999 in Scene.Screens, or closes the open one and
        /// flushes settings; the static OptionsMenu.Opened follows the state.
        /// </summary>
        private void ToggleOptions()
        {
            if (_optionsMenu == null)
            {
                _optionsMenu        = new OptionsMenu(Scene.Size, 0);
                _optionsMenu.Layer  = 9999;
                Scene.Screens.AddChild(_optionsMenu);
                OptionsMenu.Opened = true;
                return;
            }

            _optionsMenu.RemoveFromParent();
            _optionsMenu       = null;
            OptionsMenu.Opened = false;
            GameSettings.Flush();
        }

        public void Exit() {
            DarzaWindow.Game.Exit();
        }

        /// <summary>
        /// Points Client at the preferred server and, with a saved token, connects through Queue;
        /// the result comes back in ConnectCallback. An unconfigured UI sends the player to
        /// ConfigureUIScene first, leaving _playPressed set because the scene is replaced.
        /// </summary>
        private void GotoGame()
        {
            if (_playPressed)
                return;

            _playPressed = true;

            Client.CurrentHost      = Prefs.preferred_server_host;
            Client.CurrentServerName = Prefs.preferred_server_name;
            Client.CurrentCharacter = -1;

            if (!string.IsNullOrWhiteSpace(Prefs.access_token))
            {
                if (!Prefs.ui_configured)
                {
                    DarzaWindow.SetScene(new ConfigureUIScene());
                    return;
                }

                _dots       = new LoadingDots(Size);
                _dots.Layer = int.MaxValue;
                AddChild(_dots);

                Queue.Connect(ConnectCallback);
            }
            else
            {
                // No token means no connect attempt, so the guard is released at once and the
                // player can press Play again after registering.
                _playPressed = false;

                Alert.Present(this, "Register Required", "An account is required to be able to play", null, "Okay");
            }
        }

        /// <summary>
        /// Success only raises _gotoGame for Update. Failure releases the Play guard and reruns
        /// GetServerIps, which pings again and, through _pingsFinished, checks the token again.
        /// </summary>
        private void ConnectCallback(bool connected)
        {
            if (connected)
                _gotoGame = true;
            else
            {
                _playPressed = false;
                GetServerIps();
            }
        }

        public override void SizeChanged(int width, int height) {
            base.SizeChanged(width, height);
            if (_gol != null) {
                _gol.Size = new Vector2(width, height);
            }
            // The open options menu is rebuilt at the new size and reopened on the page it was
            // showing.
            if (_optionsMenu != null)
            {
                var page = _optionsMenu.CurrentPage;
                _optionsMenu.RemoveFromParent();
                _optionsMenu = new OptionsMenu(Size, page);
                _optionsMenu.Layer = 9999;
                Scene.Screens.AddChild(_optionsMenu);
                OptionsMenu.Opened = true;
            }
        }
    }
}
