/*
 * Holds World's option state. LoadOptions fills the option fields from Prefs, while static fields
 * keep camera-transition timing, a forced angle, a packet flag and a list of NPC names, shared by
 * every World since they are static.
 */
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using System.Net.Http;
using System.Collections.Concurrent;
using FensaLia.Data;
using JalbeVia.Networking;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using System.Security.Cryptography;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Game.UI.Desktop;
using RestSharp;
using FensaLia.Darza.Game.UI;
using JalbeVia.Data;

namespace FensaLia.Darza.Game
{
    public partial class World : Node
    {
        public static float Camera_Offset_Amount = 2.5f;

        /// <summary>
        /// Reads each stored option into its matching World field, one LoadOption call per Options
        /// key. Only the camera offset comes straight from a Prefs field instead of through
        /// LoadOption.
        /// </summary>
        private void LoadOptions()
        {
            CameraOffset = Prefs.camera_offset;
            _nexusInterruption = Prefs.LoadOption(Options.NexusOnInterruption);
            _drawShadows = Prefs.LoadOption(Options.DrawShadows);
            _drawAllyBullets = Prefs.LoadOption(Options.DrawAllyBullets);
            _defaultCameraAngle = Prefs.LoadOption(Options.DefaultCameraAngle);
            _vsync = Prefs.LoadOption(Options.VSync);
            _musicVolume = Prefs.LoadOption(Options.MusicVolume);
            _sfxVolume = Prefs.LoadOption(Options.SFXVolume);
            _weaponVolume = Prefs.LoadOption(Options.WeaponSFXVolume);
            _fixedFps = Prefs.LoadOption(Options.FixedFPS);
            _capFps = Prefs.LoadOption(Options.CapFPS);
            _hidePlayers = Prefs.LoadOption(Options.HidePlayers);
            _hiddenOpacity = Prefs.LoadOption(Options.HiddenOpacity);
            _allyProjectileOpacity = Prefs.LoadOption(Options.AllyProjectileOpacity);
            _showOutline = Prefs.LoadOption(Options.Outline);
            _showGlow = Prefs.LoadOption(Options.Glow);
            _glowStrength = Prefs.LoadOption(Options.GlowStrength);
            _setCursor = Prefs.LoadOption(Options.MouseCursor);
            _setFullscreen = Prefs.LoadOption(Options.FullScreenType);
            _setBackgroundFps = Prefs.LoadOption(Options.BackgroundFPS);
            _cameraSensitivity = Prefs.LoadOption(Options.CameraSensitivity);
            _censorChat = Prefs.LoadOption(Options.CensorChat);
            _renderResolution = Prefs.LoadOption(Options.RenderResolution);
            _showHitEffects = Prefs.LoadOption(Options.ShowHitEffect);
            _showSplashEffects = Prefs.LoadOption(Options.ShowSplashEffect);
            _showWeather = Prefs.LoadOption(Options.ShowWeather);
            _uiOffsetRight = Prefs.LoadOption(Options.UIOffsetRight);
            _uiOffsetLeft = Prefs.LoadOption(Options.UIOffsetLeft);
            _drawChatBox = Prefs.LoadOption(Options.DrawChatBoxes);
            _showTradeRequests = Prefs.LoadOption(Options.ShowTradeRequests);
            _muteGame = Prefs.LoadOption(Options.MuteGame);
            _autoScaleWorld = Prefs.LoadOption(Options.AutoScaleWorld);
            _worldScale = Prefs.LoadOption(Options.WorldScale);
            _drawObjectNames = Prefs.LoadOption(Options.DrawObjectNames);
            _outlineCorners = Prefs.LoadOption(Options.OutlineCorners);
            _smoothPopin = Prefs.LoadOption(Options.SmoothPopin);
            _drawQuestArrow = Prefs.LoadOption(Options.DrawQuestArrow);
            _questArrowScale = Prefs.LoadOption(Options.QuestArrowScale);
            _closeMenusOnDamage = Prefs.LoadOption(Options.CloseMenusOnDamage);
        }

        /// <summary>
        /// Starts at -1, as does CurrentCameraAngle below.
        /// </summary>
        public static float ForceAngle = -1;
        /// <summary>
        /// The base transition time and its current value both start at 0.4 s; being static,
        /// changes to either are seen by every World.
        /// </summary>
        public static float CameraTransitionTime = 0.4f;
        public static float CurrentCameraTransitionTime = 0.4f;
        public static float FadeBuffer = 0;
        public static float CurrentCameraAngle = -1;
        public static bool SendPacket = true;

        /// <summary>
        /// readonly only stops the array reference from being replaced; its entries can still be
        /// changed in place.
        /// </summary>
        public static readonly string[] WhiteListed_NPCs = new[]
            {
                "Oyun, the Mystical",
                "Lee, the Crafter",
                "Chad, the Frog",
                "Storyteller",
                "Semreh, the Curator",
                "Elusive Tradesman",
                "Gee, the Gem Pounder"
           };

    }
}
