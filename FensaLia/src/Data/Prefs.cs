/*
 * Exposes the game's preferences as typed static properties over the GameSettings key-value store,
 * each tied to one string key and a fallback value. Some floats are stored as scaled integers,
 * which rounds them to a fixed number of decimals. Beside the plain properties, three lazily
 * filled caches are kept: a set of muted player ids kept in sync with one comma-separated setting,
 * and two dictionaries of Option and InputOption objects built from default tables keyed by enum.
 * SetInputOption keeps a key from being bound to two actions by asking through an alert before
 * taking it from another action, and world_scale's setter also updates the matching Option objects
 * and turns off auto scaling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Darza.Game.UI.Alerts;
using static FensaLia.Darza.Game.UI.Menus.OptionMenu.Components.HotKeyOption;
using FensaLia.Graphics;
using Microsoft.Xna.Framework.Input;

namespace FensaLia.Data
{
    /// <summary>
    /// The plain properties hold no copy of their own: every get and set goes straight to
    /// GameSettings with the key shown, so a change made under the same key by other code is seen
    /// on the next read.
    /// </summary>
    public static class Prefs
    {
        /// <summary>
        /// Passes true as the fallback, so pop-in is on until the key is first written.
        /// </summary>
        public static bool popin
        {
            get => GameSettings.getBool("popin", true);
            set => GameSettings.setBool("popin", value);
        }

        /// <summary>
        /// Gives no fallback, so an absent key yields whatever GameSettings.getBool's own default
        /// is; the same holds for every getter below that passes only a key.
        /// </summary>
        public static bool tos_opened
        {
            get => GameSettings.getBool("tos_opened");
            set => GameSettings.setBool("tos_opened", value);
        }

        public static bool ui_configured
        {
            get => GameSettings.getBool("ui_configured");
            set => GameSettings.setBool("ui_configured", value);
        }

        /// <summary>
        /// Stored as an int in thousandths: the fallback 500 reads back as 0.5, and setting 0.1234
        /// stores (int)123.4 = 123, which reads back as 0.123. The cast truncates toward zero, so
        /// precision finer than 0.001 is lost.
        /// </summary>
        public static float sound_volume
        {
            get => GameSettings.getInt("sound_volume", 500) / 1000f;
            set => GameSettings.setInt("sound_volume", (int)(value * 1000));
        }

        public static bool sound_mute
        {
            get => GameSettings.getBool("sound_mute");
            set => GameSettings.setBool("sound_mute", value);
        }

        public static bool draw_object_names
        {
            get => GameSettings.getBool("draw_object_names");
            set => GameSettings.setBool("draw_object_names", value);
        }

        public static bool outline_corners
        {
            get => GameSettings.getBool("outline_corners");
            set => GameSettings.setBool("outline_corners", value);
        }

        public static bool sao
        {
            get => GameSettings.getBool("sao");
            set => GameSettings.setBool("sao", value);
        }

        public static bool draw_ally_projectiles
        {
            get => GameSettings.getBool("draw_ally_projectiles", true);
            set => GameSettings.setBool("draw_ally_projectiles", value);
        }

        public static bool draw_blend
        {
            get => GameSettings.getBool("draw_blend", true);
            set => GameSettings.setBool("draw_blend", value);
        }

        public static bool draw_shadows
        {
            get => GameSettings.getBool("draw_shadows", true);
            set => GameSettings.setBool("draw_shadows", value);
        }

        public static bool draw_chat_box
        {
            get => GameSettings.getBool("draw_chat_box", true);
            set => GameSettings.setBool("draw_chat_box", value);
        }

        public static bool draw_public_chat
        {
            get => GameSettings.getBool("draw_public_chat", true);
            set => GameSettings.setBool("draw_public_chat", value);
        }

        public static bool draw_private_chat
        {
            get => GameSettings.getBool("draw_private_chat", true);
            set => GameSettings.setBool("draw_private_chat", value);
        }

        public static bool draw_guild_chat
        {
            get => GameSettings.getBool("draw_guild_chat", true);
            set => GameSettings.setBool("draw_guild_chat", value);
        }

        /// <summary>
        /// Kept as a float under its key, unlike ui_scale and map_scale, so no rounding happens
        /// here.
        /// </summary>
        public static float chat_scale
        {
            get => GameSettings.getFloat("chat_scale", 1);
            set => GameSettings.setFloat("chat_scale", value);
        }

        public static bool draw_joysticks
        {
            get => GameSettings.getBool("draw_joysticks", true);
            set => GameSettings.setBool("draw_joysticks", value);
        }

        /// <summary>
        /// Stored as an int in hundredths: the fallback 50 reads back as 0.5, and setting 0.756
        /// stores (int)75.6 = 75, which reads back as 0.75.
        /// </summary>
        public static float ui_scale
        {
            get => GameSettings.getInt("ui_scale", 50) / 100f;
            set => GameSettings.setInt("ui_scale", (int)(value * 100));
        }

        /// <summary>
        /// Plain integer offsets with a fallback of 50, matching the UIOffsetLeft and UIOffsetRight
        /// entries in GetDefaultOptionValue.
        /// </summary>
        public static int ui_offset_left
        {
            get => GameSettings.getInt("ui_offset_left", 50);
            set => GameSettings.setInt("ui_offset_left", value);
        }

        public static int ui_offset_right
        {
            get => GameSettings.getInt("ui_offset_right", 50);
            set => GameSettings.setInt("ui_offset_right", value);
        }

        /// <summary>
        /// Uses the same hundredths scheme as ui_scale: 1.25 is stored as 125, and the fallback 50
        /// gives 0.5.
        /// </summary>
        public static float map_scale
        {
            get => GameSettings.getInt("map_scale", 50) / 100f;
            set => GameSettings.setInt("map_scale", (int)(value * 100));
        }

        public static bool draw_trade_request
        {
            get => GameSettings.getBool("draw_trade_request", true);
            set => GameSettings.setBool("draw_trade_request", value);
        }

        public static bool close_menus_on_damage
        {
            get => GameSettings.getBool("close_menus_on_damage");
            set => GameSettings.setBool("close_menus_on_damage", value);
        }

        public static bool nexus_notif
        {
            get => GameSettings.getBool("nexus_notif", true);
            set => GameSettings.setBool("nexus_notif", value);
        }

        /// <summary>
        /// Four quick-chat strings with fixed fallbacks. The first two end in a space, so text
        /// typed after them is kept apart from the prefix.
        /// </summary>
        public static string custom_chat_1
        {
            get => GameSettings.getString("custom_chat_1", "/g ");
            set => GameSettings.setString("custom_chat_1", value);
        }

        public static string custom_chat_2
        {
            get => GameSettings.getString("custom_chat_2", "/tp ");
            set => GameSettings.setString("custom_chat_2", value);
        }

        public static string custom_chat_3
        {
            get => GameSettings.getString("custom_chat_3", "Heal please");
            set => GameSettings.setString("custom_chat_3", value);
        }

        public static string custom_chat_4
        {
            get => GameSettings.getString("custom_chat_4", "Thanks");
            set => GameSettings.setString("custom_chat_4", value);
        }

        /// <summary>
        /// The key string is spelled exactly like the property, and a renamed key would no longer
        /// find counts already stored under this one.
        /// </summary>
        public static int app_lauch_count
        {
            get => GameSettings.getInt("app_lauch_count", 0);
            set => GameSettings.setInt("app_lauch_count", value);
        }

        /// <summary>
        /// Falls back to an empty string rather than relying on getString's own default, so a
        /// caller can test it with string.IsNullOrEmpty.
        /// </summary>
        public static string access_token
        {
            get => GameSettings.getString("access_token", "");
            set => GameSettings.setString("access_token", value);
        }

        public static string preferred_server_name
        {
            get => GameSettings.getString("preferred_server_name");
            set => GameSettings.setString("preferred_server_name", value);
        }

        public static string preferred_server_host
        {
            get =>
                GameSettings.getString("preferred_server_host");
            set => GameSettings.setString("preferred_server_host", value);
        }

        public static bool camera_offset
        {
            get => GameSettings.getBool("camera_offset");
            set => GameSettings.setBool("camera_offset", value);
        }

        public static bool auto_scale_world
        {
            get => GameSettings.getBool("auto_scale_world", true);
            set => GameSettings.setBool("auto_scale_world", value);
        }

        /// <summary>
        /// The getter reads only GameSettings, with a fallback of 100 that matches the WorldScale
        /// option default. The setter writes the value to both the WorldScale Option and the key,
        /// then sets auto scaling to false in both, so choosing a scale by hand always turns off
        /// auto_scale_world. LoadOption creates either Option with its default first if it is not
        /// cached yet.
        /// </summary>
        public static float world_scale
        {
            get => GameSettings.getFloat("world_scale", 100);
            set
            {
                LoadOption(Options.WorldScale).SetValue(value);
                GameSettings.setFloat("world_scale", value);
                LoadOption(Options.AutoScaleWorld).SetValue(false);
                GameSettings.setBool("auto_scale_world", false);
            }
        }

        public static float camera_sensitivity
        {
            get => GameSettings.getFloat("camera_sensitivity", 1);
            set => GameSettings.setFloat("camera_sensitivity", value);
        }

        public static bool hide_players
        {
            get => GameSettings.getBool("hide_players");
            set => GameSettings.setBool("hide_players", value);
        }

        public static bool censor_chat
        {
            get => GameSettings.getBool("censor_chat", true);
            set => GameSettings.setBool("censor_chat", value);
        }

        /// <summary>
        /// The fallback depends on the platform: 0.75 when DarzaWindow.IsMobile is true, otherwise
        /// 1, the same rule used for Options.RenderResolution.
        /// </summary>
        public static float render_resolution
        {
            get => GameSettings.getFloat("render_resolution", DarzaWindow.IsMobile ? 0.75f : 1f);
            set => GameSettings.setFloat("render_resolution", value);
        }

        public static bool show_hit_effects
        {
            get => GameSettings.getBool("show_hit_effects", true);
            set => GameSettings.setBool("show_hit_effects", value);
        }

        public static bool show_splash_effects
        {
            get => GameSettings.getBool("show_splash_effects", true);
            set => GameSettings.setBool("show_splash_effects", value);
        }

        public static bool show_weather
        {
            get => GameSettings.getBool("show_weather", true);
            set => GameSettings.setBool("show_weather", value);
        }

        public static bool show_outline
        {
            get => GameSettings.getBool("show_outline", true);
            set => GameSettings.setBool("show_outline", value);
        }

        public static bool show_glow
        {
            get => GameSettings.getBool("show_glow", true);
            set => GameSettings.setBool("show_glow", value);
        }

        /// <summary>
        /// Stored as the enum's int value and cast back unchecked, so an absent key gives the
        /// CursorType whose value equals getInt's own fallback.
        /// </summary>
        public static CursorType cursor
        {
            get => (CursorType)GameSettings.getInt("cursor");
            set => GameSettings.setInt("cursor", (int)value);
        }

        /// <summary>
        /// A fixed value with no backing key and no setter; changing it means editing this line.
        /// </summary>
        public static float glow_multiplier => 0.5f;

        public static float glow_strength
        {
            get => GameSettings.getFloat("glow_strength", 1);
            set => GameSettings.setFloat("glow_strength", value);
        }

        public static bool show_debug
        {
            get => GameSettings.getBool("show_debug", false);
            set => GameSettings.setBool("show_debug", value);
        }

        public static string last_web_server_ip
        {
            get => GameSettings.getString("last_web_server_ip");
            set => GameSettings.setString("last_web_server_ip", value);
        }

        /// <summary>
        /// Shared by the getter and setter of old_uuid and old_auth below, so each pair reads and
        /// writes the same key.
        /// </summary>
        private const string uuid_key = "uuid";
        private const string auth_key = "auth";

        public static string old_uuid
        {
            get => GameSettings.getString(uuid_key);
            set => GameSettings.setString(uuid_key, value);
        }

        public static string old_auth
        {
            get => GameSettings.getString(auth_key);
            set => GameSettings.setString(auth_key, value);
        }

        /// <summary>
        /// Maps slots 1 to 8 onto the emote_slot_N properties. Any other slot, such as 0 or 9,
        /// returns -1, the same value an unset slot returns, so a caller cannot tell an
        /// out-of-range slot from an empty one.
        /// </summary>
        public static int get_emote(int slot)
        {
            switch (slot)
            {
                case 1:
                    return emote_slot_1;
                case 2:
                    return emote_slot_2;
                case 3:
                    return emote_slot_3;
                case 4:
                    return emote_slot_4;
                case 5:
                    return emote_slot_5;
                case 6:
                    return emote_slot_6;
                case 7:
                    return emote_slot_7;
                case 8:
                    return emote_slot_8;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// The counterpart of get_emote. A slot outside 1 to 8 matches no case and the call does
        /// nothing, and type is stored as given without any check.
        /// </summary>
        public static void set_emote(int slot, int type)
        {
            switch (slot)
            {
                case 1:
                    emote_slot_1 = type;
                    break;
                case 2:
                    emote_slot_2 = type;
                    break;
                case 3:
                    emote_slot_3 = type;
                    break;
                case 4:
                    emote_slot_4 = type;
                    break;
                case 5:
                    emote_slot_5 = type;
                    break;
                case 6:
                    emote_slot_6 = type;
                    break;
                case 7:
                    emote_slot_7 = type;
                    break;
                case 8:
                    emote_slot_8 = type;
                    break;
            }
        }

        /// <summary>
        /// Each of the eight slots has its own key and a fallback of -1; get_emote and set_emote
        /// reach them only through slot numbers 1 to 8.
        /// </summary>
        public static int emote_slot_1
        {
            get => GameSettings.getInt("emote_slot_1", -1);
            set => GameSettings.setInt("emote_slot_1", value);
        }

        public static int emote_slot_2
        {
            get => GameSettings.getInt("emote_slot_2", -1);
            set => GameSettings.setInt("emote_slot_2", value);
        }

        public static int emote_slot_3
        {
            get => GameSettings.getInt("emote_slot_3", -1);
            set => GameSettings.setInt("emote_slot_3", value);
        }

        public static int emote_slot_4
        {
            get => GameSettings.getInt("emote_slot_4", -1);
            set => GameSettings.setInt("emote_slot_4", value);
        }

        public static int emote_slot_5
        {
            get => GameSettings.getInt("emote_slot_5", -1);
            set => GameSettings.setInt("emote_slot_5", value);
        }

        public static int emote_slot_6
        {
            get => GameSettings.getInt("emote_slot_6", -1);
            set => GameSettings.setInt("emote_slot_6", value);
        }

        public static int emote_slot_7
        {
            get => GameSettings.getInt("emote_slot_7", -1);
            set => GameSettings.setInt("emote_slot_7", value);
        }

        public static int emote_slot_8
        {
            get => GameSettings.getInt("emote_slot_8", -1);
            set => GameSettings.setInt("emote_slot_8", value);
        }

        /// <summary>
        /// A separate key from draw_trade_request, with its own fallback of true.
        /// </summary>
        public static bool show_trade_requests
        {
            get => GameSettings.getBool("show_trade_requests", true);
            set => GameSettings.setBool("show_trade_requests", value);
        }

        /// <summary>
        /// Stays null until the first MutePlayer, UnmutePlayer or IsPlayerMuted call, and each of
        /// those loads it through InitMuted first. After that it is the working copy, and
        /// FlushMuted writes it back.
        /// </summary>
        private static HashSet<long> _mutedPlayers;

        /// <summary>
        /// Reads the stored list, for example "12,34", splits it on commas and parses each part as
        /// a long, giving {12, 34}. A null, empty or whitespace value gives an empty set. Repeated
        /// ids collapse into one, and any part that is not a number, including the empty part in
        /// "12,,34", makes long.Parse throw.
        /// </summary>
        private static void InitMuted()
        {
            var data = GameSettings.getString("muted_players");
            if (string.IsNullOrWhiteSpace(data))
            {
                _mutedPlayers = new HashSet<long>();
            }
            else
            {
                _mutedPlayers = new HashSet<long>(data.Split(',').Select(long.Parse));
            }
        }

        /// <summary>
        /// Does nothing if the set was never loaded. For {12, 34} the loop builds "12,34,", and
        /// Trim(',') removes the trailing comma to give "12,34". An empty set writes "", which
        /// InitMuted reads back as empty. The ids come out in HashSet enumeration order, then
        /// GameSettings.Flush is called.
        /// </summary>
        private static void FlushMuted()
        {
            if (_mutedPlayers == null) return;
            var newValue = "";
            foreach (var id in _mutedPlayers)
            {
                newValue += $"{id},";
            }

            GameSettings.setString("muted_players", newValue.Trim(','));
            GameSettings.Flush();
        }

        /// <summary>
        /// Add returns false for an id that is already muted, so muting twice causes no second
        /// write or Flush.
        /// </summary>
        public static void MutePlayer(long id)
        {
            if (_mutedPlayers == null) InitMuted();
            var changed = _mutedPlayers.Add(id);
            if (changed) FlushMuted();
        }

        /// <summary>
        /// Remove returns false for an id that is not in the set, so unmuting an unknown id writes
        /// nothing.
        /// </summary>
        public static void UnmutePlayer(long id)
        {
            if (_mutedPlayers == null) InitMuted();
            var changed = _mutedPlayers.Remove(id);
            if (changed) FlushMuted();
        }

        /// <summary>
        /// Loads the set on first use but never writes, so a lookup costs no Flush.
        /// </summary>
        public static bool IsPlayerMuted(long id)
        {
            if (_mutedPlayers == null) InitMuted();
            return _mutedPlayers.Contains(id);
        }

        /// <summary>
        /// Caches one Option per Options member and one InputOption per InputOptions member. They
        /// are filled either in full by LoadOptions and LoadInputOptions or one entry at a time by
        /// the LoadOption overloads, and later lookups return the same object.
        /// </summary>
        private static readonly Dictionary<Options, Option> _options = new Dictionary<Options, Option>();
        private static readonly Dictionary<InputOptions, InputOption> _inputOptions = new Dictionary<InputOptions, InputOption>();

        /// <summary>
        /// Replaces every entry with a new Option built from GetDefaultOptionValue. Option objects
        /// handed out earlier are no longer the ones in the dictionary, so later LoadOption calls
        /// return the new objects.
        /// </summary>
        public static void LoadOptions()
        {
            var values = (Options[])Enum.GetValues(typeof(Options));
            foreach (var option in values)
            {
                _options[option] = new Option(option, GetDefaultOptionValue(option));
            }
        }

        /// <summary>
        /// Returns the cached Option if there is one; otherwise it builds one from the default
        /// table and stores it, so every later call for the same member returns that object.
        /// </summary>
        public static Option LoadOption(Options option)
        {
            if (_options.TryGetValue(option, out var op)) return op;
            var newOption = new Option(option, GetDefaultOptionValue(option));
            _options[option] = newOption;
            return newOption;
        }

        /// <summary>
        /// Works the same way as LoadInputOption below: it returns the cached InputOption or
        /// creates, stores and returns one built from GetDefaultKeyData.
        /// </summary>
        public static InputOption LoadOption(InputOptions option)
        {
            if (_inputOptions.TryGetValue(option, out var op)) return op;
            var newOption = new InputOption(option, GetDefaultKeyData(option));
            _inputOptions[option] = newOption;
            return newOption;
        }

        /// <summary>
        /// Returns boxed defaults of mixed types: float for scales and volumes, bool for switches,
        /// int for DefaultCameraAngle, MouseCursor and the UI offsets, and strings for
        /// FullScreenType and the quick messages. Any member with no case here falls through to
        /// null. FastGraphics and RenderResolution depend on DarzaWindow.IsMobile, so their
        /// defaults differ by platform.
        /// </summary>
        private static object GetDefaultOptionValue(Options option)
        {
            switch (option)
            {
                case Options.ButtonSize:
                    return 0.5f;
                case Options.DrawShadows:
                    return true;
                case Options.DrawTileBlend:
                    return true;
                case Options.DrawAllyBullets:
                    return true;
                case Options.DrawJoysticks:
                    return true;
                case Options.DrawGuidance:
                    return true;
                case Options.UiSize:
                    return 0.5f;
                case Options.DefaultCameraAngle:
                    return 0;
                case Options.VSync:
                    return true;
                case Options.MusicVolume:
                    return 0.5f;
                case Options.SFXVolume:
                    return 0.5f;
                case Options.WeaponSFXVolume:
                    return 0.25f;
                case Options.FixedFPS:
                    return 60f;
                case Options.BackgroundFPS:
                    return 60f;
                case Options.CapFPS:
                    return false;
                case Options.MiniMapScale:
                    return 1f;
                case Options.AutoScaleWorld:
                    return false;
                case Options.WorldScale:
                    return 100f;
                case Options.HidePlayers:
                    return false;
                case Options.HiddenOpacity:
                    return 0.2f;
                case Options.AllyProjectileOpacity:
                    return 1f;
                case Options.Outline:
                    return true;
                case Options.Glow:
                    return true;
                case Options.GlowDistance:
                    return 5f;
                case Options.MouseCursor:
                    return 0;
                case Options.FullScreen:
                    return true;
                case Options.FullScreenType:
                    return "Windowed";
                case Options.JoystickScale:
                    return 1f;
                case Options.UIOffsetRight:
                    return 50;
                case Options.UIOffsetLeft:
                    return 50;
                case Options.NexusOnInterruption:
                    return true;
                case Options.CloseMenusOnDamage:
                    return false;
                case Options.ShowTradeRequests:
                    return true;
                case Options.ShowAllyTexts:
                    return true;
                case Options.ShowAllyDamage:
                    return true;
                case Options.ChatScale:
                    return 1f;
                case Options.DrawChatBoxes:
                    return true;
                case Options.DrawPublicChat:
                    return true;
                case Options.DrawGuildChat:
                    return true;
                case Options.DrawPrivateChat:
                    return true;
                case Options.CensorChat:
                    return true;
                case Options.QuickMessage1:
                    return "/g ";
                case Options.QuickMessage2:
                    return "/tp ";
                case Options.QuickMessage3:
                    return "Heal Please";
                case Options.QuickMessage4:
                    return "Thanks";
                case Options.DisplayDebugData:
                    return false;
                case Options.ShowBiomeDisplays:
                    return true;
                case Options.ScrollSensitivity:
                    return 1f;
                case Options.GlowStrength:
                    return 1f;
                case Options.FastGraphics:
                    return DarzaWindow.IsMobile;
                case Options.CameraSensitivity:
                    return 1f;
                case Options.RenderResolution:
                    return DarzaWindow.IsMobile ? 0.75f : 1f;
                case Options.ShowHitEffect:
                    return true;
                case Options.ShowSplashEffect:
                    return true;
                case Options.ShowWeather:
                    return true;
                case Options.MuteGame:
                    return false;
                case Options.DrawObjectNames:
                    return true;
                case Options.OutlineCorners:
                    return false;
                case Options.VignetteStrength:
                    return 1f;
                case Options.SmoothPopin:
                    return true;
                case Options.DrawQuestArrow:
                    return true;
                case Options.QuestArrowScale:
                    return 1f;
            }

            return null;
        }

        /// <summary>
        /// Like LoadOptions, this rebuilds every entry from GetDefaultKeyData, replacing any
        /// InputOption objects cached before.
        /// </summary>
        public static void LoadInputOptions()
        {
            var values = (InputOptions[])Enum.GetValues(typeof(InputOptions));
            foreach (var option in values)
            {
                _inputOptions[option] = new InputOption(option, GetDefaultKeyData(option));
            }
        }

        /// <summary>
        /// Gives the label shown for an action, which is also used to name the other action in the
        /// override alert of SetInputOption. Nexus is labelled "Escape", and any member without a
        /// case gets the fixed fallback string.
        /// </summary>
        public static string GetOptionName(InputOptions option)
        {
            switch (option)
            {
                case InputOptions.WalkUp:
                    return "Up";
                case InputOptions.WalkDown:
                    return "Down";
                case InputOptions.WalkLeft:
                    return "Left";
                case InputOptions.WalkRight:
                    return "Right";
                case InputOptions.UseSlot1:
                    return "Use Slot 1";
                case InputOptions.UseSlot2:
                    return "Use Slot 2";
                case InputOptions.UseSlot3:
                    return "Use Slot 3";
                case InputOptions.UseSlot4:
                    return "Use Slot 4";
                case InputOptions.UseSlot5:
                    return "Use Slot 5";
                case InputOptions.UseSlot6:
                    return "Use Slot 6";
                case InputOptions.UseSlot7:
                    return "Use Slot 7";
                case InputOptions.UseSlot8:
                    return "Use Slot 8";
                case InputOptions.OffsetCamera:
                    return "Offset Camera";
                case InputOptions.ResetCamera:
                    return "Reset Camera Angle";
                case InputOptions.RotateLeft:
                    return "Rotate Left";
                case InputOptions.RotateRight:
                    return "Rotate Right";
                case InputOptions.Nexus:
                    return "Escape";
                case InputOptions.ShowOptions:
                    return "Show Options";
                case InputOptions.AutoFire:
                    return "Auto Fire";
                case InputOptions.UseAbility:
                    return "Use Ability";
                case InputOptions.ToggleBackpack:
                    return "Toggle Backpack";
                case InputOptions.UseHealthPotion:
                    return "Use Health Potion";
                case InputOptions.ToggleHidePlayers:
                    return "Toggle Hide Players";
                case InputOptions.HideInventory:
                    return "Toggle Inventory";
                case InputOptions.WorldScaleZoom:
                    return "Scale World";
                case InputOptions.Activate:
                    return "Interact";
                case InputOptions.ShowLootContent:
                    return "Show Loot Content";
                case InputOptions.StartChat:
                    return "Start Chat";
                case InputOptions.StartCommand:
                    return "Start Command";
                case InputOptions.StartReply:
                    return "Start Reply";
                case InputOptions.StartGuild:
                    return "Start Guild Chat";
                case InputOptions.EmoteWheel:
                    return "Open Emote Wheel";
                default:
                    return "REEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEEE";
            }
        }

        /// <summary>
        /// A saved binding that starts with "m_" is passed to HotKey.GetText as a string. Anything
        /// else is parsed as the int value of an XNA Keys member, so "87" becomes Keys.W. A value
        /// without the prefix that is not a number makes int.Parse throw.
        /// </summary>
        public static string GetInputOptionText(string value)
        {
            string text;
            if (value.StartsWith("m_"))
                text = HotKey.GetText(value);
            else
                text = HotKey.GetText((Keys)int.Parse(value));
            return text;
        }

        /// <summary>
        /// The same lookup-or-create as LoadOption(InputOptions). Both fill _inputOptions the same
        /// way, so either can be used.
        /// </summary>
        public static InputOption LoadInputOption(InputOptions option)
        {
            if (_inputOptions.TryGetValue(option, out var op)) return op;
            var newOption = new InputOption(option, GetDefaultKeyData(option));
            _inputOptions[option] = newOption;
            return newOption;
        }

        /// <summary>
        /// Binds data to option. If another action already has the same saved value, the change is
        /// put off until the user answers an alert, and callback runs only after that answer. When
        /// there is no conflict, the binding and callback happen before the method returns.
        /// </summary>
        public static void SetInputOption(InputOptions option, InputOption.KeyData data, string optionName,
            Action callback)
        {
            // Remove the value from another option if it exists
            var saveValue = data.SaveValue;
            // Loops over a copy of the values, so entries the alert's callback adds to
            // _inputOptions do not change the collection being looped over.
            var values = _inputOptions.Values.ToArray();
            foreach (var input in values)
            {
                var value = input.GetData();
                // Skips actions whose saved value differs, and also skips the action being
                // rebound, so giving an action the key it already has raises no alert.
                if (string.Equals(saveValue, value) == false || input.Option == option) continue;
                var name = GetOptionName(input.Option);
                string keyText;
                // Decodes the clashing key for display by the same "m_" prefix rule as
                // GetInputOptionText.
                if (value.StartsWith("m_"))
                    keyText = HotKey.GetText(value);
                else
                    keyText = HotKey.GetText((Keys)int.Parse(value));
                // Only the first clashing action found is handled, because the method returns
                // right after showing the alert. The lambda captures input, option, data and
                // callback, and it runs later when the user picks a button.
                Alert.PresentOverrideKey(DarzaWindow.CurrentScene, keyText, name, index =>
                {
                    // Index 2 leaves both bindings as they were and only runs callback. Index 0
                    // first clears the other action to Keys.None and then binds. Any other index
                    // skips the clearing but still binds, so both actions end up with the key.
                    switch (index)
                    {
                        // No
                        case 2:
                            callback.Invoke();
                            return;
                        // Yes
                        case 0:
                            input.SetData(new InputOption.KeyData(Keys.None));
                            break;
                    }

                    // The target action may never have been loaded, so it is created from its
                    // default and then overwritten with data before being stored; otherwise the
                    // cached object is updated.
                    if (_inputOptions.TryGetValue(option, out var op1) == false)
                    {
                        var newOption = new InputOption(option, GetDefaultKeyData(option));
                        newOption.SetData(data);
                        _inputOptions[option] = newOption;
                        callback.Invoke();
                        return;
                    }

                    // Regardless, we still need to overwrite this option entirely
                    op1.SetData(data);
                    callback.Invoke();
                });
                // Returning here stops the loop and skips the direct binding below; the alert's
                // callback does that work instead.
                return;
            }

            // Reached only when no other action holds the key; it uses the same
            // create-or-overwrite steps as the alert path, then runs callback at once.
            if (_inputOptions.TryGetValue(option, out var op2) == false)
            {
                var newOption = new InputOption(option, GetDefaultKeyData(option));
                newOption.SetData(data);
                _inputOptions[option] = newOption;
                callback.Invoke();
                return;
            }

            // Regardless, we still need to overwrite this option entirely
            op2.SetData(data);
            callback.Invoke();
        }

        /// <summary>
        /// Gives the built-in key for each action. WorldScaleZoom and ShowLootContent both default
        /// to LeftControl, so rebinding either to LeftControl through SetInputOption finds the
        /// other as a clash. Any member without a case, such as UseHealthPotion, starts bound to
        /// Keys.None.
        /// </summary>
        private static InputOption.KeyData GetDefaultKeyData(InputOptions option)
        {
            switch (option)
            {
                case InputOptions.WalkUp:
                    return new InputOption.KeyData(Keys.W);
                case InputOptions.WalkDown:
                    return new InputOption.KeyData(Keys.S);
                case InputOptions.WalkLeft:
                    return new InputOption.KeyData(Keys.A);
                case InputOptions.WalkRight:
                    return new InputOption.KeyData(Keys.D);
                case InputOptions.RotateLeft:
                    return new InputOption.KeyData(Keys.Q);
                case InputOptions.RotateRight:
                    return new InputOption.KeyData(Keys.E);
                case InputOptions.ResetCamera:
                    return new InputOption.KeyData(Keys.Z);
                case InputOptions.OffsetCamera:
                    return new InputOption.KeyData(Keys.F);
                case InputOptions.WorldScaleZoom:
                    return new InputOption.KeyData(Keys.LeftControl);
                case InputOptions.EmoteWheel:
                    return new InputOption.KeyData(Keys.T);
                case InputOptions.Nexus:
                    return new InputOption.KeyData(Keys.R);
                case InputOptions.ShowOptions:
                    return new InputOption.KeyData(Keys.O);
                case InputOptions.AutoFire:
                    return new InputOption.KeyData(Keys.I);
                case InputOptions.UseAbility:
                    return new InputOption.KeyData(Keys.Space);
                case InputOptions.ToggleBackpack:
                    return new InputOption.KeyData(Keys.B);
                case InputOptions.ToggleHidePlayers:
                    return new InputOption.KeyData(Keys.C);
                case InputOptions.HideInventory:
                    return new InputOption.KeyData(Keys.V);
                case InputOptions.Activate:
                    return new InputOption.KeyData(Keys.G);
                case InputOptions.UseSlot1:
                    return new InputOption.KeyData(Keys.D1);
                case InputOptions.UseSlot2:
                    return new InputOption.KeyData(Keys.D2);
                case InputOptions.UseSlot3:
                    return new InputOption.KeyData(Keys.D3);
                case InputOptions.UseSlot4:
                    return new InputOption.KeyData(Keys.D4);
                case InputOptions.UseSlot5:
                    return new InputOption.KeyData(Keys.D5);
                case InputOptions.UseSlot6:
                    return new InputOption.KeyData(Keys.D6);
                case InputOptions.UseSlot7:
                    return new InputOption.KeyData(Keys.D7);
                case InputOptions.UseSlot8:
                    return new InputOption.KeyData(Keys.D8);
                case InputOptions.StartChat:
                    return new InputOption.KeyData(Keys.Enter);
                case InputOptions.StartCommand:
                    return new InputOption.KeyData(Keys.OemQuestion);
                case InputOptions.StartReply:
                    return new InputOption.KeyData(Keys.Tab);
                case InputOptions.StartGuild:
                    return new InputOption.KeyData(Keys.OemPeriod);
                case InputOptions.ShowLootContent:
                    return new InputOption.KeyData(Keys.LeftControl);
            }

            return new InputOption.KeyData(Keys.None);
        }
    }
}
