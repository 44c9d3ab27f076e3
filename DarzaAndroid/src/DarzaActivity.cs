/*
 * Android launcher activity that hosts the game full screen in landscape. OnCreate records the
 * device culture, sets en-US as the default thread culture, applies immersive fullscreen UI flags,
 * initializes Xamarin.Essentials, then creates the game, shows its View and runs it. Pause is
 * passed to the game window's interrupt handler, resume sets en-US again, and permission results
 * go to Essentials.
 */
using System;
using Android.App;
using WelleMex.IO.FileManager;
using Microsoft.Xna.Framework.Graphics;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using static JalbeVia.Logic.Json.PlayerJson.Equipment;
using System.Globalization;
using Android.Views;
using Android.Content.PM;
using Android.Runtime;
using WelleMex.Common.Logging;
using Android.Webkit;
using static Android.Views.View;
using Microsoft.Xna.Framework;
using FensaLia.Common;
using WelleMex.Logic;
using FensaLia.Screens.Titles;
using Android.OS;

namespace DarzaAndroid
{
    [Activity(
        Label = "Darza's",
        MainLauncher = true,
        Icon = "@drawable/icon",
        Theme = "@android:style/Theme.NoTitleBar",
        AlwaysRetainTaskState = true,
        LaunchMode = LaunchMode.SingleInstance,
        ScreenOrientation = ScreenOrientation.SensorLandscape,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.Keyboard | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenSize)]
    public class DarzaActivity : AndroidGameActivity
    {
        /// <summary>
        /// Set only at the end of OnCreate, so it is null until the first activity has created and
        /// started its game.
        /// </summary>
        public static DarzaActivity Shared;
        AndroidGame _game;
        View _view;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Read before the default culture is set to en-US, so the game still has the device's
            // own culture.
            AndroidGame.DefaultCulture = CultureInfo.CurrentCulture;
            // Threads that have no culture of their own then format numbers and dates in en-US,
            // whatever the device locale.
            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");

            OnSystemUiVisibilityChangeListener listener =
                new OnSystemUiVisibilityChangeListener(this.Window.DecorView)
            { Flags = SystemUiFlags.HideNavigation | SystemUiFlags.Fullscreen | SystemUiFlags.LayoutFullscreen | SystemUiFlags.ImmersiveSticky };

            listener.Update();

            Platform.Init(this, bundle);
            _game = new AndroidGame();
            // The game's service container supplies the view to display; the `as` cast gives null
            // if that service is not a View.
            _view = _game.Services.GetService(typeof(View)) as View;
            SetContentView(_view);
            _game.Run();
            Shared = this;
        }

        internal static void OpenURL(string url)
        {
            // The returned task is not awaited, so this returns before the browser opens.
            Launcher.OpenAsync(url);
        }

        protected override void OnPause()
        {
            base.OnPause();
            FensaLia.Graphics.DarzaWindow.OnInterrupt();
        }

        protected override void OnResume()
        {
            base.OnResume();

            System.Globalization.CultureInfo.DefaultThreadCurrentCulture = new System.Globalization.CultureInfo("en-US");
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            // Essentials receives the result first so that its pending permission requests can
            // complete.
            Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
