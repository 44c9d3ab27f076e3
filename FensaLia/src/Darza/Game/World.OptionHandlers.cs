/*
 * Reacts to option changes and world events on the client-side game world. OnRemoveFromScene tears
 * the world down: it clears its objects, unsubscribes every option handler and, when networking is
 * allowed, drops the static Shared reference and the packet handlers. The remaining methods are
 * called from elsewhere to show death, world, biome and essence banners, look up players and guild
 * membership, and queue work through RunOnMainThread. The Settings region holds the OnValueChanged
 * callbacks, which unbox the new value, usually copy it into Prefs and either apply it at once or
 * raise a dirty flag such as _scaleChanged.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.ParticleSystems.Weather;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

namespace FensaLia.Darza.Game
{
    public partial class World : Node
    {
        protected override void OnRemoveFromScene(Scene scene)
        {
            // Base teardown runs first; the world's own objects and subscriptions are released
            // after it.
            base.OnRemoveFromScene(scene);

            this.RemoveAllObjectsFromWorld();

            // Each handler must be removed with the same method it was added with; an option that
            // kept the delegate would keep this World reachable and keep calling into it after it
            // left the scene.
            _drawShadows.OnValueChanged -= this.DrawShadowsChanged;
            _defaultCameraAngle.OnValueChanged -= this.DefaultCameraAngleChanged;
            _vsync.OnValueChanged -= this.VSyncChanged;
            _musicVolume.OnValueChanged -= this.MusicVolumeChanged;
            _sfxVolume.OnValueChanged -= this.SFXVolumeChanged;
            _weaponVolume.OnValueChanged -= this.WeaponSFXVolumeChanged;
            _fixedFps.OnValueChanged -= this.FixedFPSChanged;
            _capFps.OnValueChanged -= this.CapFPSChanged;
            _hidePlayers.OnValueChanged -= this.HidePlayersChanged;
            _hiddenOpacity.OnValueChanged -= this.HiddenOpacityChanged;
            _showOutline.OnValueChanged -= this.ShowOutlineChanged;
            _showGlow.OnValueChanged -= this.ShowGlowChanged;
            _glowStrength.OnValueChanged -= this.GlowStrengthChanged;
            _setCursor.OnValueChanged -= this.SetCursorChanged;
            _autoScaleWorld.OnValueChanged -= this.AutoScaleWorldChanged;
            _worldScale.OnValueChanged -= this.WorldScaleChanged;
            _setFullscreen.OnValueChanged -= this.FullScreenChanged;
            _setBackgroundFps.OnValueChanged -= this.BackgroundFPSChanged;
            _cameraSensitivity.OnValueChanged -= this.CameraSensitivityChanged;
            _censorChat.OnValueChanged -= this.CensorChatChanged;
            _renderResolution.OnValueChanged -= this.RenderResolutionChanged;
            _showHitEffects.OnValueChanged -= this.ShowHitEffectsChanged;
            _showSplashEffects.OnValueChanged -= this.ShowSplashEffectsChanged;
            _showWeather.OnValueChanged -= this.ShowWeatherChanged;
            _uiOffsetRight.OnValueChanged -= this.UiOffsetRightChanged;
            _uiOffsetLeft.OnValueChanged -= this.UiOffsetLeftChanged;
            _drawChatBox.OnValueChanged -= this.DrawChatBoxChanged;
            _showTradeRequests.OnValueChanged -= this.ShowTradeRequestsChanged;
            _muteGame.OnValueChanged -= this.MuteGameChanged;
            _drawObjectNames.OnValueChanged -= this.DrawObjectNamesChanged;
            _outlineCorners.OnValueChanged -= this.OutlineCornersChanged;
            _smoothPopin.OnValueChanged -= this.SmoothPopinChanged;
            _drawQuestArrow.OnValueChanged -= this.DrawQuestArrowChanged;
            _questArrowScale.OnValueChanged -= this.QuestArrowScaleChanged;
            _closeMenusOnDamage.OnValueChanged -= this.CloseMenusOnDamageChanged;

            // Without networking, no packet handlers or Shared reference are cleared, so the
            // method ends after the option handlers are detached.
            if (!_allowNetworking) return;

            // Clearing the static reference makes SameGuild return false until another world sets
            // it.
            Shared = null;
            this.RemoveQueueHandlers();
            Networking.Client.RemoveHandler(GmPacketType.MAP_INFO, this.HandleMapInfo);
            Networking.Client.RemoveHandler(GmPacketType.TILES_UPDATE, this.HandleTiles);
            Networking.Client.RemoveHandler(GmPacketType.UPDATE, this.HandleUpdate);
            Networking.Client.RemoveHandler(GmPacketType.MESSAGE_PACKET, this.HandleChats);
            Networking.Client.RemoveHandler(GmPacketType.HEALTH, this.HandleHealthUpdate);
            Networking.Client.RemoveHandler(GmPacketType.SWAP_ACK, this.HandleSwapAck);
            Networking.Client.RemoveHandler(GmPacketType.PROJECTILE_ACTION, this.HandleProjectiles);
            Networking.Client.RemoveHandler(GmPacketType.CHALLENGE, this.HandleChallengeUpdated);
            Networking.Client.RemoveHandler(GmPacketType.TRADE, this.HandleTradeRequest);
            Networking.Client.RemoveHandler(GmPacketType.TRADE_START, this.HandleTradeStart);
            Networking.Client.RemoveHandler(GmPacketType.TRADE_UPDATE, this.HandleTradeChanged);
            Networking.Client.RemoveHandler(GmPacketType.TRADE_FINISH, this.HandleTradeFinished);
            Networking.Client.RemoveHandler(GmPacketType.TRADE_ITEMS, this.HandleTradeItems);
            Networking.Client.RemoveHandler(GmPacketType.USE_ITEM_ACK, this.HandleUseItemAck);
            Networking.Client.RemoveHandler(GmPacketType.PLAY_EFFECT, this.HandlePlayEffect);
            Networking.Client.RemoveHandler(GmPacketType.GOTO, this.HandleGoto);
            Networking.Client.RemoveHandler(GmPacketType.QUEST_STATUS, this.HandleQuest);
            Networking.Client.RemoveHandler(GmPacketType.MESSAGE, this.HandleMessage);
            Networking.Client.RemoveHandler(GmPacketType.MESSAGES, this.HandleMessages);
            Networking.Client.RemoveHandler(GmPacketType.RECONNECT, this.HandleReconnect);
            Networking.Client.RemoveHandler(GmPacketType.UNLOCKED_CLASS, this.HandleUnlockedClass);
            Networking.Client.RemoveHandler(GmPacketType.DEATH, this.HandleDeath);
            Networking.Client.RemoveHandler(GmPacketType.BIOME_DISPLAY, this.HandleBiomeDisplay);
            Networking.Client.RemoveHandler(GmPacketType.UPDATE_ESSENCES, this.HandleUpdateEssences);
            Networking.Client.RemoveHandler(GmPacketType.ESSENCE_DISCOVER, this.HandleDiscoverEssence);
            Networking.Client.RemoveHandler(GmPacketType.FAILURE, this.HandleFailure);
            Networking.Client.RemoveHandler(GmPacketType.CHECK_PING_ACK, this.HandleCheckPingAck);
            Networking.Client.RemoveHandler(GmPacketType.SET_MUSIC, this.HandleSetMusic);
            Networking.Client.RemoveHandler(GmPacketType.SET_GAME_TIME, this.HandleSetGameTime);
            Networking.Client.RemoveHandler(GmPacketType.UPDATE_ATTAINMENT_SAVE_DATA, this.HandleUpdateAttainmentSaveData);
            Networking.Client.RemoveHandler(GmPacketType.MOVE_TOWARD, this.HandleMoveToward);
            Networking.Client.RemoveHandler(GmPacketType.CLAIM_REWARD_RESULT, this.HandleClaimRewardResult);
            Networking.Client.RemoveHandler(GmPacketType.SET_ACTION_TIMER, this.HandleActionTimer);
            Networking.Client.RemoveHandler(GmPacketType.CANCEL_ACTION_TIMER, this.HandleCancelActionTimer);
            Networking.Client.RemoveHandler(GmPacketType.TELL_CAMERA_TARGET, this.HandleCameraTarget);
            Networking.Client.RemoveHandler(GmPacketType.MANIPULATE_TARGET, this.HandleManipulateTarget);
            Networking.Client.RemoveHandler(GmPacketType.TELL_SFX, this.HandlePlaySfx);
            Networking.Client.RemoveHandler(GmPacketType.TELL_WORLD_POPUP, this.HandleWorldPopup);
            Networking.Client.RemoveHandler(GmPacketType.UPDATE_EMOTE, this.HandleUpdateEmotes);
            Networking.Client.RemoveHandler(GmPacketType.ADD_LIGHT, this.HandleAddLight);
            Networking.Client.RemoveHandler(GmPacketType.REMOVE_LIGHT, this.HandleRemoveLight);
            Networking.Client.RemoveHandler(GmPacketType.SHOCKWAVE, this.HandleShockwave);
            Networking.Client.RemoveHandler(GmPacketType.START_REFORGE, this.HandleStartReforge);
            Networking.Client.RemoveHandler(GmPacketType.CLOSE_REFORGE, this.HandleCloseReforge);
            Networking.Client.RemoveHandler(GmPacketType.SET_Z_HEIGHT, this.HandleSetZHeight);
            Networking.Client.RemoveHandler(GmPacketType.UPDATE_INSTANCE_GAUGES, this.HandleUpdateInstanceGauges);
            Networking.Client.RemoveHandler(GmPacketType.REMOVE_INSTANCE_GAUGES, this.HandleRemoveInstanceGauges);
            Networking.Client.RemoveHandler(GmPacketType.REMOVE_CAMERA_TARGET, this.HandleRemoveCameraTarget);
            Networking.Client.RemoveHandler(GmPacketType.UPDATE_TETHER, this.HandleUpdateTether);
            Networking.Client.RemoveHandler(GmPacketType.REMOVE_TETHER, this.HandleRemoveTether);
            Networking.Client.RemoveHandler(GmPacketType.DAILY_GOLD, this.HandleDailyGold);
            Networking.Client.RemoveHandler(GmPacketType.UPDATE_DAILY_GOLD, this.HandleUpdateDailyGold);
            Networking.Client.RemoveHandler(GmPacketType.UPDATED_TITLES_UNLOCKED, this.HandleTitlesUnlocked);
            Networking.Client.RemoveHandler(GmPacketType.GET_TITLE_ACK, this.HandleSetTitleAck);
            Networking.Client.RemoveHandler(GmPacketType.BUY_ITEM_ACK, this.HandleBuyItemAck);
            Networking.Client.RemoveHandler(GmPacketType.ATTAINMENTS_INFO, this.HandleAttainment);
        }

        /// <summary>
        /// Only appends the action to _mainThreadActions; nothing runs here, and each action later
        /// receives this World as its argument.
        /// </summary>
        public void RunOnMainThread(Action<World> action)
        {
            _mainThreadActions.Add(action);
        }

        /// <summary>
        /// Sends an escape packet to the server only when the _nexusInterruption option reads true;
        /// otherwise an interruption is ignored.
        /// </summary>
        public void AppInterrupted()
        {
            if(!_nexusInterruption.GetValue<bool>()) return;

            Networking.Client.SendPacket(new GmEscape());
        }

        /// <summary>
        /// Stores the death packet and zeroes health and mana before building the menu, so any UI
        /// reading the player sees a dead state. The menu goes on layer 30 of the scene UI and is
        /// built from the player's display type and both masks.
        /// </summary>
        private void PlayerDied(GmDeath death)
        {
            PlayerDead = true;
            _deathInfo = death;

            Player.Health = 0;
            Player.Mana = 0;

            DeathMenu deathMenu = new DeathMenu(Scene.Size, death, Player.DisplayType, Player.Mask1, Player.Mask2);
            deathMenu.Layer = 30;
            Scene.UI.AddChild(deathMenu);

            SoundManager.PlaySfx(SoundEffects.playerDeath);
            SoundManager.Play("Death", true);
        }

        /// <summary>
        /// Fades out any current world or biome banner first, so at most one world banner is
        /// tracked. RemoveWorldDisplay is handed to the new display as its callback, so it can
        /// clear itself through the same path.
        /// </summary>
        public void NewWorldDisplay(string name, string levels, string quote)
        {
            RemoveWorldDisplay();
            RemoveBiomeDisplay();

            WorldDisplay display = new WorldDisplay(Scene, name, levels, quote, RemoveWorldDisplay);
            _currentWorldDisplay = display;
            Scene.UI.AddChild(_currentWorldDisplay);
        }

        /// <summary>
        /// Clears the popup, world and biome banners before adding the popup, so a popup replaces
        /// all three.
        /// </summary>
        public void NewWorldPopupDisplay(string name)
        {
            RemoveWorldPopupDisplay();
            RemoveWorldDisplay();
            RemoveBiomeDisplay();

            WorldPopup display = new WorldPopup(Scene, name);
            _currentWorldPopupDisplay = display;
            Scene.UI.AddChild(_currentWorldPopupDisplay);
        }

        /// <summary>
        /// Weather is decided before the throttle check, so it follows every biome report even when
        /// no banner is shown.
        /// </summary>
        public void NewBiomeDisplay(string biome, string levels)
        {
            // Snow is created only when no weather system exists yet; entering the second snowy
            // biome from the first keeps the same instance. Any other biome drops the weather
            // system.
            if (biome == "The Frozen North" || biome == "Snowy Village")
            {
                if (WeatherSystem == null)
                {
                    SnowWeather weather;
                    WeatherSystem = weather = new SnowWeather(this);
                }
            }
            else
            {
                WeatherSystem = null;
            }

            // Throttle: no banner within 10 seconds of the last one, and none for the biome
            // already shown. Example: a banner for biome A at t=0 blocks biome B at t=5;
            // _currentBiome stays A, so B can still show at t=12 if it is reported again.
            if (DateTime.Now <= _nextBiomeDisplay || _currentBiome == biome)
                return;

            RemoveBiomeDisplay();

            // The 10-second window starts only when a banner is actually created.
            _nextBiomeDisplay = DateTime.Now.AddSeconds(10);
            _previousBiome = _currentBiome;
            _currentBiome = biome;

            BiomeDisplay display = new BiomeDisplay(Scene, biome, levels,
                RemoveBiomeDisplay);
            _currentBiomeDisplay = display;
            Scene.UI.AddChild(_currentBiomeDisplay);
        }

        /// <summary>
        /// Does nothing if no banner is tracked. The field is cleared at once while the old node
        /// fades for 0.2 s and removes itself, so a new banner can be tracked during the fade.
        /// </summary>
        private void RemoveWorldDisplay()
        {
            if (_currentWorldDisplay == null)
                return;

            _currentWorldDisplay.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.2f), NodeAction.RemoveFromParent()));

            _currentWorldDisplay = null;
        }

        /// <summary>
        /// Same pattern as RemoveWorldDisplay, with the same 0.2 s fade.
        /// </summary>
        private void RemoveWorldPopupDisplay()
        {
            if (_currentWorldPopupDisplay == null)
                return;

            _currentWorldPopupDisplay.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.2f), NodeAction.RemoveFromParent()));

            _currentWorldPopupDisplay = null;
        }

        /// <summary>
        /// Fades faster (0.1 s). It also resets _currentBiome to an empty string, so once the
        /// banner is gone the same biome is no longer blocked by the same-biome check, only by the
        /// cooldown.
        /// </summary>
        private void RemoveBiomeDisplay()
        {
            if (_currentBiomeDisplay == null)
                return;

            _currentBiomeDisplay.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.1f), NodeAction.RemoveFromParent()));

            _currentBiomeDisplay = null;
            _previousBiome = _currentBiome;
            _currentBiome = "";
        }

        /// <summary>
        /// Records the type on the player before showing its discovery banner.
        /// </summary>
        public void DiscoverEssence(EssenceType essenceType)
        {
            Player.DiscoveredEssences.Add(essenceType);
            DiscoveredEssenceDisplay display = new DiscoveredEssenceDisplay(Scene, essenceType);
            Scene.UI.AddChild(display);
        }

        /// <summary>
        /// Returns early without touching the player when there is no GameScene.
        /// </summary>
        public void UpdateEssence(Essence[] essences, byte essenceCount)
        {
            if (GameScene == null)
                return;

            // The old array is kept so the increase can be measured after the new one is
            // installed.
            Essence[] oldEssences = Player.Essences;

            Player.Essences = essences;
            Player.EssenceSlotsCount = essenceCount;

            // One label is shown per slot whose amount went up.
            foreach (Essence essence in GetEssencesIncreased(oldEssences, essences))
            {
                ShowEssenceLabel(essence, Player);
            }

            return;

            // Compares slot by slot over the first five entries, so both arrays need at least five
            // elements. A slot whose type changed is skipped. Example: same type, old amount 3,
            // new 7, gives an entry with Amount 4; 7 to 3 gives nothing.
            List<Essence> GetEssencesIncreased(Essence[] oldEssences, Essence[] newEssences)
            {
                List<Essence> output = new List<Essence>();
                for (int i = 0; i < 5; i++) //5 max essence types
                {
                    Essence oldEssence = oldEssences[i];
                    Essence newEssence = newEssences[i];
                    if (oldEssence.EssenceType != newEssence.EssenceType)
                        continue;
                    int difference = newEssence.Amount - oldEssence.Amount;
                    if (difference > 0)
                    {
                        Essence increasedEssence = new Essence()
                        {
                            Amount = (short)difference,
                            EssenceType = newEssence.EssenceType
                        };
                        output.Add(increasedEssence);
                    }
                }

                return output;
            }
        }

        /// <summary>
        /// False when no shared world exists. An empty or null guild name on the local player never
        /// matches, so two players without a guild are not counted as guildmates. The names are
        /// compared with ==, which is ordinal and case-sensitive.
        /// </summary>
        public static bool SameGuild(Character character)
        {
            if(Shared == null)
                return false;

            return character.GuildName == Shared.Player.GuildName && !string.IsNullOrEmpty(Shared.Player.GuildName);
        }

        /// <summary>
        /// Linear scan of Characters, ignoring case under the current culture. It returns the first
        /// match in enumeration order, or null if none matches.
        /// </summary>
        public GameObject FindPlayerByName(string name)
        {
            foreach (Entity entity in Characters.Values)
            {
                if(string.Equals(entity.Name, name,  StringComparison.CurrentCultureIgnoreCase))
                    return entity;
            }

            return null;
        }

        #region Settings
        /// <summary>
        /// Each handler below unboxes its argument to one exact type, so an option that stores a
        /// different boxed type throws InvalidCastException. Scale changes are only flagged here
        /// and applied where _scaleChanged is read.
        /// </summary>
        private void AutoScaleWorldChanged(object obj)
        {
            Prefs.auto_scale_world = (bool)obj;
            _scaleChanged = true;
        }

        /// <summary>
        /// Parameterless overload that only raises the scale flag, for callers that changed the
        /// scale without passing a value.
        /// </summary>
        public void WorldScaleChanged()
        {
            _scaleChanged = true;
        }

        private void DrawChatBoxChanged(object value)
        {
            Prefs.draw_chat_box = (bool)value;
            GameSettings.Flush();
        }

        private void ShowTradeRequestsChanged(object value)
        {
            Prefs.show_trade_requests = (bool)value;
            GameSettings.Flush();
        }

        private void MuteGameChanged(object value)
        {
            Prefs.sound_mute = (bool)value;
            SoundManager.Muted = Prefs.sound_mute;
            GameSettings.Flush();
        }

        /// <summary>
        /// Name drawing is applied later through _drawObjectNamesChanged, not here.
        /// </summary>
        private void DrawObjectNamesChanged(object value)
        {
            Prefs.draw_object_names = (bool)value;
            _drawObjectNamesChanged = true;
            GameSettings.Flush();
        }

        /// <summary>
        /// The ?. skips the update when the shader has no OutlineCorners parameter; the preference
        /// is still saved.
        /// </summary>
        private void OutlineCornersChanged(object value)
        {
            Prefs.outline_corners = (bool)value;
            DarzaWindow.GameObjectShader.Parameters["OutlineCorners"]?.SetValue(Prefs.outline_corners);
            GameSettings.Flush();
        }
        
        private void SmoothPopinChanged(object value)
        {
            Prefs.popin = (bool)value;
            GameSettings.Flush();
        }
        
        /// <summary>
        /// Writes no Prefs field; the option value is inverted into the UI's hidden state, and
        /// nothing happens when GameUI.UI is null.
        /// </summary>
        private void DrawQuestArrowChanged(object value)
        {
            GameUI.UI?.SetQuestArrowHidden(!(bool)value);
            GameSettings.Flush();
        }

        /// <summary>
        /// Applied straight to the UI if present; the scale is not copied into Prefs here.
        /// </summary>
        private void QuestArrowScaleChanged(object value)
        {
            GameUI.UI?.SetQuestArrowScale((float)value);
            GameSettings.Flush();
        }

        private void CloseMenusOnDamageChanged(object value)
        {
            Prefs.close_menus_on_damage = (bool)value;
            GameSettings.Flush();
        }

        private void WorldScaleChanged(object obj)
        {
            Prefs.world_scale = (float)obj;
            _scaleChanged = true;
        }

        /// <summary>
        /// The window takes the raw string value of the option.
        /// </summary>
        private void FullScreenChanged(object obj)
        {
            string full_screen_val = (string)obj;
            Scene.Window.SetFullScreen(full_screen_val);
            GameSettings.Flush();
        }

        /// <summary>
        /// Converts frames per second into the sleep time while the game is inactive: 20 fps gives
        /// 1000 / 20 = 50 ms. Zero makes the division infinite, which TimeSpan cannot hold.
        /// </summary>
        private void BackgroundFPSChanged(object obj)
        {
            float background_fps_val = (float)obj;
            DarzaWindow.Game.InactiveSleepTime = TimeSpan.FromMilliseconds(1000 / background_fps_val);
        }

        private void CameraSensitivityChanged(object obj)
        {
            Prefs.camera_sensitivity = (float)obj;
            GameSettings.Flush();
        }

        private void CensorChatChanged(object obj)
        {
            Prefs.censor_chat = (bool)obj;
            GameSettings.Flush();
        }

        /// <summary>
        /// Prefs keeps the exact value, but the window gets it truncated to two decimals: 0.857
        /// becomes 85.7, cast to 85, then 0.85. The cast drops the fraction rather than rounding.
        /// </summary>
        private void RenderResolutionChanged(object obj)
        {
            float render_resolution = (float)obj;
            Prefs.render_resolution = render_resolution;
            GameSettings.Flush();
            
            render_resolution = (int)(render_resolution * 100f) / 100f;

            DarzaWindow.UpdateVirtualResolution(render_resolution);
            Logger.Log(this, $"Render resolution set to: {render_resolution}", ConsoleColor.Gray);
        }

        private void ShowHitEffectsChanged(object obj)
        {
            Prefs.show_hit_effects = (bool)obj;
            GameSettings.Flush();
        }

        private void ShowSplashEffectsChanged(object obj)
        {
            Prefs.show_splash_effects = (bool)obj;
            GameSettings.Flush();
        }

        /// <summary>
        /// Only a weather system that already exists is hidden or shown here.
        /// </summary>
        private void ShowWeatherChanged(object obj)
        {
            Prefs.show_weather = (bool)obj;

            if (WeatherSystem != null)
                WeatherSystem.Hidden = !Prefs.show_weather;

            GameSettings.Flush();
        }

        /// <summary>
        /// The option holds a float, so it is unboxed as float before the int cast; (int)obj alone
        /// would throw. The cast truncates, so 12.9 gives 12. Only a mobile UI receives the offset;
        /// otherwise it is only saved.
        /// </summary>
        private void UiOffsetRightChanged(object obj)
        {
            Prefs.ui_offset_right = (int)(float)obj;

            if (Scene is Scenes.GameScene scene)
            {
                if (scene.GameUI is UI.Mobile.MobileUI mobileUI)
                {
                    mobileUI.SetOffsetRight(Prefs.ui_offset_right);
                }
            }
            GameSettings.Flush();
        }

        /// <summary>
        /// Same unboxing and truncation as the right offset, applied to the left edge.
        /// </summary>
        private void UiOffsetLeftChanged(object obj)
        {
            Prefs.ui_offset_left = (int)(float)obj;

            if (Scene is Scenes.GameScene scene)
            {
                if (scene.GameUI is UI.Mobile.MobileUI mobileUI)
                {
                    mobileUI.SetOffsetLeft(Prefs.ui_offset_left);
                }
            }
            GameSettings.Flush();
        }

        /// <summary>
        /// The integer option is passed to Angle, and its Radians value sets the world rotation.
        /// </summary>
        private void DefaultCameraAngleChanged(object value)
        {
            int angle = (int) value;

            SetWorldRotation(new Angle(angle, false).Radians);
        }

        /// <summary>
        /// Shadows are toggled by hiding the layer, not by removing it.
        /// </summary>
        private void DrawShadowsChanged(object value)
        {
            ShadowLayer.Hidden = !(bool)value;
        }

        /// <summary>
        /// The window call is queued instead of made here, and Scene is checked for null when the
        /// action runs, not when it is queued.
        /// </summary>
        private void VSyncChanged(object value)
        {
            bool vSync = (bool)value;

            RunOnMainThread(w =>
            {
                Scene?.Window.SetVSync(vSync);
            });
        }

        /// <summary>
        /// The volume handlers set SoundManager directly and neither write Prefs nor flush.
        /// </summary>
        private void SFXVolumeChanged(object obj)
        {
            SoundManager.SFXVolume = (float)obj;
        }

        private void WeaponSFXVolumeChanged(object obj)
        {
            SoundManager.WeaponSFXVolume = (float)obj;
        }

        private void MusicVolumeChanged(object obj)
        {
            SoundManager.Volume = (float)obj;
        }

        /// <summary>
        /// Scene?. skips the window call when the world is not in a scene.
        /// </summary>
        private void FixedFPSChanged(object obj)
        {
            Scene?.Window.SetFPS((float)obj);
        }

        private void CapFPSChanged(object obj)
        {
            Scene?.Window.CapFPS((bool)obj);
        }

        /// <summary>
        /// Changes the value through the option object rather than through Prefs.
        /// </summary>
        public void HidePlayersSet(bool hidden)
        {
            _hidePlayers.SetValue(hidden);
        }

        /// <summary>
        /// Flips Prefs.hide_players instead of reading the argument, so the pref stays in step only
        /// if this runs exactly once per real change. Visibility is applied later through
        /// _hidePlayersChanged.
        /// </summary>
        public void HidePlayersChanged(object obj)
        {
            Prefs.hide_players = !Prefs.hide_players;
            _hidePlayersChanged = true;
            GameSettings.Flush();
        }

        /// <summary>
        /// Ignores the argument; it reuses the hide-players flag so visibility is rebuilt with the
        /// new opacity.
        /// </summary>
        public void HiddenOpacityChanged(object obj)
        {
            _hidePlayersChanged = true;
            GameSettings.Flush();
        }

        /// <summary>
        /// Only flags the change and saves; the opacity itself is read where the flag is handled.
        /// </summary>
        public void AllyProjectileOpacityChanged(object obj)
        {
            _allyProjectileOpacityChanged = true;
            GameSettings.Flush();
        }

        /// <summary>
        /// Toggles rather than reading the argument, like HidePlayersChanged, and defers the visual
        /// update to _showOutlineChanged. No flush happens here.
        /// </summary>
        private void ShowOutlineChanged(object obj)
        {
            Prefs.show_outline = !Prefs.show_outline;
            _showOutlineChanged = true;
        }

        /// <summary>
        /// Same toggle-and-flag pattern for glow.
        /// </summary>
        private void ShowGlowChanged(object obj)
        {
            Prefs.show_glow = !Prefs.show_glow;
            _showGlowChanged = true;
        }

        /// <summary>
        /// Stores the new strength; it takes effect where _glowStrengthChanged is handled.
        /// </summary>
        private void GlowStrengthChanged(object obj)
        {
            Prefs.glow_strength = (float)obj;
            _glowStrengthChanged = true;
        }

        /// <summary>
        /// The int is cast to CursorType without a range check, then stored and applied to the
        /// window.
        /// </summary>
        private void SetCursorChanged(object obj)
        {
            int cursor = (int)obj;
            CursorType type = (CursorType) cursor;

            Prefs.cursor = type;
            Scene.Window.SetCursor(type);
        }
        #endregion
    }
}
