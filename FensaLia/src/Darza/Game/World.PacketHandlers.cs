/*
 * Turns incoming game-server packets into client state changes and offers lookup and on-screen
 * text helpers for the world's objects. Each handler casts the GmPacket to its concrete type and
 * returns false. Bulk data (tiles, updates, chats, projectiles) goes into the pending collections
 * as is. Most other packets schedule a closure through RunOnMainThread, which reads or writes
 * Player, Objects, Quest, the trade menu and the camera, and several of those closures send an
 * acknowledgement packet back through Client. Character and enemy lists are cached in _characters
 * and _enemies, so repeated queries reuse one array while that field stays non-null.
 */
using System;
using FensaLia.Nodes;
using JalbeVia;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Maps;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Game.Universal;
using WelleMex.Structures;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Data;
using Newtonsoft.Json.Linq;
using Matrix = Microsoft.Xna.Framework.Matrix;
using Point = Microsoft.Xna.Framework.Point;
using Vector2 = Microsoft.Xna.Framework.Vector2;
using Vector3 = Microsoft.Xna.Framework.Vector3;
using System.Linq;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;
using FensaLia.Darza.Game.UI.Menus.Requests;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;

namespace FensaLia.Darza.Game
{
	public partial class World : Node
    {
        /// <summary>
        /// Returns the characters within maxDist of fromPosition, measured on X and Y only with Z
        /// ignored, ordered nearest first. The distance is computed once for the filter and again
        /// for the sort.
        /// </summary>
        public Objects.Entities.Entity[] CreateSortedCharacters(Microsoft.Xna.Framework.Vector2 fromPosition, float range)
        {
            // The threshold shrinks as range grows and never drops below 1 for a positive range.
            // For example, range 2 gives 1 + 2 = 3 and range 8 gives 1.5. A range of 0 makes the
            // float division yield infinity, so every character passes.
            var maxDist = 1f + 4f / range;
			// On mobile the numerator is ten times larger, so range 2 gives 1 + 20 = 21.
			if (DarzaWindow.IsMobile)
				maxDist = 1f + 40f / range;  
			return GetCharacters().Where(a => Microsoft.Xna.Framework.Vector2.Distance(fromPosition, new Microsoft.Xna.Framework.Vector2(a.Position.X, a.Position.Y)) <= maxDist).OrderBy(a => Microsoft.Xna.Framework.Vector2.Distance(fromPosition, new Microsoft.Xna.Framework.Vector2(a.Position.X, a.Position.Y))).ToArray();
        }

        /// <summary>
        /// Gives an empty array when there is no Player. Otherwise it returns every character
        /// ordered by Entity.Distance to the player, with no range cut-off.
        /// </summary>
        private Objects.Entities.Entity[] CreateSortedCharacters()
        {
            if (Player == null)
                return new Objects.Entities.Entity[0];
            return GetCharacters().OrderBy(a => a.Distance(Player)).ToArray();
        }

        public Objects.Entities.Entity[] GetCharacters()
        {
            // The array is built from Characters only when _characters is null. Later changes to
            // Characters are not reflected until that field is cleared. Every caller receives the
            // same array instance.
            return _characters ??= Characters.Values.ToArray();
        }

        /// <summary>
        /// Builds a fresh list on each call and skips anything that is an Enemy.
        /// </summary>
        public Objects.Entities.Entity[] GetCharactersNoNpc()
        {
            var list = new List<Objects.Entities.Entity>();
            foreach (var entity in GetCharacters())
            {
                if (entity is Objects.Entities.Enemy)
                    continue;
                list.Add(entity);
            }
            return list.ToArray();
        }

        public Objects.Entities.Character GetCharacter(string name)
        {
            foreach (var character in GetCharacters())
            {
                // Names are compared case-insensitively with the invariant culture, and the first
                // match wins. Entities that are not Character are skipped, and null is returned
                // when nothing matches.
                if (character is Objects.Entities.Character && ((Objects.Entities.Character)character).Name.Equals(name, System.StringComparison.InvariantCultureIgnoreCase))
                    return (Objects.Entities.Character)character;
            }
            return null;
        }

        public Objects.Entities.Enemy[] GetEnemies()
        {
            // Cached in the same way as GetCharacters, through _enemies.
            return _enemies ??= Enemies.Values.ToArray();
        }

        public Objects.GameObject GetGameObject(int id)
        {
            // An unknown id gives null rather than throwing.
            if (!Objects.ContainsKey(id))
                return null;
            return Objects[id];
        }

        public Objects.GameObject[] GetGameObjects()
        {
            // ToArray gives a new array, so callers can iterate it even if Objects changes
            // afterwards.
            return Objects.Values.ToArray();
        }

        /// <summary>
        /// The essence, gold and platinum labels are all attached to ObjectTextLayer, just like
        /// object messages.
        /// </summary>
        public void ShowEssenceLabel(Essence data, Objects.GameObject owner)
        {
            var label = new EssenceLabel(data, owner);
            ObjectTextLayer.AddChild(label);
        }

        public void ShowGoldLabel(int amount, Objects.GameObject owner)
        {
            var label = new GoldLabel(amount, owner);
            ObjectTextLayer.AddChild(label);
        }

        public void ShowPlatinumLabel(int amount, Objects.GameObject owner)
        {
            var label = new PlatinumLabel(amount, owner);
            ObjectTextLayer.AddChild(label);
        }

        public void ShowMessage(Objects.GameObject obj, string text, Color color, Color? glowColor = null)
        {
            // A plain message is never a damage message, and it counts as from the player exactly
            // when obj is the Player.
            ShowMessage(obj, text, color, false, obj is Objects.Entities.Player, glowColor);
        }

        public void ShowMessage(Objects.GameObject obj, string text, Color color, bool dmg, bool fromPlayer, Color? glowColor = null)
        {
            // Text over allied characters (a Character that is not the Player) is dropped when the
            // ShowAllyTexts option is off. Text over enemies and non-character objects is always
            // shown.
            if (obj is Objects.Entities.Character && !(obj is Objects.Entities.Player) && !Prefs.LoadOption(Options.ShowAllyTexts).GetValue<bool>())
                return;
            var message = new ObjectMessage(obj, text, color, dmg, fromPlayer, glowColor);
            ObjectTextLayer.AddChild(message);
        }

        public void ShowDamageMessage(Objects.GameObject obj, string text, Color color, bool fromPlayer)
        {
            if (obj is Objects.Entities.Character && !(obj is Objects.Entities.Player) && !Prefs.LoadOption(Options.ShowAllyDamage).GetValue<bool>())
                return;
            // Damage text gets a "-" prefix and goes through CapacityContainer.Add, whose callback
            // is what attaches the node to ObjectTextLayer. Whether the node appears is therefore
            // decided by that container. The same ally filter applies, using ShowAllyDamage.
            CapacityContainer.Add(new ObjectMessage(obj, "-" + text, color, true, fromPlayer, null), n =>
            {
                ObjectTextLayer.AddChild(n);
            });
        }

        public void SetHallucinating(bool isHallucinating)
        {
            // Returning early when the state is unchanged avoids toggling every object again.
            if (_hallucinating == isHallucinating)
                return;
            _hallucinating = isHallucinating;
            // Only entities and objects whose Data.Class is "StaticObject" are toggled. Other
            // objects keep their appearance.
            foreach (var obj in Objects.Values.Where(o => o is Objects.Entities.Entity || o.Data.Class == "StaticObject"))
                obj.ToggleHallucinating(isHallucinating);
        }

        /// <summary>
        /// Map info is processed on the main thread rather than on the thread that delivered the
        /// packet.
        /// </summary>
        private bool HandleMapInfo(GmPacket packet)
        {
            var info = (GmMapInfo)packet;
            RunOnMainThread(world =>
            {
                ProcessMapInfo(info);
            });
            return false;
        }

        private bool HandleTiles(GmPacket packet)
        {
            var tiles = (GmTiles)packet;
            // Tiles, updates, chats and projectiles are only stored in their pending collections
            // here, not applied to the world.
            _tilesToAdd.Add(tiles.Tiles);
            return false;
        }

        private bool HandleUpdate(GmPacket packet)
        {
            var update = (GmUpdate)packet;
            _updatesToAdd.Add(update);
            return false;
        }

        private bool HandleChats(GmPacket packet)
        {
            var chats = (GmChats)packet;
            _chatsToAdd.Add(chats.Chats);
            return false;
        }

        private bool HandleProjectiles(GmPacket packet)
        {
            var projectiles = (GmProjectiles)packet;
            _projectilesToAdd.Add(projectiles);
            return false;
        }

        private bool HandleHealthUpdate(GmPacket packet)
        {
            var hp = (GmHealthUpdate)packet;
            RunOnMainThread(w =>
            {
                if (Player != null)
                {
                    if (PlayerDead)
                    {
                        Player.Health = 0;
                        Player.Mana = 0;
                    }
                    // The guardian bonus is read before the new values are written. The UI then
                    // gets base maximum health and the bonus separately. For example, MaxHealth
                    // 500 with guarding 50 is shown as 450 plus 50.
                    var guarding = Player.GetStatIncrease(PlayerStat.Guardian);
                    Player.Health = hp.Health;
                    Player.MaxHealth = hp.MaxHealth;
                    Player.Shield = hp.Shield;
                    GameScene.GameUI.UpdateHealth(Player.Health, Player.MaxHealth - guarding, guarding);
                    GameScene.GameUI.UpdateShield(hp.Shield);
                }
            });

            return false;
        }

        private bool HandleSwapAck(GmPacket packet)
        {
            var ack = (GmSwapAck)packet;
            // A successful swap is acknowledged directly on the calling thread, while a failure is
            // scheduled on the main thread.
            if (ack.Success)
                UI.Slot.SwapAckSuccess();
            else
            {
                RunOnMainThread(w => UI.Slot.SwapAckFailed());
            }
            return false;
        }

        private bool HandleChallengeUpdated(GmPacket packet)
        {
            var ch = (GmChallengeUpdated)packet;
            RunOnMainThread(w =>
            {
                ProcessChallengeUpdated(ch);
            });
            return false;
        }

        private bool HandleTradeRequest(GmPacket packet)
        {
            var request = (GmTradeRequest)packet;
            RunOnMainThread(w =>
            {
                var r = new TradeRequest(request, GameScene.GameUI.RequestsManager.RequestSize, GameScene.GameUI.RequestsManager);
                GameScene.GameUI.RequestsManager.AddRequest(r);
            });
            return false;
        }

        private bool HandleTradeStart(GmPacket packet)
        {
            var start = (GmTradeStart)packet;
            RunOnMainThread(w =>
            {
                // Any open trade menu is removed first. If Player is null at that point, the world
                // is left with no visible trade menu.
                _tradeMenu?.RemoveFromParent();
                if (Player == null)
                    return;
                _tradeMenu = new TradeMenu(start, Player);
                // The scale ends up at six times the UI scale for the scene height: three times
                // here, then doubled on the next line. Layer 20 is set before the menu is added to
                // GameScene.UI.
                _tradeMenu.Scale = FensaLia.Darza.Game.UI.GameUI.GetUiScale(Scene.Size.Y) * 3;
                _tradeMenu.Scale *= 2;
                _tradeMenu.Layer = 20;
                GameScene.UI.AddChild(_tradeMenu);
            });
            return false;
        }

        private bool HandleTradeChanged(GmPacket packet)
        {
            var changed = (GmTradeChanged)packet;
            RunOnMainThread(w =>
            {
                // Trade updates that arrive with no trade menu open are ignored through the
                // null-conditional call. The same holds for the finished and items packets.
                _tradeMenu?.TradeChanged(changed);
            });
            return false;
        }

        private bool HandleTradeFinished(GmPacket packet)
        {
            var finished = (GmTradeFinished)packet;
            RunOnMainThread(w =>
            {
                _tradeMenu?.TradeFinished(finished);
            });
            return false;
        }

        private bool HandleTradeItems(GmPacket packet)
        {
            var items = (GmTradeItems)packet;
            RunOnMainThread(w =>
            {
                _tradeMenu?.TradeItemsChanged(items);
            });
            return false;
        }

        private bool HandleUseItemAck(GmPacket packet)
        {
            var ack = (GmUseItemAck)packet;
            RunOnMainThread(w =>
            {
                // Player is dereferenced without a null check, unlike the health handler.
                Player.AwaitingUseItemAck = false;
            });
            return false;
        }

        private bool HandleClaimRewardResult(GmPacket packet)
        {
            var ack = (GmClaimAttainmentRewardResult)packet;
            RunOnMainThread(w =>
            {
                // The waiting flag is cleared whether or not the claim succeeded. A failure is
                // reported both as an alert and as a red chat line.
                Player.AwaitingClaimRewardAck = false;
                if (!ack.Success)
                {
                    Alert.PresentErrorOkay(GameScene, "Error Claiming Reward", ack.Message);
                    AddChat(ack.Message, GameColor.ErrorRed);
                }
            });
            return false;
        }

        private bool HandlePlayEffect(GmPacket packet)
        {
            var play = (GmPlayEffect)packet;
            RunOnMainThread(w => ProcessPlayEffect(play));
            return false;
        }

        private bool HandleGoto(GmPacket packet)
        {
            var gotoPacket = (GmGoto)packet;
            RunOnMainThread(w =>
            {
                // The server gives only X and Y, so the player is placed at Z = 0.
                var toVector = new Vector3(gotoPacket.Position.X, gotoPacket.Position.Y, 0);
                Player.Position = toVector;
                // After acknowledging with ClientTime, the last recorded position is reset to the
                // new point and the move records are cleared, so movement from before the jump is
                // not kept.
                Client.SendPacket(new GmGotoResp() { Time = ClientTime });
                _lastRecordedPosition = gotoPacket.Position;
                _moveRecords.Clear();
            });
            return false;
        }

        private bool HandleQuest(GmPacket packet)
        {
            var quest = (GmQuest)packet;
            RunOnMainThread(w =>
            {
                RunOnMainThread(w2 =>
                {
                    // _questId is stored even when the object is unknown. In that case Quest
                    // becomes null and the quest UI is left unchanged.
                    _questId = quest.ObjectId;
                    if (Objects.TryGetValue(quest.ObjectId, out var onj))
                    {
                        Quest = onj;
                        GameScene?.GameUI.SetQuest(onj);
                    }
                    else
                        Quest = null;
                });
            });
            
            return false;
        }

        private bool HandleActionTimer(GmPacket packet)
        {
            var action = (GmActionTimer)packet;
            RunOnMainThread(w =>
            {
                RunOnMainThread(w2 =>
                {
                    if (Objects.TryGetValue(action.ObjectId, out var onj))
                    {
                        // A timer is applied only to the object that is the current Quest. Packets
                        // for unknown ids or other objects are ignored.
                        if (onj != Quest)
                            return;
                        var boss = GameScene?.GameUI.GetBoss();
                        boss?.SetActionTimer(action.ActionName, action.ActionDuration);
                    }
                });
            });

            return false;
        }

        private bool HandleCancelActionTimer(GmPacket packet)
        {
            var action = (GmCancelActionTimer)packet;
            RunOnMainThread(w =>
            {
                if (Objects.TryGetValue(action.ObjectId, out var onj))
                {
                    if (onj != Quest)
                        return;
                    var boss = GameScene?.GameUI.GetBoss();
                    boss?.CancelActionTimer();
                }
            });

            return false;
        }

        private bool HandleCameraTarget(GmPacket packet)
        {
            var target = (GmCameraTarget)packet;
            RunOnMainThread(w =>
            {
                // Outside a GameScene the packet is dropped with no acknowledgement. Inside one,
                // the ack is sent before the camera changes.
                if (!(Scene is GameScene))
                    return;
                Client.SendPacket(new GmCameraTargetAck() { ClientTime = ClientTime });

                // If the target id is not in Objects, the camera falls back to Player, and the
                // server's rotation is not passed on.
                if (Objects.TryGetValue(target.ObjectId, out var obj))
                    SetCameraTarget(obj, target.CameraTargetTransition, target.Time, target.Buffer, target.Rotation);
                else
                    SetCameraTarget(Player, target.CameraTargetTransition, target.Time, target.Buffer);
            });
            return false;
        }

        private bool HandleRemoveCameraTarget(GmPacket packet)
        {
            var target = (GmRemoveCameraTarget)packet;
            RunOnMainThread(w =>
            {
                if (!(Scene is GameScene))
                    return;
                Client.SendPacket(new GmCameraTargetAck() { ClientTime = ClientTime });
                // Removing the target always returns the camera to Player, using the transition,
                // time and buffer the packet supplies.
                SetCameraTarget(Player, target.CameraTargetTransition, target.Time, target.Buffer);
            });
            return false;
        }

        private bool HandleUpdateTether(GmPacket packet)
        {
            var updateTether = (GmUpdateTether)packet;
            RunOnMainThread(w =>
            {
                var tether = updateTether.Tether;
                // The tether is applied only when its ParentId resolves to an Entity. Unknown ids
                // and non-entity objects are skipped.
                if (!(GetGameObject(tether.ParentId) is Entity entity))
                    return;
                entity.UpdateTether(tether);
            });
            return false;
        }

        private bool HandleRemoveTether(GmPacket packet)
        {
            var removeTether = (GmRemoveTether)packet;
            RunOnMainThread(w =>
            {
            });
            return false;
        }

        private bool HandleDailyGold(GmPacket packet)
        {
            var dailyGold = (GmDailyGold)packet;
            RunOnMainThread(w =>
            {
                // The reset time, current gold and save data are all replaced together from one
                // packet.
                Player.NextDailyReset = dailyGold.NextDailyReset;
                Player.CurrentDailyGold = dailyGold.DailyGold;
                Player.DailyGoldSaveData = dailyGold.DailyGoldSaveData;
            });
            return false;
        }

        private bool HandleUpdateDailyGold(GmPacket packet)
        {
            var dailyGold = (GmUpdateDailyGold)packet;
            RunOnMainThread(w =>
            {
                // This only replaces the save data. NextDailyReset and CurrentDailyGold keep their
                // previous values.
                Player.DailyGoldSaveData = dailyGold.DailyGold;
            });
            return false;
        }

        private bool HandleTitlesUnlocked(GmPacket packet)
        {
            var updateTitles = (GmUpdateTitlesUnlocked)packet;
            RunOnMainThread(w =>
            {
                // The set is replaced rather than merged, and duplicate title ids in the packet
                // collapse into one.
                Player.UnlockedTitles = new HashSet<short>(updateTitles.TitlesUnlocked);
            });
            return false;
        }

        private bool HandleSetTitleAck(GmPacket packet)
        {
            var ack = (GmSetTitleAck)packet;
            RunOnMainThread(w =>
            {
                if (!ack.Success)
                {
                    w.AddChat(ack.Error, GameColor.ErrorRed);
                    return;
                }
                // Here the title is written to Shared.Player rather than to the world's Player.
                if (Shared.Player == null)
                {
                    return;
                }
                Shared.Player.Title = ack.TitleType;
            });
            return false;
        }

        private bool HandleBuyItemAck(GmPacket packet)
        {
            var ack = (GmBuyItemAck)packet;
            RunOnMainThread(w =>
            {
                // A failed purchase is shown as a red chat line. A success needs no action here.
                if (!ack.Success)
                {
                    w.AddChat(ack.Error, GameColor.ErrorRed);
                    return;
                }
            });
            return false;
        }

        private bool HandleAttainment(GmPacket packet)
        {
            var attainment = (GmAttainment)packet;
            RunOnMainThread(w =>
            {
                // The attainment and its save data are inserted or replaced by type. Then both
                // category maps are rebuilt from scratch. For example, two attainments in category
                // A and one in B give an A list of 2 and a B list of 1.
                Player.Attainments[attainment.Attainment.Type] = attainment.Attainment;
                Player.AttainmentsSaveData[attainment.SaveData.Type] = attainment.SaveData;
                Player.CategorizedAttainments.Clear();
                foreach (var a in Player.Attainments.Values)
                {
                    if (!Player.CategorizedAttainments.TryGetValue(a.Category, out var list))
                    {
                        list = new List<Attainment>();
                    }
                    list.Add(a);
                    Player.CategorizedAttainments[a.Category] = list;
                }

                Player.CategorizedAttainmentsSaveData.Clear();
                // A save-data entry is grouped by the category of the attainment with the same
                // Type. Entries with no matching attainment are left out of the categorized map.
                foreach (var a in Player.AttainmentsSaveData)
                {
                    JalbeVia.Data.Attainments.Attainment match = null;
                    if (Player.Attainments.TryGetValue(a.Value.Type, out match))
                    {
                        if (!Player.CategorizedAttainmentsSaveData.TryGetValue(match.Category, out var list))
                        {
                            list = new List<AttainmentSaveData>();
                        }
                        list.Add(a.Value);
                        Player.CategorizedAttainmentsSaveData[match.Category] = list;
                    }
                }
            });
            return false;
        }

        private bool HandleManipulateTarget(GmPacket packet)
        {
            var manipulate = (GmManipulateTarget)packet;
            // Unlike the other handlers, this work is queued in _runAfterUpdate instead of going
            // through RunOnMainThread.
            var action = new Action(() =>
            {
                if (Player == null)
                    return;
                // The ack reports the manipulated object's GamePoint while one is active, and the
                // player's otherwise. It is sent before the target changes, so it reflects the
                // previous target.
                var playerPoint = Player.GamePoint;
                if (Manipulating != null)
                {
                    playerPoint = Manipulating.GamePoint;
                }
                Client.SendPacket(new GmManipulateTargetAck() { Point = playerPoint, Time = ClientTime });

                // An unknown object id ends manipulation and pans the camera back to the player.
                if (!Objects.TryGetValue(manipulate.ObjectId, out var obj))
                {
                    Manipulating = null;
                    SetCameraTarget(Player, CameraTargetTransition.None, CameraPanTime, CameraPanBuffer);
                    return;
                }
                SetCameraTarget(obj, CameraTargetTransition.None, CameraPanTime, CameraPanBuffer);
                Manipulating = obj;
            });
            _runAfterUpdate.Add(action);
            return false;
        }

        private bool HandleMessage(GmPacket packet)
        {
            var message = (GmMessage)packet;
            RunOnMainThread(w =>
            {
                // Dismissing the alert disconnects the client, so this message ends the session.
                Alert.Present(GameScene, "Error", message.Key, btn => { Client.Disconnect("Error Packet"); }, "Okay");
            });
            return false;
        }

        private bool HandleMessages(GmPacket packet)
        {
            var messages = (GmMessages)packet;
            RunOnMainThread(w =>
            {
                ProcessMessages(messages);
            });
            return false;
        }

        private bool HandleReconnect(GmPacket packet)
        {
            var reconnect = (GmReconnect)packet;
            Logger.Log("Client", "Reconnecting to " + reconnect.Host + ":" + reconnect.Port + "...", System.ConsoleColor.Gray);
            RunOnMainThread(w =>
            {
                // The world is cleared before the new connection is opened. Once the connection
                // callback runs, ExpectingMapInfo is set just before the hello is sent. The hello
                // carries the access token, game version, platform, current character and the
                // loaded assets version.
                ClearWorld();
                Client.Connect(reconnect.Host, reconnect.Port, connected =>
                {
                    RunOnMainThread(w2 =>
                    {
                        ExpectingMapInfo = true;
                        Client.SendPacket(new GmHello()
                        {
                            AccessToken = GameScene.AccessToken,
                            Version = GameVersion,
                            Platform = DarzaWindow.Platform,
                            LoadId = Client.CurrentCharacter,
                            AssetsId = FileVersions.LoadAssetsVersion(out var valid),
                            QueueToken = "",
                            Secret = "YOUR_CLIENT_SECRET"
                        });
                    });
                });
            });
            return false;
        }
        /// <summary>
        /// This version string is what the reconnect hello sends to the server.
        /// </summary>
        private const string GameVersion = "5.0.0";
    }
}
