using System;
using System.Globalization;
using System.Threading;
using Microsoft.Xna.Framework;
using FensaLia.Data;
using FensaLia.Graphics;
using WelleMex.Packets;

namespace Desktop
{
    /// <summary>
    /// The desktop host of the client, as AndroidGame is on Android: it creates the DarzaWindow
    /// and hands it the content, the frame updates and the draws.
    /// </summary>
    public class DesktopGame : Game
    {
        /// <summary>
        /// The user's culture, kept before Program sets the en-US default for every thread.
        /// </summary>
        public static CultureInfo DefaultCulture = CultureInfo.CurrentCulture;

        private readonly GraphicsDeviceManager graphics;
        private DarzaWindow window;

        public DesktopGame()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            // The fonts' reader, which a game made before this one cleared when it was disposed.
            MonoGame.Extended.BitmapFonts.BitmapFontReader.Register();
        }

        protected override void Initialize()
        {
            // As on Android, where the game runs on the UI thread and its context: an await begun
            // in a frame goes on in a later frame, not on a pool thread beside the scene graph.
            SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
            window = new DarzaWindow(this, graphics, GamePlatform.Linux, new DesktopBroker(this), false, true, 0, 0);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            BundledAssets.InstallIfMissing();
            window.LoadContent(Content);
            // As on Android: the frame time comes from the saved FPS cap (FixedFPS, the option
            // DarzaWindow.SetFPS sets).
            base.TargetElapsedTime = TimeSpan.FromMilliseconds(1000 / Prefs.LoadOption(Options.FixedFPS).GetValue<float>());
        }

        protected override void Update(GameTime gameTime)
        {
            // The window takes the total elapsed game time in milliseconds.
            window.Update((float)gameTime.TotalGameTime.TotalMilliseconds);
        }

        protected override void Draw(GameTime gameTime)
        {
            window.Draw(gameTime);
        }

        /// <summary>
        /// The desktop's pause, as the activity's OnPause on Android: the window lost the focus.
        /// </summary>
        protected override void OnDeactivated(object sender, EventArgs args)
        {
            DarzaWindow.OnInterrupt();
            base.OnDeactivated(sender, args);
        }

        protected override void OnExiting(object sender, ExitingEventArgs args)
        {
            window?.OnClose();
            base.OnExiting(sender, args);
        }
    }

    /// <summary>
    /// The game thread's synchronization context: posted work runs in the window's next Update.
    /// </summary>
    internal sealed class MainThreadContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => DarzaWindow.RunOnMainThread(() => d(state));

        public override SynchronizationContext CreateCopy() => this;
    }
}
