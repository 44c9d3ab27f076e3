/*
 * Sets up the game on Android: a full-screen landscape graphics device, a DarzaWindow given an
 * AndroidBroker, and a frame time from the saved FPS cap; each update and draw is then handed to
 * the window.
 */
using System;
using System.Globalization;
using Android.App;
using Android.Graphics;
using Android.Views;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using FensaLia;
using FensaLia.Data;
using FensaLia.Graphics;
using WelleMex.Packets;
using WelleMex.Structures;
using WelleMex.WebResponses;

namespace DarzaAndroid
{
    public class AndroidGame : Game
    {
        public static CultureInfo DefaultCulture;
        
        GraphicsDeviceManager graphics;
        private DarzaWindow window;
        
        public AndroidGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.IsFullScreen = true;
            graphics.SupportedOrientations = DisplayOrientation.LandscapeLeft
                                                 | DisplayOrientation.LandscapeRight;
                
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // The window is built before base.Initialize, because MonoGame's Initialize calls
            // LoadContent, which uses it.
            window = new DarzaWindow(this, graphics, GamePlatform.Android, new AndroidBroker(this), false, true, 0, 0);
            base.Initialize();
        }

        protected override void LoadContent()
        {
            window.LoadContent(Content);
            // Frame time is 1000 ms over the FPS cap, e.g. a cap of 60 gives about 16.7 ms.
            base.TargetElapsedTime = TimeSpan.FromMilliseconds(1000 / Prefs.LoadOption(Options.FPS_Cap).GetValue<float>());
        }
        
        protected override void Update(GameTime gameTime)
        {
            // The window gets total elapsed game time in ms, not the per-frame delta.
            window.Update((float)gameTime.TotalGameTime.TotalMilliseconds);
        }
        
        protected override void Draw(GameTime gameTime)
        {
            window.Draw(gameTime);
        }
    }
}
