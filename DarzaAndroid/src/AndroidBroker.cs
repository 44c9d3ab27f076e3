/*
 * Bridges the shared game to Android: it drives the soft keyboard and turns key presses into text
 * events, runs consumable in-app purchases through the billing plugin and checks them with the
 * game server, fetches the product list, plays haptic feedback and closes the app.
 * StartKeyboardInput shows the keyboard and attaches the key listener, OnKey edits _text, and a
 * layout listener on the view ends input once the keyboard is seen gone. Purchase and product
 * results come back through callbacks, not return values.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using JalbeVia.Tools;
using WelleMex.Packets;
using WelleMex.Structures;
using FensaLia;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Plugin.InAppBilling;
using Xamarin.Essentials;
using WelleMex.WebResponses.Purchasing;

namespace DarzaAndroid
{
    public class AndroidBroker : FensaLia.PlatformBroker
    {
        /// <summary>
        /// Passes only key-down events to the callback, but returns true for every key, so the view
        /// treats both down and up as handled.
        /// </summary>
        class KeyboardListener : Java.Lang.Object, View.IOnKeyListener
        {
            private readonly Action<KeyEvent> _onKey;

            public KeyboardListener(Action<KeyEvent> onKey)
            {
                _onKey = onKey;
            }
            
            public bool OnKey(View v, [GeneratedEnum] Keycode keyCode, KeyEvent e)
            {
                if (e.Action == KeyEventActions.Down)
                    _onKey.Invoke(e);

                return true;
            }
        }
        
        /// <summary>
        /// Lets a managed Action be registered as an Android global layout listener; it fires on
        /// each layout pass of the view tree.
        /// </summary>
        class GlobalLayoutListener : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
        {
            private readonly Action _onChange;
            
            public GlobalLayoutListener(Action onChange)
            {
                _onChange = onChange;
            }
            
            public void OnGlobalLayout()
            {
                _onChange.Invoke();
            }
        }
        
        private readonly AndroidGame _game;
        private readonly KeyboardListener _listener;
        private readonly View _view;
        /// <summary>
        /// Layout passes seen with text input enabled but no keyboard on screen; only
        /// StartKeyboardInput resets it.
        /// </summary>
        private int _noKeyboardCount = 0;
        /// <summary>
        /// Current input text; every edit sends the whole string, not just the new character.
        /// </summary>
        private string _text;
        private Action<IProduct[]> _getProductsCallback;
        
        public AndroidBroker(AndroidGame game)
        {
            _game = game;
            _listener = new KeyboardListener(OnKey);
            // Layout tracking and key input both rely on this view, so the constructor throws at
            // the next line if no View service is registered.
            _view = _game.Services.GetService(typeof(View)) as View;

            var globalLayoutListener = new GlobalLayoutListener(OnGlobalLayout);

            _view.ViewTreeObserver.AddOnGlobalLayoutListener(globalLayoutListener);
        }

        private void OnGlobalLayout()
        {
            if (this._textInputEnabled && !isKeyboardShown(_view))
            {
                // Input is dropped on the second such pass, not the first; the counter is not
                // cleared when the keyboard reappears, so the two passes need not be consecutive.
                if (++_noKeyboardCount >= 2)
                {
                    this.OnUnfocus();
                    this._textInputEnabled = false;
                }
            }
        }
        
        /// <summary>
        /// The gap between the view's bottom and the visible frame's bottom is the area covered
        /// from below, tested against 128 dp in pixels: at density 2.0 the limit is 256 px, so a
        /// 600 px gap counts as a keyboard and a 100 px gap does not. It also updates KeyboardShown
        /// on every call.
        /// </summary>
        private bool isKeyboardShown(View rootView)
        {
            /* 128 dp = 32dp top status bar + 96dp bottom keyboard */
            const int EstimatedKeyboardDP = 128;

            Rect r = new Rect();
            rootView.GetWindowVisibleDisplayFrame(r);
            DisplayMetrics metrics = rootView.Resources.DisplayMetrics;

            var heightDiff = rootView.Bottom - r.Bottom;
            this.KeyboardShown = heightDiff > EstimatedKeyboardDP * metrics.Density;

            Logger.Debug(this, "isKeyboardShown ? " + KeyboardShown + ", heightDiff:" + heightDiff + ", density:" + metrics.Density
                               + ", root view height:" + rootView.Height + ", rect:" + r);
                
            // KeyboardHeight is written only when a keyboard is found, so it keeps the last
            // measured height after the keyboard closes.
            if (this.KeyboardShown)
            {
                this.KeyboardHeight = heightDiff;
            }

            return KeyboardShown;
        }
        
        public override void EndKeyboardInput()
        {
            // The hide request goes out only while input is active, but both flags are cleared
            // either way.
            if (_textInputEnabled)
            {
                var inputMethodManager = (Game.Activity.Application.GetSystemService(Context.InputMethodService)) as InputMethodManager;
                inputMethodManager.HideSoftInputFromWindow(_view.WindowToken, 0);
            }
            
            KeyboardShown = false;
            _textInputEnabled = false;
        }
        
        
        public override void StartKeyboardInput(string startText, bool secure)
        {
            // The text is replaced on every call, even while input is already active.
            _text = startText ?? "";
            // Showing the keyboard and attaching the listener happen only on the first call;
            // resetting the counter gives OnGlobalLayout a fresh two-pass allowance.
            if (!_textInputEnabled)
            {
                var inputMethodManager = (Game.Activity.Application.GetSystemService(Context.InputMethodService)) as InputMethodManager;
                inputMethodManager.ShowSoftInput(_view, (ShowFlags.Forced));
                
                inputMethodManager.ToggleSoftInput(ShowFlags.Forced, HideSoftInputFlags.ImplicitOnly);
                    
                _view.SetOnKeyListener(_listener);
                _textInputEnabled = true;
                _noKeyboardCount = 0;
            }
        }

        private void OnKey(KeyEvent e)
        {
            // Enter sends a chat event with Keys.Enter and a newline and leaves _text unchanged.
            if (e.KeyCode == Keycode.Enter)
            {
                OnChatInput.Invoke(Microsoft.Xna.Framework.Input.Keys.Enter, '\n');
            }
            else if (e.KeyCode == Keycode.Del)
            {
                // Delete on empty text sends no event; otherwise one character is dropped, e.g.
                // "abc" becomes "ab".
                if (_text.Length > 0)
                {
                    _text = _text.Substring(0, _text.Length - 1);
                    OnTextInput.Invoke(_text);
                }
            }
            else if (e.KeyCode == Keycode.ShiftLeft || e.KeyCode == Keycode.ShiftRight)
            {
                return;
            }
            else
            {
                // Any other key appends its Unicode value as one char, e.g. "ab" plus c sends
                // "abc".
                _text += ((char) e.UnicodeChar).ToString();
                OnTextInput.Invoke(_text);
            }
        }
        
        public override void Update(ClientTime time)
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


        public override void OnClose()
        {
        }

        /// <summary>
        /// Failures inside the flow reach the callback as error responses rather than exceptions.
        /// </summary>
        public override async void PurchaseProduct(string accessToken, IProduct product,
            Action<PurchaseResponse> callback)
        {
            var response = await BillingFunc(product);
            
            callback.Invoke(response);
        }


        /// <summary>
        /// Connects, looks up the product, buys, consumes, then has the server verify, returning an
        /// error at the first step that fails. The purchase is consumed before verification. A
        /// verified "Gold" product raises OnAddGold, any other raises OnAddPlatinum, with the
        /// verified amount. Exceptions become an error holding their full text, and finally
        /// disconnects billing on every path.
        /// </summary>
        private async Task<PurchaseResponse> BillingFunc(IProduct product)
        {
            var billing = CrossInAppBilling.Current;
            try
            {
                var connected = await billing.ConnectAsync(true);
                if (!connected)
                {
                    return PurchaseResponse.Error("Failed to connect to billing service.");
                }

                Logger.Log(this, "Trying to purchase product: " + product.Id, ConsoleColor.Gray);
                var productInfo = await billing.GetProductInfoAsync(ItemType.InAppPurchaseConsumable,
                    product.Id);
                if (productInfo == null || !productInfo.Any())
                {
                    return PurchaseResponse.Error("Failed to load product info.");
                }

                var purchase = await billing.PurchaseAsync(product.Id, ItemType.InAppPurchaseConsumable);
                if (purchase == null)
                {
                    return PurchaseResponse.Error("Failed to purchase product.");
                }

                // A purchase in any state but Purchased counts as failed and is not consumed.
                if (purchase.State != PurchaseState.Purchased)
                {
                    return PurchaseResponse.Error("Product was not purchased.");
                }

                var consumed = await billing.ConsumePurchaseAsync(product.Id, purchase.TransactionIdentifier);
                if (!consumed)
                {
                    return PurchaseResponse.Error("Failed to consume purchase.");
                }

                Logger.Log(this, "Purchase token received.", System.ConsoleColor.Gray);
                var response = await Darza.Networking.Api.VerifyAndroidPurchase(Prefs.access_token, product.Id,
                    purchase.PurchaseToken);
                if (!response.Success)
                {
                    return PurchaseResponse.Error("Failed to verify purchase.");
                }
                
                var purchaseResponse = new PurchaseResponse()
                    { Success = true, ProductPurchased = response.Data.ProductPurchased };

                if (response.Data.ProductPurchased.Product == "Gold")
                {
                    OnAddGold.Invoke(response.Data.ProductPurchased.Amount);
                }
                else
                {
                    OnAddPlatinum.Invoke(response.Data.ProductPurchased.Amount);
                }

                return purchaseResponse;
            }
            catch (Exception ex)
            {
                Logger.Log(this, ex, System.ConsoleColor.Gray);
                return PurchaseResponse.Error(ex.ToString());
            }
            finally
            {
                await billing.DisconnectAsync();
            }

        }

        public override System.Globalization.CultureInfo GetCultureInfo()
        {
            return AndroidGame.DefaultCulture;
        }


        public override async void GetProducts(Action<IProduct[]> callback)
        {
            // On a null response the callback gets null and the field is cleared; otherwise each
            // server product is wrapped in a MobileProduct.
            _getProductsCallback = callback;
            var response = await Darza.Networking.Api.GetAndroidProductsAsync();
            if (response == null)
            {
                _getProductsCallback.Invoke(null);
                _getProductsCallback = null;
                return;
            }

            _getProductsCallback.Invoke(response.Products.Select(product => new MobileProduct(product)).ToArray());
        }

        public override void PlayHapticFeedbackShort()
        {
            // Any error from the haptic call, including unsupported devices, is swallowed so it
            // never reaches the caller.
            try
            {
                HapticFeedback.Perform(HapticFeedbackType.Click);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }
        
        public override void PlayHapticFeedbackLong()
        {
            try
            {
                HapticFeedback.Perform(HapticFeedbackType.LongPress);
            }
            catch (FeatureNotSupportedException)
            {
                // Feature not supported on device
            }
            catch (Exception)
            {
                // Other error has occurred.
            }
        }

        public override void OpenURL(string url)
        {
            DarzaActivity.OpenURL(url);
        }

        public override string GetClipboard()
        {
            return "";
        }

        public override void OpenFolder(string path)
        {
        }

        public override void CloseGame()
        {
            // Removes the activity's task, then ends the process with exit code 0.
            DarzaActivity.Shared.FinishAndRemoveTask();
            Java.Lang.JavaSystem.Exit(0);
        }
    }
}
