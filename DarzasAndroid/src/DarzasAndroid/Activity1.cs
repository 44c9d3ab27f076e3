/*
 * Hosts the game on Android. The activity starts crash reporting and analytics, builds GameAndroid
 * and shows its view. GameAndroid sets up the shared network client and registers Linker
 * listeners, which let the shared game code ask for native text input, a chat box, message boxes,
 * Google Play billing and analytics events. It then passes the update, draw, load and exit steps
 * on to MainGame. Static fields keep UI flags, the chat textbox, the pending message and the
 * billing connection between calls. A purchase runs purchase_init, then purchase_gold; each bought
 * item is saved as "productId,token", consumed, and later sent to the server by verify_purchase.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using FensaLia;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using Xamarin.InAppBilling;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.Diagnostics;
using FensaLia.Networking.Packets.Utils;
using Android.Gms.Analytics;
using DarzasNetAndroid;
using FensaLia.Main.Src;
using Android.Gms.Analytics.HitBuilders;
using Android.Util;
using Main = FensaLia.Main;
using Networking = FensaLia.Networking;

namespace DarzasAndroid
{
	/// <summary>
	/// The listed configuration changes are handled by the activity itself, so rotating the device
	/// or showing the keyboard does not recreate it and restart the game.
	/// </summary>
	[Activity(Label = "Darza's",MainLauncher = true,Icon = "@drawable/icon",Theme = "@style/Theme.Splash",AlwaysRetainTaskState = true,LaunchMode = LaunchMode.SingleInstance,ScreenOrientation = ScreenOrientation.SensorLandscape,ConfigurationChanges=Android.Content.PM.ConfigChanges.Keyboard | Android.Content.PM.ConfigChanges.KeyboardHidden | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class Activity1 : AndroidGameActivity
	{
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			SetImmersive();

			CrashlyticsKit.Initializer.Initialize(CrashlyticsKit.Crashlytics.Instance);
			FabricSdk.Fabric.Instance.Debug = true;
			FabricSdk.Initializer.Initialize(FabricSdk.Fabric.Instance, this);

			// The tracker must exist before GameAndroid is built, because its constructor sends a
			// startup event through GATracker.
			GameAndroid.GAInstance = GoogleAnalytics.GetInstance(ApplicationContext);
			GameAndroid.GAInstance.SetLocalDispatchPeriod(10);
			GameAndroid.GATracker = GameAndroid.GAInstance.NewTracker(GameAndroid.trackingId);
			GameAndroid.GATracker.EnableExceptionReporting(true);
			GameAndroid.GATracker.EnableAdvertisingIdCollection(true);
			GameAndroid.GATracker.EnableAutoActivityTracking(true);

			GameAndroid a = new GameAndroid();
			// The game supplies its own rendering view as a service, and that view becomes the
			// whole content of the activity before the game loop starts.
			SetContentView((View)a.Services.GetService(typeof(View)));
			a.Run();
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);

			if (hasFocus)
				SetImmersive();
		}

		void SetImmersive()
		{
		}

		/// <summary>
		/// Logs each key press, then lets the base class handle it as usual.
		/// </summary>
		public override bool OnKeyDown([GeneratedEnum] Keycode keyCode, KeyEvent e)
		{
			MainGame.Log("Here: " + keyCode);
			return base.OnKeyDown(keyCode, e);
		}

		/// <summary>
		/// Billing purchase screens return here. The result is passed only to the billing handler,
		/// so a purchase flow can finish only while ServiceConnection is set.
		/// </summary>
		protected override void OnActivityResult(int requestCode, [GeneratedEnum] global::Android.App.Result resultCode, global::Android.Content.Intent data)
		{
			GameAndroid.ServiceConnection.BillingHandler.HandleActivityResult(requestCode, resultCode, data);
		}

		protected override void OnPause()
		{
			base.OnPause();
			// Tells the shared game code through Linker that the app is going into the background.
			Linker.post("application_resignactive");
		}

		protected override void OnResume()
		{
			base.OnResume();
		}
	}

	public class GameAndroid : Game
	{
		/// <summary>
		/// Holds the latest instance, so static handlers such as CloseKeyboard can reach its
		/// services.
		/// </summary>
		public static GameAndroid shared;

		MainGame game;

		public const string trackingId = "UA-XXXXXXXX-X";
		public static Tracker GATracker;
		public static GoogleAnalytics GAInstance;

		/// <summary>
		/// Order matters: the analytics event needs GATracker from OnCreate, and the network client
		/// and listeners are set up before MainGame is constructed.
		/// </summary>
		public GameAndroid()
		{
			shared = this;

			EventBuilder builder = new EventBuilder();
			builder.SetCategory(AnalyticGroups.Startup);
			builder.SetAction("Android");
			GATracker.Send(builder.Build());

			Networking.Client.shared = new Networking.Client();
			Networking.Client.shared.native = new DarzasNetAndroid.NativeClient();
			Networking.Client.shared.Initialize();
			Linker.listen("show_keyboard", ShowKeyboard);
			Linker.listen("message_show", ShowMessage);
			Linker.listen("purchase_init", PurchaseInit);
			Linker.listen("purchase_closed", PurchaseClosed);
			Linker.listen("purchase_gold", PurchaseGold);
			Linker.listen("verify_purchase", VerifyPurchase);
			Linker.listen("chat_show", ChatShow);
			Linker.listen("chat_hide", CloseKeyboard);
			Linker.listen("notif_make", MakeNotification);
			Linker.listen("gai_boughtitem", GAIBoughtItem);
			Linker.listen("gai_iap", GAIIAP);

			// When the server reports a finished payment, the did_purchase setting is reset to
			// false and saved straight away.
			PacketHandler.AddHandler(PacketType.INFO_PAYMENTCOMPLETE, (pkt) =>
			{
                Main.Engine.GameSettings.setBool("did_purchase",false);
                Main.Engine.GameSettings.flush();
				return false;
			});

			// Set before MainGame is built, so the flag is already in place while that constructor
			// runs.
			Linker.IOS = false;
			game = new MainGame(this, true);
		}

		protected override void Initialize()
		{
			base.Initialize();
		}

		public bool MakeNotification(object state)
		{
            return false;
		}

		/// <summary>
		/// Sends one Purchases event whose action is "Bought " followed by the item's Id. The state
		/// must be a BoughtItem.
		/// </summary>
		public bool GAIBoughtItem(object state)
		{
            var sta = ((FensaLia.Main.Src.GameObjects.BoughtItem)state);
            EventBuilder builder = new EventBuilder();
            builder.SetCategory(AnalyticGroups.Purchases);
            builder.SetAction("Bought "+sta.Id);
            GATracker.Send(builder.Build());

			return false;
		}

		/// <summary>
		/// The action is the last dot-separated part of the product id; for example,
		/// "com.valrano.fensalia.500gold" gives "500gold".
		/// </summary>
		public bool GAIIAP(object state)
		{
			EventBuilder builder = new EventBuilder();
			builder.SetCategory(AnalyticGroups.IAP);
			builder.SetAction(((string)state).Split('.').Last());
			GATracker.Send(builder.Build());

			return false;
		}

		/// <summary>
		/// ChatShown and KeyboardShown make the chat box and the input dialog exclusive: neither
		/// one opens while the other is shown.
		/// </summary>
		public static bool ChatShown = false;
		public static Textbox textbox;

		/// <summary>
		/// A null state opens an empty box. The textbox is made only once, one screen wide, and
		/// added on top of the game view; later calls just show it again.
		/// </summary>
		public static bool ChatShow(object state)
		{
            string str = state != null ? ((string)state) : "";

			if (!ChatShown && !KeyboardShown)
			{
				ChatShown = true;
				if (textbox == null)
				{
					LinearLayout.LayoutParams par = new LinearLayout.LayoutParams((int)MainGame.ScreenSize.X, ViewGroup.LayoutParams.WrapContent);
					textbox = new Textbox(Game.Activity);

					textbox.LayoutParameters = par;
					Game.Activity.AddContentView(textbox, par);
				}
				textbox.Visibility = ViewStates.Visible;
				textbox.RequestFocus();
                textbox.Text = str;
                // Places the caret after any preset text, so typing continues at the end.
                textbox.SetSelection(str.Length);
				var imm = ((InputMethodManager)Game.Activity.GetSystemService(Context.InputMethodService));
				imm.ShowSoftInput(textbox, 0);
			}
			return false;
		}

		/// <summary>
		/// Hides the chat box and the soft keyboard. A result is posted as chat_result only for
		/// text that is not blank, so passing null, as the Back key does, closes the box without
		/// sending anything.
		/// </summary>
		public static bool CloseKeyboard(object text)
		{
			if(ChatShown)
			{
				ChatShown = false;
				var imm = ((InputMethodManager)Game.Activity.GetSystemService(Context.InputMethodService));

				imm.HideSoftInputFromInputMethod(textbox.WindowToken, 0);
				if(textbox != null)
				{
					textbox.ClearFocus();
					textbox.Visibility = ViewStates.Gone;
				}

				if(text != null && !string.IsNullOrWhiteSpace((string)text))
				{
					Linker.post("chat_result", text);
				}

				imm.HideSoftInputFromInputMethod(((View)shared.Services.GetService(typeof(View))).WindowToken, 0);
			}
			return false;
		}

		public static bool KeyboardShown = false;

		/// <summary>
		/// Opens the framework's text input dialog. The secureText flag picks the overload with the
		/// extra true argument. The answer arrives in KeyboardCallback.
		/// </summary>
		public static bool ShowKeyboard(object state)
		{
			if (!KeyboardShown && !ChatShown)
			{
				KeyboardShown = true;
				var info = state as KeyboardInfo;
				if(info.secureText)
				{
					Guide.BeginShowKeyboardInput(Microsoft.Xna.Framework.PlayerIndex.One,info.title,info.message,info.defaultText,new AsyncCallback(KeyboardCallback),null,true);
				}
				else
				{
					Guide.BeginShowKeyboardInput(Microsoft.Xna.Framework.PlayerIndex.One, info.title, info.message, info.defaultText, new AsyncCallback(KeyboardCallback), null);
				}
			}

			return false;
		}

		/// <summary>
		/// Clears KeyboardShown before posting, so a result_keyboard listener can open the input
		/// dialog again.
		/// </summary>
		public static void KeyboardCallback(IAsyncResult ar)
		{
			string result = Guide.EndShowKeyboardInput(ar);
			KeyboardShown = false;
			Linker.post("result_keyboard", result);
		}

		/// <summary>
		/// The message box that is now open. While it is set, further ShowMessage calls are
		/// dropped, not queued.
		/// </summary>
		public static MessageInfo info;

		public static bool ShowMessage(object state)
		{
			if (info != null)
				return false;

			MessageInfo inf = state as MessageInfo;
			info = inf;

			// A message with no buttons gets one "Ok" button. The first button is the default.
			if(inf.buttons == null)
				inf.buttons = new string[]{"Ok"};

			Guide.BeginShowMessageBox(inf.title, inf.message, inf.buttons, 0, MessageBoxIcon.Warning, new AsyncCallback(MessageCallback), null);
			return false;
		}

		/// <summary>
		/// A dismissal without a choice gives -1; otherwise the index of the chosen button is
		/// passed on. For example, picking the second button passes 1.
		/// </summary>
		public static void MessageCallback(IAsyncResult ar)
		{
			int? result = Guide.EndShowMessageBox(ar);
			int res = -1;
			if(result.HasValue)
			{
				res = result.Value;
			}

			if(info != null)
			{
				// info is cleared before the callback runs, so the callback itself can show the
				// next message.
				MessageInfo inf = info;
				info = null;
				inf.call?.Invoke(res);
			}
		}

		static string hs(string a)
		{
			return Encoding.ASCII.GetString(a.Split(new char[] {' '}).Select((e) => byte.Parse(e,System.Globalization.NumberStyles.HexNumber)).ToArray());
		}

		public static string gpc()
		{
            return "YOUR_GOOGLE_PLAY_LICENSE_KEY";
		}

		public static InAppBillingServiceConnection ServiceConnection;

		/// <summary>
		/// Opens a new billing connection. All work waits until it connects: handlers are attached,
		/// products are loaded once, and then the Callback from state runs.
		/// </summary>
		public static bool PurchaseInit(object state)
		{
			MainGame.Log("Initializing Billing Service");
			ServiceConnection = new InAppBillingServiceConnection(Game.Activity, gpc());
			Callback call = (state as Callback);
			ServiceConnection.OnConnected += async () =>
			{
				ServiceConnection.BillingHandler.BuyProductError += BuyProductError;
				ServiceConnection.BillingHandler.InAppBillingProcesingError += InAppBillingProcessingErrorDelegate;
				ServiceConnection.BillingHandler.OnGetProductsError += OnGetProductsErrorDelegate;
				ServiceConnection.BillingHandler.OnInvalidOwnedItemsBundleReturned += OnInvalidOwnedItemsBundleReturnedDelegate;
				ServiceConnection.BillingHandler.OnProductPurchased += OnProductPurchasedDelegate;
				ServiceConnection.BillingHandler.OnProductPurchasedError += OnProductPurchaseErrorDelegate;
				ServiceConnection.BillingHandler.OnPurchaseConsumed += OnPurchaseConsumedDelegate;
				ServiceConnection.BillingHandler.OnPurchaseConsumedError += OnPurchaseConsumedErrorDelegate;
				ServiceConnection.BillingHandler.OnGetProductsError += OnGetProductsErrorDelegate;
				ServiceConnection.BillingHandler.OnPurchaseFailedValidation += OnPurchaseFailedValidationDelegate;
				ServiceConnection.BillingHandler.QueryInventoryError += QueryInventoryErrorDelegate;
				ServiceConnection.BillingHandler.OnUserCanceled += OnUserCanceledDelegate;

				// Products is loaded only the first time. Later connections reuse the array.
				if (Main.Purchasing.Products == null)
				{
                    Main.Purchasing.ids = new[] { "com.valrano.fensalia.100gold", "com.valrano.fensalia.500gold", "com.valrano.fensalia.1000gold", "com.valrano.fensalia.2000gold", "com.valrano.fensalia.5000gold" };
                    var products = await ServiceConnection.BillingHandler.QueryInventoryAsync(new List<string>(Main.Purchasing.ids), "inapp");
					List<Main.IAPProduct> list = new List<Main.IAPProduct>();
                    // The result keeps the order of ids, not the store's order. An id the store
                    // did not return is left out, so the array can be shorter than ids.
                    for (int i = 0; i < Main.Purchasing.ids.Length; i++)
                    {
                        var itemId = Main.Purchasing.ids[i];
                        for (int j = 0; j < products.Count; j++)
                        {
                            if (products[j].ProductId == itemId)
                            {
								Product p = products[j];
								list.Add(new Main.IAPProduct()
								{
									Description = p.Description,
									Price = p.Price,
									ProductIdentifier = p.ProductId,
									Title = p.Title,
									TypeString = p.Type,
									Product = p
								});

								break;
                            }
                        }
                    }
					Main.Purchasing.Products = list.ToArray();
				}

				call.Invoke();
			};

			ServiceConnection.Connect();
			return false;
		}

		/// <summary>
		/// A null state leaves the connection open. Any other value disconnects, disposes and
		/// clears it, so purchase_init must run again before the next purchase.
		/// </summary>
		public static bool PurchaseClosed(object state)
		{
			if (state == null)
				return false;
			
			ServiceConnection.Disconnect();
			ServiceConnection.Dispose();
			ServiceConnection = null;
			return false;
		}

		/// <summary>
		/// The state must be one of the IAPProduct entries from Purchasing.Products, since its
		/// Product field holds the store product that is bought.
		/// </summary>
		public static bool PurchaseGold(object state)
		{
			if (state == null)
				return false;

			ServiceConnection.BillingHandler.BuyProduct((Product)((state as Main.IAPProduct).Product));
			return false;
		}

		public static void BuyProductError(int responseCode, string sku)
		{
			MainGame.Log("Buy Product Error: " + responseCode);
			// For response code 7, no failure is posted. Each current inapp purchase is saved and
			// consumed, so the consume handlers report the outcome.
			if(responseCode == 7)
			{
				var current = ServiceConnection.BillingHandler.GetPurchases("inapp");
				for(int i = 0; i < current.Count; i++)
				{
					var cur = current[i];
                    // Each purchase overwrites the same setting, so only the last one stays for
                    // verify_purchase.
                    Main.Engine.GameSettings.setString("current_droid_purchase", cur.ProductId + "," + cur.PurchaseToken);
                    Main.Engine.GameSettings.flush();
					MainGame.Log(cur.ProductId);
					ServiceConnection.BillingHandler.ConsumePurchase(cur.PurchaseToken);
				}
			}
			else
			{
				Linker.post("purchase_finished", Main.PurchaseStatus.Failed);
			}
		}

		public static void InAppBillingProcessingErrorDelegate(string message)
		{
			MainGame.Log("InAppBilling Processing Error: " + message);
			Linker.post("purchase_finished", Main.PurchaseStatus.Failed);
		}

		public static void OnGetProductsErrorDelegate(int responseCode, Android.OS.Bundle ownedItems)
		{
			MainGame.Log("Get Products Error: " + responseCode);
		}

		public static void OnInvalidOwnedItemsBundleReturnedDelegate(Android.OS.Bundle ownedItems)
		{
			MainGame.Log("Invalid Owned Items");
		}

		public static void OnProductPurchasedDelegate(int response, Xamarin.InAppBilling.Purchase purchase, string purchaseData, string purchaseSignature)
		{
            MainGame.Log("Product Purchased: " + response);
            // The purchase is saved as "productId,token" before it is consumed, so it can still be
            // verified with the server later.
            Main.Engine.GameSettings.setString("current_droid_purchase", purchase.ProductId + "," + purchase.PurchaseToken);
            Main.Engine.GameSettings.flush();
			ServiceConnection.BillingHandler.ConsumePurchase(purchase.PurchaseToken);
		}

		public static void OnProductPurchaseErrorDelegate(int responseCode, string sku)
		{
			MainGame.Log("Product Purchase Error: " + responseCode);
			Linker.post("purchase_finished", Main.PurchaseStatus.Failed);
		}

		/// <summary>
		/// A purchase counts as successful only once it has been consumed, not when it is bought.
		/// </summary>
		public static void OnPurchaseConsumedDelegate(string token)
		{
			MainGame.Log("Purchase Consumed Successfully");
			Linker.post("purchase_finished", Main.PurchaseStatus.Success);
		}

		public static void OnPurchaseConsumedErrorDelegate(int responseCode, string token)
		{
			MainGame.Log("Product Consumed Error: " + responseCode);
			Linker.post("purchase_finished", Main.PurchaseStatus.Failed);
		}

		public static void OnPurchaseFailedValidationDelegate(Xamarin.InAppBilling.Purchase purchase, string purchaseData, string purchaseSignature)
		{
			MainGame.Log("Product Failed Validation");
			Linker.post("purchase_finished", Main.PurchaseStatus.Failed);
		}

		public static void OnUserCanceledDelegate()
		{
			MainGame.Log("User Canceled Purchase");
			Linker.post("purchase_finished", Main.PurchaseStatus.Failed);
		}

		public static void QueryInventoryErrorDelegate(int responseCode, Android.OS.Bundle skuDetails)
		{
		}

		/// <summary>
		/// Does nothing while offline or when nothing is saved. Otherwise it splits the saved
		/// "productId,token" value and sends both parts to the server.
		/// </summary>
		public static bool VerifyPurchase(object state)
		{
			MainGame.Log("Verifying Purchase");
			if (!Networking.Client.shared.connected)
				return false;

            var iap = Main.Engine.GameSettings.getString("current_droid_purchase", "");
            MainGame.Log(iap.Split(',')[0]);
			var sp = iap.Split(',');
			if (sp[0] == "")
				return false;

			MainGame.Log("Sending Verification");
			var pkt = new VerifyDroidIAPPacket();
			pkt.productId = sp[0];
			pkt.token = sp[1];
			Networking.Client.shared.Send(pkt);

			return false;
		}

		protected override void LoadContent()
		{
			game.LoadContent(this);
		}

		protected override void UnloadContent()
		{
		}

		protected override void Update(GameTime gameTime)
		{
			// The Back button on the first gamepad, which includes the device Back key, ends the
			// game.
			if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
			{
				Exit();
			}
			game.Update(gameTime);
			base.Update(gameTime);
		}

		protected override void Draw(GameTime gameTime)
		{
			game.Draw(gameTime);
			base.Draw(gameTime);
		}

		/// <summary>
		/// The base exit handling runs first, then the shared game's own exit code.
		/// </summary>
		protected override void OnExiting(object sender, EventArgs args)
		{
			base.OnExiting(sender, args);
			game.OnExit();
		}
	}

	/// <summary>
	/// Single-line input with no suggestions and a Done key. The no-extract-UI flag keeps the
	/// keyboard from opening a full-screen edit field in landscape.
	/// </summary>
	public class Textbox:EditText
	{
		public Textbox(Context context):base(context)
		{
			this.InputType = Android.Text.InputTypes.TextFlagNoSuggestions;
			this.SetMaxLines(1);
			this.ImeOptions |= Android.Views.InputMethods.ImeAction.Done | Android.Views.InputMethods.ImeAction.ImeFlagNoExtractUi;
		}

		/// <summary>
		/// The Done key sends the typed text through CloseKeyboard, which posts it as chat_result
		/// unless it is blank.
		/// </summary>
		public override void OnEditorAction([GeneratedEnum] Android.Views.InputMethods.ImeAction actionCode)
		{
			if(actionCode == Android.Views.InputMethods.ImeAction.Done)
			{
				GameAndroid.CloseKeyboard(this.Text);
			}

			base.OnEditorAction(actionCode);
		}

		/// <summary>
		/// Back is caught before the input method handles it, so the chat box closes without a
		/// result. Returning false lets the key go on to normal handling.
		/// </summary>
		public override bool OnKeyPreIme([GeneratedEnum] Android.Views.Keycode keyCode, KeyEvent e)
		{
			if(keyCode == Android.Views.Keycode.Back)
			{
				GameAndroid.CloseKeyboard(null);
				return false;
			}
			return base.OnKeyPreIme(keyCode, e);
		}
	}
}
