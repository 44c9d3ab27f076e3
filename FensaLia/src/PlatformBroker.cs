/*
 * Declares the abstract platform services the game calls, such as on-screen keyboard input, store
 * purchases, haptics, clipboard, URLs and folders, which each platform subclass implements.
 * Subclasses report events back through protected delegates that stay null until SetHooks supplies
 * them, so SetHooks must run before a subclass raises any of them. Product lookups and purchases
 * deliver their results through callbacks rather than return values.
 */
using Microsoft.Xna.Framework.Input;
using FensaLia.Graphics;
using System;
using WelleMex.Structures;
using System.Globalization;
using FensaLia.Data;

namespace FensaLia
{
    public abstract class PlatformBroker
    {
        public static string Discord_URL = "https://discord.gg/example";
        public static string Wiki_URL = "https://wiki.game.example/";
        /// <summary>
        /// This class never writes these keyboard fields itself; only subclasses or outside code
        /// set them.
        /// </summary>
        public float KeyboardHeight;
        public bool KeyboardShown;

        protected bool _textInputEnabled;

        protected Action<string> OnTextInput; // Passes the whole string back
        protected Action<Keys, char> OnChatInput; // Passes the entire character pressed back
        protected Action OnUnfocus; // For when having unfocusable inputfield presses on other place in screen

        protected Action<float> OnMobileVolumeChanged;
        protected Action<int> OnAddGold;
        protected Action<int> OnAddPlatinum;
        public abstract void StartKeyboardInput(string startText, bool secure);
        public abstract void EndKeyboardInput();
        public abstract void Update(ClientTime time);
        public abstract void OnClose();
        public abstract void UpdateServer(string server);
        public abstract void UpdateWorld(string world, string image);
        public abstract void UpdateCharacter(string character);
        public abstract void PurchaseProduct(string accessToken, IProduct product, Action<PurchaseResponse> callback);
        public abstract void GetProducts(Action<IProduct[]> callback);
        public abstract void PlayHapticFeedbackShort();
        public abstract void PlayHapticFeedbackLong();
        public abstract void OpenURL(string url);
        public abstract string GetClipboard();
        public abstract void OpenFolder(string path);
        public abstract CultureInfo GetCultureInfo();
        public abstract void CloseGame();
        /// <summary>
        /// Parameter order differs from the assignment order below: mobileVolumeChanged comes third
        /// and onUnfocus fourth, so positional arguments must follow this signature. Calling again
        /// replaces every hook.
        /// </summary>
        public void SetHooks(
            Action<string> onTextUpdated,
            Action<Keys, char> onCharInput,
            Action<float> mobileVolumeChanged,
            Action onUnfocus,
            Action<int> addGold, Action<int> addPlatinum)
        {
            OnTextInput = onTextUpdated;
            OnChatInput = onCharInput;
            OnUnfocus = onUnfocus;
            OnMobileVolumeChanged = mobileVolumeChanged;
            OnAddGold = addGold;
            OnAddPlatinum = addPlatinum;
        }
    }
}
