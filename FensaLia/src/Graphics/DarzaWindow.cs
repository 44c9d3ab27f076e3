/*
 * Runs the game window: it holds shared graphics, timing and scene state in static fields, sets up
 * the back buffer, shaders and render targets, and drives each frame's update and draw. The
 * constructor reads saved preferences and picks the window size. LoadContent then loads effects
 * and collects their projection and screen-size parameters, which resize events later refresh.
 * Update advances the clocks, swaps in any queued scene, updates it and runs actions queued from
 * other threads. Draw renders the scene and then composites the render targets, scaled from the
 * virtual resolution, onto the back buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets;
using FensaLia.Data;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics.Data;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using World = FensaLia.Darza.Game.World;

namespace FensaLia.Graphics
{
    public class DarzaWindow
    {
        private const string Window_Title = "Darza's Dominion";
        private const int Default_Width = 1280;
        private const int Default_Height = 720;
        public const bool FakeMobile = true;

        public static GamePlatform Platform;
        public static bool IsMobile;
        public static bool Desktop;
        public static bool OpenGL;

        /// <summary>
        /// Current back-buffer or window size in pixels; resize handling, SetFullScreen and the
        /// mobile start-up path keep these in step with the device.
        /// </summary>
        public static int Width;
        public static int Height;
        public static Vector2 Resolution => new Vector2(Width, Height);

        /// <summary>
        /// Size of the scene render target, equal to Width and Height multiplied by the
        /// render-resolution scaling factor in UpdateVirtualResolution.
        /// </summary>
        public static int VirtualWidth;
        public static int VirtualHeight;
        public static Vector2 VirtualResolution => new Vector2(VirtualWidth, VirtualHeight);

        public static int WidthOffset;
        public static int HeightOffset;

        public static Effect BasicShader;
        public static Effect BasicCroppedShader;
        public static Effect GameObjectShader;
        public static Effect MapElementShader;
        public static Effect MinimapShader;
        public static Effect TileShader;
        public static Effect TileBlendShader;
        public static Effect LightsShader;
        public static Effect PaletteShader;
        public static Effect AoeCircleShader;
        public static Effect AoeRectangleShader;

        /// <summary>
        /// Minimap effect parameters, looked up once in LoadContent and kept as fields so they can
        /// be set without a name lookup.
        /// </summary>
        public static EffectParameter MinimapShaderOrigin;
        public static EffectParameter MinimapShaderDistance;

        public static Game Game;
        public static PlatformBroker Broker;

        public static Scene CurrentScene;
        public static DebugInformation DebugInfo;

        public static RenderTarget2D RenderTargetPre;
        public static RenderTarget2D RenderTarget2D, RenderTargetUI2D;

        public static GraphicsDeviceManager Graphics;
        public static ContentManager Content;

        /// <summary>
        /// Holds frame and logic timings that Update fills in and the broker and scene receive each
        /// frame.
        /// </summary>
        public static ClientTime Time = new ClientTime();
        /// <summary>
        /// Started in the constructor and never reset, so its elapsed milliseconds act as a
        /// monotonic logic clock for Update.
        /// </summary>
        public static Stopwatch LogicStopwatch = new Stopwatch();

        public static Matrix OrthoMatrix;
        public static bool DebugStuff;
        public static string Version;
        public static bool AssetsLoaded;

        public static float FPS;

        /// <summary>
        /// Scene queued by SetScene; Update swaps it in and then clears it, so a scene change
        /// always takes effect at the start of an update.
        /// </summary>
        private static Scene NextScene;

        /// <summary>
        /// Colour blends as ordinary alpha-over, while alpha adds the source alpha to the remaining
        /// destination alpha, so a render target's alpha builds up correctly: drawing alpha 0.5
        /// over alpha 1 gives 0.5 + 1 * 0.5 = 1.
        /// </summary>
        public static BlendState MainBlendState = new BlendState()
        {
            ColorSourceBlend = Blend.SourceAlpha,
            AlphaSourceBlend = Blend.One,
            ColorDestinationBlend = Blend.InverseSourceAlpha,
            AlphaDestinationBlend = Blend.InverseSourceAlpha,
        };

        /// <summary>
        /// One-shot capture switch: Draw turns it into TakePictures for a single frame and then
        /// writes the collected DrawCallsString to a file.
        /// </summary>
        public static bool TakeDrawCallPictures;
        public static bool TakePictures;
        public static int PictureId;
        public static StringBuilder DrawCallsString;

        public static bool SupportsMRT = true;
        /// <summary>
        /// Projection parameters of the loaded effects; UpdateOrtho pushes a new matrix into each
        /// of them whenever the size changes.
        /// </summary>
        private readonly List<EffectParameter> _orthos = new List<EffectParameter>();
        /// <summary>
        /// ScreenSize parameters that UpdateScreenSizes refreshes after a resize; both lists stay
        /// empty until LoadContent fills them.
        /// </summary>
        private readonly List<EffectParameter> _screenSizes = new List<EffectParameter>();

        /// <summary>
        /// Serialises access to FullScreenType and the size fields between resize events and
        /// full-screen changes; C# locks can be re-entered, so SetFullScreen can run inside the
        /// constructor's lock.
        /// </summary>
        private static readonly object FullScreenLock = new object();

        public static GameRenderer Renderer;

        public DarzaWindow(
            Game game,
            GraphicsDeviceManager graphics,
            GamePlatform platform,
            PlatformBroker broker,
            bool swapWH,
            bool usingOpenGL = false,
            int widthOffset = 0,
            int heightOffset = 0
        )
        {
            // Replaces the logger's line writer with a delegate that drops every string it is
            // given.
            Logger.WriteLine = str => { };

            Platform = platform;

            // Only Android and iOS count as mobile; that choice decides below whether the back
            // buffer follows the screen or the saved full-screen type.
            IsMobile = ((platform == GamePlatform.Android) || (platform == GamePlatform.Ios));

            Desktop = false && !IsMobile;
            // SupportsMRT follows Desktop, and also gates Bloom and the SupportMRT flag passed to
            // the game-object and tile shaders in LoadContent.
            SupportsMRT = Desktop;

            Broker = broker;

            WidthOffset = widthOffset;
            HeightOffset = heightOffset;

            Graphics = graphics;
            Game = game;
            OpenGL = usingOpenGL;

            LogicStopwatch.Start();

            // The day/night clock starts at zero; SetDarzaTime can later move it to a starting
            // time.
            DarzaTime = new DarzaTime(0);

            Bloom.Enabled = SupportsMRT;

            game.Activated += GameActivated;
            game.Deactivated += GameDeactivated;

            // Settings and options must load before anything below, because the window title,
            // frame pacing, VSync and full-screen type are all read from them.
            GameSettings.Load(FileVersions.SettingsPath);
            Prefs.LoadOptions();
            Prefs.LoadInputOptions();

            game.Window.Title = Window_Title;
            game.IsMouseVisible = true;
            game.Window.AllowUserResizing = true;
            game.Window.ClientSizeChanged += SizeChanged;
            // Converts the background frame rate into the sleep time between frames while the
            // window is inactive: a value of 30 gives 1000 / 30, about 33.3 ms.
            game.InactiveSleepTime = TimeSpan.FromMilliseconds(1000 / Prefs.LoadOption(Options.BackgroundFPS).GetValue<float>());

            var w = Default_Width;
            var h = Default_Height;

            FullScreenType = Prefs.LoadOption(Options.FullScreenType).GetValue<string>();

            if (IsMobile)
            {
                // On mobile the back buffer takes the size that GetWidthHeight reports, the
                // display mode or the client bounds, instead of the 1280x720 default.
                GetWidthHeight(out int realW, out int realH, out w, out h, out _);
                graphics.PreferredBackBufferWidth = w;
                graphics.PreferredBackBufferHeight = h;
                Width = w;
                Height = h;
                UpdateVirtualResolution(Prefs.render_resolution);
            }
            else
            {
                lock (FullScreenLock)
                {
                    // On desktop SetFullScreen sets the back buffer, Width, Height and the virtual
                    // resolution for the chosen mode.
                    SetFullScreen(FullScreenType);
                }
            }

            // A fixed time step makes the game run updates at TargetElapsedTime; SetFPS and CapFPS
            // change this later without a restart.
            game.IsFixedTimeStep = Prefs.LoadOption(Options.CapFPS).GetValue<bool>();
            graphics.SynchronizeWithVerticalRetrace = Prefs.LoadOption(Options.VSync).GetValue<bool>();

            if (IsMobile)
            {
                // Mobile ignores the saved VSync option and always runs with vertical sync off.
                graphics.SynchronizeWithVerticalRetrace = false;
            }

            // Commits the back-buffer size, VSync and related settings chosen above to the device
            // in one call.
            graphics.ApplyChanges();

            DebugInfo = new DebugInformation();

            // FPS is both the target frame rate and, in Draw, the number of frames counted before
            // the debug statistics are refreshed.
            FPS = Prefs.LoadOption(Options.FixedFPS).GetValue<float>();

            Logger.RunningDebug = true;

            Logger.Log(
                "DarzaWindow",
                $"Platform: {platform}, W: {w}, H: {h}",
                ConsoleColor.Gray
            );
        }

        private void GameActivated(object sender, EventArgs e)
        {
        }

        private void GameDeactivated(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reports the size matching the current full-screen type: either named mode uses the
        /// monitor's display mode, and any other value uses the window's client bounds; realW and
        /// realH are always the same as w and h.
        /// </summary>
        private void GetWidthHeight(out int realW, out int realH, out int w, out int h, out string fsType)
        {
            lock (FullScreenLock)
            {
                var g = Graphics;
                // Comparison is done on a lower-cased copy, so "Windowed" and "windowed" choose
                // the same case; fsType returns that lower-cased string.
                switch (fsType = FullScreenType.ToLower())
                {
                    case "windowed":
                        w = g.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
                        h = g.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
                        break;
                    case "fullscreen":
                        w = g.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
                        h = g.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
                        break;
                    default:
                        w = Game.Window.ClientBounds.Width;
                        h = Game.Window.ClientBounds.Height;
                        break;
                }

                realW = w;
                realH = h;
            }
        }

        /// <summary>
        /// Handles window resize: it updates Width and Height, tells the scene, and refreshes the
        /// shader sizes, the projection and all size-dependent render targets.
        /// </summary>
        private void SizeChanged(object sender, EventArgs args)
        {
            lock (FullScreenLock)
            {
                // Resizes that arrive before any scene exists are ignored, so the size is set by
                // the constructor or SetFullScreen instead.
                if (CurrentScene == null)
                {
                    return;
                }

                GetWidthHeight(out int realW, out int realH, out var w, out var h, out var fsType);
                // A zero width or height, as a minimised window can report, would give empty
                // render targets and a degenerate projection, so such a resize is skipped.
                if (w == 0 || h == 0)
                {
                    return;
                }

                Width = w;
                Height = h;

                CurrentScene.Size = new Vector2(w, h);
                CurrentScene.SizeChanged(w, h);
                UpdateScreenSizes();
                UpdateOrtho();
                UpdateVirtualResolution(Prefs.render_resolution);
                // GameObjectShader is not in _screenSizes, so its ScreenSize is set here directly;
                // the null check covers the low-quality effect if it has no such parameter.
                GameObjectShader.Parameters["ScreenSize"]?.SetValue(new Vector2(Width, Height));

                Logger.Log(this, $"Window Resize Fullscreen Type: {fsType} w: {Width} h: {Height}", ConsoleColor.Gray);
            }
        }

        /// <summary>
        /// Pushes the current Width and Height to every ScreenSize parameter collected in
        /// LoadContent.
        /// </summary>
        private void UpdateScreenSizes()
        {
            var size = new Vector2(Width, Height);

            foreach (var parm in _screenSizes)
            {
                parm.SetValue(size);
            }
        }

        /// <summary>
        /// Rebuilds the pixel-space projection, sends it to every collected Projection parameter
        /// and to the post-processing, light and AOE systems, and resets the viewport to the full
        /// size.
        /// </summary>
        private void UpdateOrtho()
        {
            GetWidthHeight(out var w, out var h, out var realW, out var realH, out _);
            // The orthographic box is centred on the origin and then shifted by (-1, -1), so pixel
            // x from 0 to w maps to -1 to 1: with w = 1280, x = 640 gives 1 - 1 = 0.
            var ortho = Matrix.CreateOrthographic(w, h, -1f, 1f) * Matrix.CreateTranslation(-1, -1, 0f);

            foreach (var parm in _orthos)
            {
                parm.SetValue(ortho);
            }

            PostProcessing.SetOrthos(new Vector2(Width, Height));
            Lights.SetOrthos(new Vector2(Width, Height));
            Aoes.SetOrthos(new Vector2(Width, Height));

            OrthoMatrix = ortho;
            Graphics.GraphicsDevice.Viewport = new Viewport(0, 0, w, h);
        }

        /// <summary>
        /// Same projection as UpdateOrtho for an arbitrary size, so render targets of other sizes
        /// can use pixel coordinates too.
        /// </summary>
        public static Matrix CreateOrthographic(int width, int height)
        {
            return Matrix.CreateOrthographic(width, height, -1, 1) * Matrix.CreateTranslation(-1, -1, 0);
        }

        /// <summary>
        /// Loads every effect and shared subsystem; MonoGame calls this before the first Update, so
        /// the shader fields are set before resizes or scenes use them.
        /// </summary>
        public void LoadContent(ContentManager content)
        {
            Content = content;

            // File-version paths and descriptions must be ready before any of the content loads
            // that follow.
            FileVersions.SetVersionsPath();
            FileVersions.LoadFileDescriptions();

            WelleMex.StatusEffectValues.Init();

            PostProcessing.LoadContent(content);
            Bloom.LoadContent(content);

            // The light and AOE maps are built here and built again in UpdateVirtualResolution
            // whenever the size changes.
            Lights.CreateLightMaps();
            Aoes.CreateAoeMaps();

            Palettes.LoadContent(content, Graphics.GraphicsDevice);
            Cursors.LoadContent(content);
            // A custom texture cursor is set only on desktop and only when a cursor other than
            // None is chosen.
            if (Desktop && Prefs.cursor != CursorType.None)
            {
                var cursorData = Cursors.GetCursor(Prefs.cursor);
                Mouse.SetCursor(
                    MouseCursor.FromTexture2D(
                        cursorData.Texture,
                        (int)cursorData.Origin.X,
                        (int)cursorData.Origin.Y
                    )
                );
            }

            //BasicShader
            BasicShader = content.Load<Effect>("Effects/BasicVert");
            BasicShader.CurrentTechnique = BasicShader.Techniques["Shader"];

            // Each effect that draws in pixel space adds its Projection parameter here, so
            // UpdateOrtho can refresh every effect at once.
            _orthos.Add(BasicShader.Parameters["Projection"]);

            BasicCroppedShader = content.Load<Effect>("Effects/BasicCropped");
            BasicCroppedShader.CurrentTechnique = BasicCroppedShader.Techniques["Shader"];

            _orthos.Add(BasicCroppedShader.Parameters["Projection"]);

            //MapElementShader
            MapElementShader = content.Load<Effect>("Effects/MapElement");
            MapElementShader.CurrentTechnique = MapElementShader.Techniques["Shader"];

            _orthos.Add(MapElementShader.Parameters["Projection"]);

            //MinimapShader
            MinimapShader = content.Load<Effect>("Effects/Minimap");
            MinimapShader.CurrentTechnique = MinimapShader.Techniques["Shader"];

            _orthos.Add(MinimapShader.Parameters["Projection"]);
            // The minimap also needs the screen size, so its ScreenSize parameter joins the list
            // that UpdateScreenSizes refreshes.
            _screenSizes.Add(MinimapShader.Parameters["ScreenSize"]);

            MinimapShaderOrigin = MinimapShader.Parameters["mapOrigin"];
            MinimapShaderDistance = MinimapShader.Parameters["distance"];

            // The fast-graphics option chooses between two game-object effects, so it must be read
            // before GameObjectShader is loaded.
            GameRenderer.Fast_Graphics = Prefs.LoadOption(Options.FastGraphics).GetValue<bool>();
            //GameObjectShader

            if (GameRenderer.Fast_Graphics)
            {
                GameObjectShader = content.Load<Effect>("Effects/GameObjectLow");
            }
            else
            {
                GameObjectShader = content.Load<Effect>("Effects/GameObject");
                GameObjectShader.Parameters["ScreenSize"]?.SetValue(new Vector2(Width, Height));
            }

            GameObjectShader.Parameters["SupportMRT"]?.SetValue(SupportsMRT);
            GameObjectShader.Parameters["OutlineCorners"]?.SetValue(Prefs.outline_corners);

            GameObjectShader.CurrentTechnique = GameObjectShader.Techniques["MaskShader"];
            // MaskSize is set without a null check, so both game-object effects must define this
            // parameter.
            GameObjectShader.Parameters["MaskSize"].SetValue(3.5f);

            _orthos.Add(GameObjectShader.Parameters["Projection"]);

            //TileShader and TileBlend shaders
            TileShader = content.Load<Effect>("Effects/Tile");
            TileShader.CurrentTechnique = TileShader.Techniques["Tiles"];
            TileShader.Parameters["SupportMRT"]?.SetValue(SupportsMRT);
            _orthos.Add(TileShader.Parameters["Projection"]);

            TileBlendShader = content.Load<Effect>("Effects/TileBlend");
            TileBlendShader.CurrentTechnique = TileBlendShader.Techniques["Blend"];
            TileBlendShader.Parameters["SupportMRT"]?.SetValue(SupportsMRT);
            _orthos.Add(TileBlendShader.Parameters["Projection"]);

            //PostProcessing
            LightsShader = content.Load<Effect>("Effects/PostProcessing/Lights");
            LightsShader.CurrentTechnique = LightsShader.Techniques["Lights"];

            //Palette
            PaletteShader = content.Load<Effect>("Effects/Palette");
            PaletteShader.CurrentTechnique = PaletteShader.Techniques["Palette"];

            //Aoes
            AoeCircleShader = content.Load<Effect>("Effects/Aoes/Circle");
            AoeCircleShader.CurrentTechnique = AoeCircleShader.Techniques["Circle"];

            AoeRectangleShader = content.Load<Effect>("Effects/Aoes/Rectangle");
            AoeRectangleShader.CurrentTechnique = AoeRectangleShader.Techniques["Rectangle"];

            // Both lists are complete only at this point, so the first projection and screen size
            // are sent after every effect has been loaded.
            UpdateOrtho();
            UpdateScreenSizes();

            // The renderer needs the graphics device, which exists by now, and Draw relies on it
            // being set.
            Renderer = new GameRenderer(Graphics.GraphicsDevice);

            TextureManager.Init(content, Graphics.GraphicsDevice);
            SoundManager.Init(content);
            Allocations.Init();

            // Only iOS runs the online checks and asset download before the game data is loaded.
            if (Platform == GamePlatform.Ios)
            {
                LoadContentiOS();
            }
        }

        /// <summary>
        /// Runs three blocking stages in order: server reachability, client version, then asset
        /// update. Each stage starts an async call on the thread pool and waits for a
        /// TaskCompletionSource that its callback completes. A failed stage creates a bare scene,
        /// shows an alert that closes the game and returns, so the game data and textures at the
        /// end are loaded only when every stage passes.
        /// </summary>
        private void LoadContentiOS()
        {
            var tcs = new TaskCompletionSource<bool>();
            Task.Run(async () =>
            {
                var isOnline = await Api.IsServerOnlineAsync();
                tcs.SetResult(isOnline);
            });

            // Task.Result blocks the calling thread until the background call sets the result.
            if (!tcs.Task.Result)
            {
                Api.OfflineMode = true;
                // This method is called only on iOS, where IsMobile is true, so an offline server
                // always leads to the close-game alert.
                if (FileVersions.LoadAssetsVersion(out _) == -1 || IsMobile)
                {
                    // Setting CurrentScene here also stops Update from creating the LoadingScene,
                    // so the alert scene stays on screen.
                    CurrentScene = new Scene { Size = new Vector2(Width, Height), Window = this };
                    CurrentScene.Begin(this);
                    CurrentScene.FadeIn();

                    Alert.PresentCloseGame(
                        scene: CurrentScene,
                        title: "Unable to connect to server",
                        info: "Please check if your internet connection is working and restart the game."
                    );
                    return;
                }
            }

            //Check client version
            tcs = new TaskCompletionSource<bool>();
            Task.Run(async () =>
            {
                await Api.CheckVersionAsync(success =>
                 {
                     Logger.Log(this, "Version checked", ConsoleColor.Gray);
                     tcs.SetResult(success);
                 });
            });

            // A false result from the version check puts the game in offline mode and asks the
            // player to update before playing online.
            if (!tcs.Task.Result)
            {
                Api.OfflineMode = true;
                CurrentScene = new Scene { Size = new Vector2(Width, Height), Window = this };
                CurrentScene.Begin(this);
                CurrentScene.FadeIn();

                Alert.PresentCloseGame(
                    scene: CurrentScene,
                    title: "Update Available",
                    info: "To play online, update the app in the App Store!"
                );
                return;
            }
            
            //Update Assets
            tcs = new TaskCompletionSource<bool>();
            Task.Run(async () =>
            {
                await Api.UpdateAssetsAsync(version =>
                {
                    // An empty or null version leaves AssetsLoaded false, which the check after
                    // the wait treats as a failed download.
                    Version = version;
                    if (!string.IsNullOrEmpty(version))
                    {
                        AssetsLoaded = true;
                    }

                    Logger.Log(this, "Assets Loaded", ConsoleColor.Gray);
                    tcs.SetResult(true);
                });
            });

            // Wait blocks until the callback runs; this stage always completes with true, and
            // success is judged only by AssetsLoaded.
            tcs.Task.Wait();

            if (!AssetsLoaded)
            {
                Api.OfflineMode = true;

                if (FileVersions.LoadAssetsVersion(out _) == -1 || IsMobile)
                {
                    CurrentScene = new Scene { Size = new Vector2(Width, Height), Window = this };
                    CurrentScene.Begin(this);
                    CurrentScene.FadeIn();

                    Alert.PresentCloseGame(
                        scene: CurrentScene,
                        title: "Unable to load assets from server",
                        info: "Please check if your internet connection is working and restart the game."
                    );
                    return;
                }
            }

            // Game data and textures load only after the assets are in place, since they depend on
            // the downloaded files.
            DataManager.LoadGameData();
            TextureManager.LoadGameTextures(Graphics.GraphicsDevice);
        }

        /// <summary>
        /// Queues a scene change. With no current scene the change is queued at once; otherwise the
        /// current scene fades out first, and its fade-out callback clears the tooltip, closes the
        /// options menu and queues the new scene.
        /// </summary>
        public static void SetScene(Scene scene)
        {
            if (CurrentScene == null)
            {
                NextScene = scene;
            }
            else
            {
                CurrentScene.FadeOut(() =>
                {
                    Slot.ClearShowingTooltip();
                    NextScene = scene;
                    OptionsMenu.Opened = false;
                });
            }
        }

        /// <summary>
        /// Called once per frame with the total elapsed game time in milliseconds; it advances the
        /// clocks, applies any queued scene change, updates the scene and then runs the actions
        /// queued for the main thread.
        /// </summary>
        public void Update(float total)
        {
            // Frame time comes from the difference between successive totals: a total of 5016
            // after 5000 gives Elapsed 16 and ElapsedSec 0.016.
            Time.Elapsed = total - Time.Total;
            Time.ElapsedSec = Time.Elapsed / 1000f;
            Time.Total = total;

            // Logic time is measured from the stopwatch rather than the game clock, so it tracks
            // real time even when the game clock is fixed-step.
            Time.LogicElapsedSec = ((LogicStopwatch.ElapsedMilliseconds) - Time.LogicTotal) / 1000f;
            Time.LogicTotal = LogicStopwatch.ElapsedMilliseconds;

            Broker.Update(Time);

            // The day/night clock advances only inside a game scene with the cycle on; otherwise
            // the world named "The Beyond" takes its time of day from the player's height.
            if (CurrentScene is GameScene g && DarzaTime.DayNightCycle)
            {
                DarzaTime.Update(Time.LogicElapsedSec, out var _);
                PostProcessing.SetAmbientLight(DarzaTime.GetColor());
            }
            else if (World.Shared?.Name == "The Beyond")
            {
                var yLevel = 0f;
                if (World.Shared.Player != null)
                {
                    // With no player the height stays 0, so the Beyond still gets a defined
                    // ambient colour.
                    yLevel = World.Shared.Player.Position.Y;
                }

                DarzaTime.SetBeyondTime(yLevel);
                PostProcessing.SetAmbientLight(DarzaTime.GetColor());
            }

            // Until a scene exists, a loading scene is queued; with no current scene SetScene
            // queues it directly, so it is swapped in on this same call.
            if (CurrentScene == null)
            {
                SetScene(new LoadingScene());
            }

            if (NextScene != null)
            {
                // The old scene ends and is detached from the window before the new one begins, so
                // the two are never attached to the window together.
                CurrentScene?.End();
                if (CurrentScene != null)
                {
                    CurrentScene.Window = null;
                }

                CurrentScene = NextScene;
                // The new scene receives the current size before Begin, so its setup sees the
                // right dimensions.
                CurrentScene.Size = new Vector2(Width, Height);
                CurrentScene.Window = this;
                CurrentScene.Begin(this);
                CurrentScene.FadeIn();
                NextScene = null;
            }

            if (CurrentScene != null)
            {
                CurrentScene?.PreUpdate();
                CurrentScene?.UpdateScene(Time);
                CurrentScene?.LateUpdate();

                // Actions added by RunOnMainThread from other threads run here on the update
                // thread, after the scene's own updates; they are not run while no scene exists.
                foreach (var act in MainThreadActions.TakeAll())
                {
                    act();
                }
            }

            SoundManager.Update(Time.ElapsedSec);
        }

        /// <summary>
        /// Draws the scene through the renderer, refreshes the debug statistics about once every
        /// FPS frames, and then composites the render targets onto the back buffer at window size.
        /// </summary>
        public void Draw(GameTime gameTime)
        {
            Graphics.GraphicsDevice.Clear(Color.Black);
            Graphics.GraphicsDevice.BlendState = MainBlendState;

            int fps = (int)FPS;

            if (CurrentScene != null)
            {
                Time.TotalFrames++;
                Time.FrameData.TimedPassed += (float)gameTime.ElapsedGameTime.TotalSeconds;
                Time.FrameData.Frames++;
                // Statistics refresh after FPS frames have been counted: 60 frames over 1.02
                // seconds gives Math.Round(58.8) = 59 frames per second.
                if (Time.FrameData.Frames >= fps)
                {
                    var frames = (int)Math.Round(Time.FrameData.Frames / Time.FrameData.TimedPassed);
                    Time.FrameData.TimedPassed = 0;
                    Time.FrameData.Frames = 0;

                    var drawCalls = Renderer.DrawCalls;
                    var triangles = Renderer.Triangles;
                    var totalVertices = Renderer.TotalVertices;
                    int totalTextures = CurrentScene.GetChildCount();
                    int particles = CurrentScene.GetChildParticles();
                    // Passing false reads the managed heap size without forcing a garbage
                    // collection first.
                    long memory = GC.GetTotalMemory(false);
                    DebugInfo.UpdateInfo(drawCalls, totalTextures, triangles, totalVertices, particles, frames, memory);
                }
            }

            // For one frame TakePictures stays on while the scene is drawn, and the draw-call text
            // gathered in that frame is then written to DrawCalls/Data.txt relative to the working
            // directory.
            if (TakeDrawCallPictures)
            {
                TakePictures = true;
                DrawCallsString = new StringBuilder();
            }

            Renderer.FirstBegin(BasicShader);
            CurrentScene?.DrawScene(Renderer);
            Renderer.End();

            if (TakeDrawCallPictures)
            {
                TakeDrawCallPictures = false;
                TakePictures = false;
                PictureId = 0;
                System.IO.File.WriteAllText("DrawCalls/Data.txt", DrawCallsString.ToString());
            }

            // Restores the back buffer as the target so the composited render targets are drawn to
            // the screen.
            Graphics.GraphicsDevice.SetRenderTarget(null);

            // Scales virtual-resolution coordinates up to window pixels: with Width 1280 and
            // VirtualWidth 640, scaleX is 2.
            var scaleX = Width / (float)VirtualWidth;
            var scaleY = Height / (float)VirtualHeight;
            var scaledMatrix = Matrix.CreateScale(new Vector3(scaleX, scaleY, 0f));

            if (Desktop)
            {
                var world = World.Shared;
                if (world != null && world.Space)
                {
                    GameRenderer.DrawSpace(scaledMatrix);
                }
            }

            GameRenderer.DrawRenderTarget(scaledMatrix);
            GameRenderer.DrawRenderTargetUI();

            PostProcessing.UpdateTime(Time.Total / 1000f);
            Shockwave.Update(Time.ElapsedSec);
        }

        public void OnClose()
        {
            Broker.OnClose();
        }

        /// <summary>
        /// Re-applies the current Width and Height with the new VSync value, so ApplyChanges keeps
        /// the present back-buffer size.
        /// </summary>
        public void SetVSync(bool enabled)
        {
            Graphics.SynchronizeWithVerticalRetrace = enabled;
            Graphics.PreferredBackBufferWidth = Width;
            Graphics.PreferredBackBufferHeight = Height;
            Graphics.ApplyChanges();
        }

        /// <summary>
        /// Sets the target frame time in milliseconds, 1000 / 60 = 16.7 for 60 fps, which applies
        /// only while IsFixedTimeStep is on; FPS also sets the statistics window in Draw.
        /// </summary>
        public void SetFPS(float fps)
        {
            Game.TargetElapsedTime = TimeSpan.FromMilliseconds(1000f / fps);
            FPS = fps;
        }

        public void CapFPS(bool capFPS)
        {
            Game.IsFixedTimeStep = capFPS;
        }

        /// <summary>
        /// None returns to the system arrow cursor; any other type uses the cursor that Cursors
        /// provides for it.
        /// </summary>
        public void SetCursor(CursorType cursorType)
        {
            if (cursorType == CursorType.None)
            {
                Mouse.SetCursor(MouseCursor.Arrow);
            }
            else
            {
                var mouseCursor = Cursors.GetMouseCursor(cursorType);
                Mouse.SetCursor(mouseCursor);
            }
        }

        /// <summary>
        /// Targets, fullscreen, windowed or custom
        /// </summary>
        public void SetFullScreen(string fullscreenType)
        {
            // "windowed" fills the display at its current resolution without a mode switch,
            // "fullscreen" does the same with a hardware mode switch, and any other value gives a
            // 1280x720 window; matching ignores case.
            lock (FullScreenLock)
            {
                int width;
                int height;

                var g = Graphics;
                FullScreenType = fullscreenType.ToLower();
                // The mode switch is off by default and is turned on only in the "fullscreen"
                // branch.
                g.HardwareModeSwitch = false;
                if (FullScreenType == "windowed")
                {
                    width = g.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
                    height = g.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
                    g.IsFullScreen = true;
                }
                else if (FullScreenType == "fullscreen")
                {
                    width = g.GraphicsDevice.Adapter.CurrentDisplayMode.Width;
                    height = g.GraphicsDevice.Adapter.CurrentDisplayMode.Height;
                    g.IsFullScreen = true;
                    g.HardwareModeSwitch = true;
                }
                else
                {
                    width = Default_Width;
                    height = Default_Height;
                    g.IsFullScreen = false;
                }

                g.PreferredBackBufferWidth = width;
                g.PreferredBackBufferHeight = height;
                g.ApplyChanges();
                // Width and Height are updated only after ApplyChanges, so the render targets
                // rebuilt next use the size that was just applied.
                Width = width;
                Height = height;
                UpdateVirtualResolution(Prefs.render_resolution);
            }
        }

        /// <summary>
        /// Updates the virtual resolution with the given scaling factor
        /// </summary>
        public static void UpdateVirtualResolution(float scaling)
        {
            // Truncates toward zero: a 1920x1080 window at scaling 0.75 gives a 1440x810 virtual
            // resolution.
            VirtualWidth = (int)(Width * scaling);
            VirtualHeight = (int)(Height * scaling);

            // The old target is disposed before it is replaced, so repeated resizes do not pile up
            // undisposed GPU targets; the UI target below stays at full window size.
            RenderTargetPre?.Dispose();
            RenderTargetPre = new RenderTarget2D(Graphics.GraphicsDevice, VirtualWidth, VirtualHeight, false,
                SurfaceFormat.Color, DepthFormat.None);

            RenderTargetUI2D?.Dispose();
            RenderTargetUI2D = new RenderTarget2D(Graphics.GraphicsDevice, Width, Height, false,
                SurfaceFormat.Color, DepthFormat.None);

            // The Create* factories below read VirtualWidth, VirtualHeight, Width and Height, so
            // every dependent target is rebuilt after these fields change.
            PostProcessing.CreateRenderTargets();
            PostProcessing.SetOrthos(new Vector2(Width, Height));
            Lights.CreateLightMaps();
            Lights.SetOrthos(new Vector2(Width, Height));
            Aoes.CreateAoeMaps();
            Aoes.SetOrthos(new Vector2(Width, Height));
            Bloom.CreateRenderTargets();
        }

        public static RenderTarget2D CreatePostProcessRenderTarget()
        {
            return new RenderTarget2D(Graphics.GraphicsDevice, VirtualWidth, VirtualHeight, false,
                SurfaceFormat.Color, DepthFormat.None);
        }

        public static RenderTarget2D CreateBloomMap()
        {
            // Half the virtual size with integer division: a virtual width of 1281 gives a bloom
            // map 640 wide.
            return new RenderTarget2D(Graphics.GraphicsDevice, VirtualWidth / 2, VirtualHeight / 2, false,
                SurfaceFormat.Color, DepthFormat.None);
        }

        public static RenderTarget2D CreateLightMapRenderTarget()
        {
            // Light maps use the full window size times LightMapQuality and store four 16-bit
            // floats per pixel instead of 8-bit colour channels.
            return new RenderTarget2D(Graphics.GraphicsDevice, (int)(Width * Lights.LightMapQuality),
                (int)(Height * Lights.LightMapQuality), false, SurfaceFormat.HalfVector4, DepthFormat.None);
        }

        public static RenderTarget2D CreateBloomRenderTarget(int width, int height)
        {
            return new RenderTarget2D(Graphics.GraphicsDevice, width, height, false,
                SurfaceFormat.Color, DepthFormat.None);
        }

        /// <summary>
        /// Tells the current game world that the app was interrupted, unless that world is named
        /// "The Tavern"; nothing happens outside a game scene.
        /// </summary>
        public static void OnInterrupt()
        {
            if (CurrentScene is GameScene scene)
            {
                var world = scene.GetWorld();
                if (!string.Equals(world.Name, "The Tavern"))
                {
                    world.AppInterrupted();
                }
            }
        }

        /// <summary>
        /// Can be called from any thread; the action runs during a later Update, once a scene
        /// exists.
        /// </summary>
        public static void RunOnMainThread(Action action)
        {
            MainThreadActions.Add(action);
        }

        public static void SetDarzaTime(float startingTime)
        {
            DarzaTime.RealTime = startingTime;
        }

        /// <summary>
        /// Queue shared by RunOnMainThread and Update, using a locking list because producers and
        /// the consumer run on different threads.
        /// </summary>
        private static readonly LockingList<Action> MainThreadActions = new LockingList<Action>();
        public static DarzaTime DarzaTime;
        /// <summary>
        /// Lower-cased by SetFullScreen, read by GetWidthHeight, and first filled in the
        /// constructor from the saved option.
        /// </summary>
        private string FullScreenType;
    }
}
