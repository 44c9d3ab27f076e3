#pragma warning disable 1591

namespace FensaLia {
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public class Resource {
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues() {
			global::Xamarin.InAppBilling.Resource.String.library_name = global::FensaLia.Resource.String.library_name;
		}
		
		public class Attribute {
			
			// aapt resource value: 2130771971
			public const int buttonSize = 2130771971;
			
			// aapt resource value: 2130771970
			public const int circleCrop = 2130771970;
			
			// aapt resource value: 2130771972
			public const int colorScheme = 2130771972;
			
			// aapt resource value: 2130771969
			public const int imageAspectRatio = 2130771969;
			
			// aapt resource value: 2130771968
			public const int imageAspectRatioAdjust = 2130771968;
			
			// aapt resource value: 2130771973
			public const int scopeUris = 2130771973;
			
			static Attribute() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute() {
			}
		}
		
		public class Color {
			
			// aapt resource value: 2131034120
			public const int common_google_signin_btn_text_dark = 2131034120;
			
			// aapt resource value: 2131034112
			public const int common_google_signin_btn_text_dark_default = 2131034112;
			
			// aapt resource value: 2131034113
			public const int common_google_signin_btn_text_dark_disabled = 2131034113;
			
			// aapt resource value: 2131034114
			public const int common_google_signin_btn_text_dark_focused = 2131034114;
			
			// aapt resource value: 2131034115
			public const int common_google_signin_btn_text_dark_pressed = 2131034115;
			
			// aapt resource value: 2131034121
			public const int common_google_signin_btn_text_light = 2131034121;
			
			// aapt resource value: 2131034116
			public const int common_google_signin_btn_text_light_default = 2131034116;
			
			// aapt resource value: 2131034117
			public const int common_google_signin_btn_text_light_disabled = 2131034117;
			
			// aapt resource value: 2131034118
			public const int common_google_signin_btn_text_light_focused = 2131034118;
			
			// aapt resource value: 2131034119
			public const int common_google_signin_btn_text_light_pressed = 2131034119;
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
		
		public class Drawable {
			
			// aapt resource value: 2130837504
			public const int bg_edittext = 2130837504;
			
			// aapt resource value: 2130837505
			public const int bg_edittext_normal = 2130837505;
			
			// aapt resource value: 2130837506
			public const int common_full_open_on_phone = 2130837506;
			
			// aapt resource value: 2130837507
			public const int common_google_signin_btn_icon_dark = 2130837507;
			
			// aapt resource value: 2130837508
			public const int common_google_signin_btn_icon_dark_disabled = 2130837508;
			
			// aapt resource value: 2130837509
			public const int common_google_signin_btn_icon_dark_focused = 2130837509;
			
			// aapt resource value: 2130837510
			public const int common_google_signin_btn_icon_dark_normal = 2130837510;
			
			// aapt resource value: 2130837511
			public const int common_google_signin_btn_icon_dark_pressed = 2130837511;
			
			// aapt resource value: 2130837512
			public const int common_google_signin_btn_icon_light = 2130837512;
			
			// aapt resource value: 2130837513
			public const int common_google_signin_btn_icon_light_disabled = 2130837513;
			
			// aapt resource value: 2130837514
			public const int common_google_signin_btn_icon_light_focused = 2130837514;
			
			// aapt resource value: 2130837515
			public const int common_google_signin_btn_icon_light_normal = 2130837515;
			
			// aapt resource value: 2130837516
			public const int common_google_signin_btn_icon_light_pressed = 2130837516;
			
			// aapt resource value: 2130837517
			public const int common_google_signin_btn_text_dark = 2130837517;
			
			// aapt resource value: 2130837518
			public const int common_google_signin_btn_text_dark_disabled = 2130837518;
			
			// aapt resource value: 2130837519
			public const int common_google_signin_btn_text_dark_focused = 2130837519;
			
			// aapt resource value: 2130837520
			public const int common_google_signin_btn_text_dark_normal = 2130837520;
			
			// aapt resource value: 2130837521
			public const int common_google_signin_btn_text_dark_pressed = 2130837521;
			
			// aapt resource value: 2130837522
			public const int common_google_signin_btn_text_light = 2130837522;
			
			// aapt resource value: 2130837523
			public const int common_google_signin_btn_text_light_disabled = 2130837523;
			
			// aapt resource value: 2130837524
			public const int common_google_signin_btn_text_light_focused = 2130837524;
			
			// aapt resource value: 2130837525
			public const int common_google_signin_btn_text_light_normal = 2130837525;
			
			// aapt resource value: 2130837526
			public const int common_google_signin_btn_text_light_pressed = 2130837526;
			
			// aapt resource value: 2130837527
			public const int Icon = 2130837527;
			
			// aapt resource value: 2130837528
			public const int Splash = 2130837528;
			
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public class Id {
			
			// aapt resource value: 2131296256
			public const int adjust_height = 2131296256;
			
			// aapt resource value: 2131296257
			public const int adjust_width = 2131296257;
			
			// aapt resource value: 2131296262
			public const int auto = 2131296262;
			
			// aapt resource value: 2131296263
			public const int dark = 2131296263;
			
			// aapt resource value: 2131296259
			public const int icon_only = 2131296259;
			
			// aapt resource value: 2131296264
			public const int light = 2131296264;
			
			// aapt resource value: 2131296258
			public const int none = 2131296258;
			
			// aapt resource value: 2131296260
			public const int standard = 2131296260;
			
			// aapt resource value: 2131296261
			public const int wide = 2131296261;
			
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public class Integer {
			
			// aapt resource value: 2131165184
			public const int google_play_services_version = 2131165184;
			
			static Integer() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public class Layout {
			
			// aapt resource value: 2130903040
			public const int layout = 2130903040;
			
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public class Raw {
			
			// aapt resource value: 2130968576
			public const int gtm_analytics = 2130968576;
			
			static Raw() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public class String {
			
			// aapt resource value: 2131099666
			public const int Hello = 2131099666;
			
			// aapt resource value: 2131099667
			public const int app_name = 2131099667;
			
			// aapt resource value: 2131099668
			public const int com_crashlytics_android_build_id = 2131099668;
			
			// aapt resource value: 2131099648
			public const int common_google_play_services_enable_button = 2131099648;
			
			// aapt resource value: 2131099649
			public const int common_google_play_services_enable_text = 2131099649;
			
			// aapt resource value: 2131099650
			public const int common_google_play_services_enable_title = 2131099650;
			
			// aapt resource value: 2131099651
			public const int common_google_play_services_install_button = 2131099651;
			
			// aapt resource value: 2131099652
			public const int common_google_play_services_install_text = 2131099652;
			
			// aapt resource value: 2131099653
			public const int common_google_play_services_install_title = 2131099653;
			
			// aapt resource value: 2131099654
			public const int common_google_play_services_notification_ticker = 2131099654;
			
			// aapt resource value: 2131099664
			public const int common_google_play_services_unknown_issue = 2131099664;
			
			// aapt resource value: 2131099655
			public const int common_google_play_services_unsupported_text = 2131099655;
			
			// aapt resource value: 2131099656
			public const int common_google_play_services_update_button = 2131099656;
			
			// aapt resource value: 2131099657
			public const int common_google_play_services_update_text = 2131099657;
			
			// aapt resource value: 2131099658
			public const int common_google_play_services_update_title = 2131099658;
			
			// aapt resource value: 2131099659
			public const int common_google_play_services_updating_text = 2131099659;
			
			// aapt resource value: 2131099660
			public const int common_google_play_services_wear_update_text = 2131099660;
			
			// aapt resource value: 2131099661
			public const int common_open_on_phone = 2131099661;
			
			// aapt resource value: 2131099662
			public const int common_signin_button_text = 2131099662;
			
			// aapt resource value: 2131099663
			public const int common_signin_button_text_long = 2131099663;
			
			// aapt resource value: 2131099665
			public const int library_name = 2131099665;
			
			static String() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public class Style {
			
			// aapt resource value: 2131230720
			public const int Theme_Splash = 2131230720;
			
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public class Styleable {
			
			public static int[] LoadingImageView = new int[] {
					2130771968,
					2130771969,
					2130771970};
			
			// aapt resource value: 2
			public const int LoadingImageView_circleCrop = 2;
			
			// aapt resource value: 1
			public const int LoadingImageView_imageAspectRatio = 1;
			
			// aapt resource value: 0
			public const int LoadingImageView_imageAspectRatioAdjust = 0;
			
			public static int[] SignInButton = new int[] {
					2130771971,
					2130771972,
					2130771973};
			
			// aapt resource value: 0
			public const int SignInButton_buttonSize = 0;
			
			// aapt resource value: 1
			public const int SignInButton_colorScheme = 1;
			
			// aapt resource value: 2
			public const int SignInButton_scopeUris = 2;
			
			static Styleable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Styleable() {
			}
		}
	}
}
#pragma warning restore 1591
