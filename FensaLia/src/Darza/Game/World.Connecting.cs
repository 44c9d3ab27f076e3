/*
 * Wires a World into the running client when it is added to a scene: it subscribes to setting
 * changes and, when networking is allowed, takes the path from the queue to the game server. A
 * QHello naming the current game server goes to the queue. QPosition packets then update an
 * on-screen queue position alert, QError shows an error and returns to the main menu, and QJoin
 * stores the queue token and connects the game client to the current host. Once that connection
 * opens, ConnectCallback sends GmHello with the access token, character, assets version and queue
 * token, and the game packet handlers registered in OnAddToScene take over. Queue packet work that
 * touches the UI or the client is deferred to the main thread through RunOnMainThread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Queue;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game
{
    public partial class World : Node
    {
        /// <summary>
        /// The setting subscriptions below run first and on every call, so settings react even in a
        /// World with networking disabled. Everything after the _allowNetworking check, including
        /// publishing this instance as Shared, runs only on the networking path.
        /// </summary>
        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            _drawShadows.OnValueChanged += DrawShadowsChanged;
            _defaultCameraAngle.OnValueChanged += DefaultCameraAngleChanged;
            _vsync.OnValueChanged += VSyncChanged;
            _musicVolume.OnValueChanged += MusicVolumeChanged;
            _sfxVolume.OnValueChanged += SFXVolumeChanged;
            _weaponVolume.OnValueChanged += WeaponSFXVolumeChanged;
            _fixedFps.OnValueChanged += FixedFPSChanged;
            _capFps.OnValueChanged += CapFPSChanged;
            _hidePlayers.OnValueChanged += HidePlayersChanged;
            _hiddenOpacity.OnValueChanged += HiddenOpacityChanged;
            _allyProjectileOpacity.OnValueChanged += AllyProjectileOpacityChanged;
            _showOutline.OnValueChanged += ShowOutlineChanged;
            _showGlow.OnValueChanged += ShowGlowChanged;
            _glowStrength.OnValueChanged += GlowStrengthChanged;
            _setCursor.OnValueChanged += SetCursorChanged;
            _autoScaleWorld.OnValueChanged += AutoScaleWorldChanged;
            _worldScale.OnValueChanged += WorldScaleChanged;
            _setFullscreen.OnValueChanged += FullScreenChanged;
            _setBackgroundFps.OnValueChanged += BackgroundFPSChanged;
            _cameraSensitivity.OnValueChanged += CameraSensitivityChanged;
            _censorChat.OnValueChanged += CensorChatChanged;
            _renderResolution.OnValueChanged += RenderResolutionChanged;
            _showHitEffects.OnValueChanged += ShowHitEffectsChanged;
            _showSplashEffects.OnValueChanged += ShowSplashEffectsChanged;
            _showWeather.OnValueChanged += ShowWeatherChanged;
            _uiOffsetRight.OnValueChanged += UiOffsetRightChanged;
            _uiOffsetLeft.OnValueChanged += UiOffsetLeftChanged;
            _drawChatBox.OnValueChanged += DrawChatBoxChanged;
            _showTradeRequests.OnValueChanged += ShowTradeRequestsChanged;
            _muteGame.OnValueChanged += MuteGameChanged;
            _drawObjectNames.OnValueChanged += DrawObjectNamesChanged;
            _outlineCorners.OnValueChanged += OutlineCornersChanged;
            _smoothPopin.OnValueChanged += SmoothPopinChanged;

            _drawQuestArrow.OnValueChanged += DrawQuestArrowChanged;
            _questArrowScale.OnValueChanged += QuestArrowScaleChanged;
            _closeMenusOnDamage.OnValueChanged += CloseMenusOnDamageChanged;

            if (!_allowNetworking)
                return;
            
            // Shared is assigned only when networking is allowed, so a World built without
            // networking never becomes the shared instance.
            Shared = this;
            
            // Queue handlers go on first, and AddQueueHandlers also sends QHello, which starts the
            // queue exchange before any game-server connection exists.
            AddQueueHandlers();

            // Game packet handlers are registered up front, so they are already in place when the
            // connection opened from QueueHandleJoin starts delivering packets.
            Client.AddHandler(GmPacketType.MapInfo, HandleMapInfo);
            Client.AddHandler(GmPacketType.Tiles, HandleTiles);
            Client.AddHandler(GmPacketType.Update, HandleUpdate);
            Client.AddHandler(GmPacketType.Chats, HandleChats);
            Client.AddHandler(GmPacketType.NewDmg, HandleHealthUpdate);
            Client.AddHandler(GmPacketType.SwapAck, HandleSwapAck);
            Client.AddHandler(GmPacketType.NewProj, HandleProjectiles);
            Client.AddHandler(GmPacketType.ChallengeUpdated, HandleChallengeUpdated);
            
            Client.AddHandler(GmPacketType.TradeRequest, HandleTradeRequest);
            Client.AddHandler(GmPacketType.TradeStart, HandleTradeStart);
            Client.AddHandler(GmPacketType.TradeChanged, HandleTradeChanged);
            Client.AddHandler(GmPacketType.TradeFinished, HandleTradeFinished);
            Client.AddHandler(GmPacketType.TradeItems, HandleTradeItems);
            
            Client.AddHandler(GmPacketType.UseItemAck, HandleUseItemAck);
            
            Client.AddHandler(GmPacketType.PlayEffect, HandlePlayEffect);
            Client.AddHandler(GmPacketType.Goto, HandleGoto);
            Client.AddHandler(GmPacketType.Quest, HandleQuest);
            Client.AddHandler(GmPacketType.Message, HandleMessage);
            Client.AddHandler(GmPacketType.Messages, HandleMessages);
            
            Client.AddHandler(GmPacketType.Reconnect, HandleReconnect);
            Client.AddHandler(GmPacketType.UnlockedClass, HandleUnlockedClass);
            Client.AddHandler(GmPacketType.Death, HandleDeath);
            Client.AddHandler(GmPacketType.BiomeDisplay, HandleBiomeDisplay);
            Client.AddHandler(GmPacketType.UpdateEssences, HandleUpdateEssences);
            Client.AddHandler(GmPacketType.DiscoverEssence, HandleDiscoverEssence);
            Client.AddHandler(GmPacketType.Failure, HandleFailure);
            Client.AddHandler(GmPacketType.CheckPingAck, HandleCheckPingAck);
            Client.AddHandler(GmPacketType.SetMusic, HandleSetMusic);
            Client.AddHandler(GmPacketType.SetGameTime, HandleSetGameTime);
            Client.AddHandler(GmPacketType.UpdateAttainmentSaveData, HandleUpdateAttainmentSaveData);
            
            Client.AddHandler(GmPacketType.MoveToward, HandleMoveToward);
            Client.AddHandler(GmPacketType.ClaimRewardResult, HandleClaimRewardResult);

            Client.AddHandler(GmPacketType.ActionTimer, HandleActionTimer);
            Client.AddHandler(GmPacketType.CancelActionTimer, HandleCancelActionTimer);

            Client.AddHandler(GmPacketType.CameraTarget, HandleCameraTarget);
            Client.AddHandler(GmPacketType.ManipulateTarget, HandleManipulateTarget);
            Client.AddHandler(GmPacketType.PlaySfx, HandlePlaySfx);
            Client.AddHandler(GmPacketType.WorldPopup, HandleWorldPopup);
            Client.AddHandler(GmPacketType.UpdateEmotes, HandleUpdateEmotes);
            Client.AddHandler(GmPacketType.AddLight, HandleAddLight);
            Client.AddHandler(GmPacketType.RemoveLight, HandleRemoveLight);
            Client.AddHandler(GmPacketType.Shockwave, HandleShockwave);
            Client.AddHandler(GmPacketType.StartReforge, HandleStartReforge);
            Client.AddHandler(GmPacketType.CloseReforge, HandleCloseReforge);
            Client.AddHandler(GmPacketType.SetZHeight, HandleSetZHeight);
            Client.AddHandler(GmPacketType.UpdateInstanceGauges, HandleUpdateInstanceGauges);
            Client.AddHandler(GmPacketType.RemoveInstanceGauges, HandleRemoveInstanceGauges);
            Client.AddHandler(GmPacketType.RemoveCameraTarget, HandleRemoveCameraTarget);
            Client.AddHandler(GmPacketType.UpdateTether, HandleUpdateTether);
            Client.AddHandler(GmPacketType.RemoveTether, HandleRemoveTether);

            Client.AddHandler(GmPacketType.DailyGold, HandleDailyGold);
            Client.AddHandler(GmPacketType.UpdateDailyGold, HandleUpdateDailyGold);
            Client.AddHandler(GmPacketType.TitlesUnlocked, HandleTitlesUnlocked);
            Client.AddHandler(GmPacketType.SetTitleAck, HandleSetTitleAck);
            
            Client.AddHandler(GmPacketType.BuyItemAck, HandleBuyItemAck);
            
            Client.AddHandler(GmPacketType.Attainment, HandleAttainment);
        }

        /// <summary>
        /// The handlers are added before QHello is sent, so a Position, Join or Error reply cannot
        /// arrive before there is a handler for it. The hello carries Client.CurrentServerName,
        /// which names the game server whose queue to enter.
        /// </summary>
        private void AddQueueHandlers()
        {
            Queue.AddHandler(QPacketType.Join, QueueHandleJoin);
            Queue.AddHandler(QPacketType.Error, QueueError);
            Queue.AddHandler(QPacketType.Position, QueueHandlePosition);
            
            Queue.SendPacket(new QHello
            {
                GameServerName = Client.CurrentServerName
            });
        }

        /// <summary>
        /// Passed to Client.Connect in QueueHandleJoin; success tells whether the game-server
        /// connection opened.
        /// </summary>
        private void ConnectCallback(bool success)
        {
            if (!success)
            {
                // On failure the client is disconnected with a reason, and no hello is sent.
                Client.Disconnected("Failed to connect to server");

                return;
            }

            // Only the returned version is used and is sent as AssetsId; the out flag from
            // LoadAssetsVersion is discarded.
            int assetsVersion = FileVersions.LoadAssetsVersion(out bool _);
            
            // The flag is raised before the hello goes out, so it is already set by the time the
            // server's reply can arrive.
            ExpectingMapInfo = true;
            Client.SendPacket(new GmHello
            {
                AccessToken = GameScene.AccessToken,
                Version = "5.0.0",
                Platform = DarzaWindow.Platform,
                LoadId = Client.CurrentCharacter,
                AssetsId = assetsVersion,
                QueueToken = Client.CurrentQueueToken,
                Secret = "CLIENT_SECRET_PLACEHOLDER",
            });
        }

        /// <summary>
        /// Handles the queue's go-ahead. The client work is deferred to the main thread, while the
        /// queue connection is closed right away in the handler's own context; the captured join
        /// packet still supplies the token when the deferred action runs.
        /// </summary>
        private bool QueueHandleJoin(QPacket packet)
        {
            QJoin join = (QJoin) packet;

            RunOnMainThread(w =>
            {
                Alert.CloseQueuePosition();

                // The token must be stored before Connect, because ConnectCallback reads
                // Client.CurrentQueueToken into the GmHello.
                Client.CurrentQueueToken = join.QueueToken;
                Client.Connect(Client.CurrentHost, ConnectCallback);
            });

            // A silent close: the player is going on to the game server, not back to the menu.
            Queue.Disonnect(true);
            
            return true;
        }

        /// <summary>
        /// Handles a queue rejection. On the main thread it shows error.Message in an alert and
        /// switches to a new MainMenuScene. The queue is disconnected here with no argument, unlike
        /// the silent close used on join.
        /// </summary>
        private bool QueueError(QPacket packet)
        {
            QError error = (QError) packet;

            RunOnMainThread(w =>
            {
                // The World may have left its scene before the deferred action runs. In that case
                // no alert is shown and the scene is not changed.
                if (Scene == null)
                    return;

                Alert.PresentErrorOkay(Scene, "Error Occured", error.Message);
                
                DarzaWindow.SetScene(new MainMenuScene());
            });
            
            Queue.Disonnect();
            return true;
        }

        /// <summary>
        /// Each update presents the queue position alert again with the latest number; for example,
        /// a packet with Position 12 shows 12. Unlike the join and error handlers, it returns false
        /// and leaves the queue connection open, so further updates can follow.
        /// </summary>
        private bool QueueHandlePosition(QPacket packet)
        {
            QPosition position = (QPosition) packet;

            RunOnMainThread(w =>
            {
                if (Scene == null)
                    return;
                
                Alert.PresentQueuePosition(Scene, position.Position);
            });
            
            return false;
        }

        /// <summary>
        /// Tears down the queue side by disconnecting with false as the argument and closing any
        /// queue position alert, the same alert that QueueHandleJoin closes on success.
        /// </summary>
        private void RemoveQueueHandlers()
        {
            Queue.Disonnect(false);
            
            Alert.CloseQueuePosition();
        }
    }
}
