// The desktop's platform hooks. The store lists the web API's desktop products, as the Android
// host lists its own; no store here authorizes a payment, so purchases answer as a billing
// stand-in does: every purchase comes back unpaid (an error response).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using JalbeVia.Tools;
using Microsoft.Xna.Framework;
using FensaLia;
using FensaLia.Data;
using FensaLia.Graphics;
using WelleMex.Structures;

namespace Desktop
{
    /// <summary>
    /// Desktop side of the game's platform hooks: keyboard text from the window, the clipboard,
    /// links and folders opened through the OS (xdg-open), the user's culture and closing the game.
    /// </summary>
    public class DesktopBroker : PlatformBroker
    {
        private readonly DesktopGame _game;

        public DesktopBroker(DesktopGame game)
        {
            _game = game;
            _game.Window.TextInput += OnTextInputEvent;
        }

        /// <summary>
        /// Every typed character, and the control keys the window reports as text (Enter,
        /// Backspace, Tab, Delete), goes to the focused field while text input is on.
        /// </summary>
        private void OnTextInputEvent(object sender, TextInputEventArgs e)
        {
            if (!_textInputEnabled)
                return;

            OnChatInput?.Invoke(e.Key, e.Character);
        }

        /// <summary>
        /// The desktop's keyboard is there while text input is on, as the on-screen one is on
        /// Android: the chat box shows while it is.
        /// </summary>
        public override void StartKeyboardInput(string startText, bool secure)
        {
            _textInputEnabled = true;
            KeyboardShown = true;
        }

        public override void EndKeyboardInput()
        {
            _textInputEnabled = false;
            KeyboardShown = false;
        }

        public override void Update(ClientTime time)
        {
        }

        public override void OnClose()
        {
        }

        public override void UpdateServer(string server)
        {
        }

        public override void UpdateWorld(string world, string image)
        {
        }

        public override void UpdateCharacter(string character)
        {
        }

        public override void PurchaseProduct(string accessToken, IProduct product, Action<PurchaseResponse> callback)
        {
            callback.Invoke(PurchaseResponse.Error("Payment not received: no store on this platform takes payments."));
        }

        /// <summary>
        /// The web API's desktop products, as the Android host asks for its own; null when the
        /// call fails, and the store says it could not load them.
        /// </summary>
        public override async void GetProducts(Action<IProduct[]> callback)
        {
            var response = await FensaLia.Darza.Networking.Api.GetSteamProductsAsync();
            if (response == null)
            {
                callback.Invoke(null);
                return;
            }

            callback.Invoke(response.Products.Select(product => new SteamProduct(product)).ToArray());
        }

        // A desktop has no haptic device, so the feedback is left out.
        public override void PlayHapticFeedbackShort()
        {
        }

        public override void PlayHapticFeedbackLong()
        {
        }

        public override void OpenURL(string url)
        {
            OpenWithSystem(url);
        }

        public override void OpenFolder(string path)
        {
            OpenWithSystem(path);
        }

        /// <summary>
        /// The clipboard's text through SDL, which MonoGame's window runs on; empty when it holds
        /// no text.
        /// </summary>
        public override string GetClipboard()
        {
            var text = SDL_GetClipboardText();
            if (text == IntPtr.Zero)
                return "";

            var result = Marshal.PtrToStringUTF8(text) ?? "";
            SDL_free(text);
            return result;
        }

        public override CultureInfo GetCultureInfo()
        {
            return DesktopGame.DefaultCulture;
        }

        public override void CloseGame()
        {
            _game.Exit();
        }

        /// <summary>
        /// Hands a link or a path to the desktop's default application. A missing xdg-open is
        /// logged rather than thrown into the game.
        /// </summary>
        private void OpenWithSystem(string target)
        {
            try
            {
                var start = new ProcessStartInfo("xdg-open") { UseShellExecute = false };
                start.ArgumentList.Add(target);
                Process.Start(start)?.Dispose();
            }
            catch (Exception e)
            {
                Logger.Log(this, $"Could not open {target}: {e.Message}", ConsoleColor.Gray);
            }
        }

        private const string Sdl = "libSDL2-2.0.so.0";

        [DllImport(Sdl, CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr SDL_GetClipboardText();

        [DllImport(Sdl, CallingConvention = CallingConvention.Cdecl)]
        private static extern void SDL_free(IntPtr memory);
    }
}
