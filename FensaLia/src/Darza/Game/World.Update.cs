/*
 * Runs the world's per-frame update and applies what the network queues for it. Each Update clears
 * the cached character and enemy lists, advances the client clock, sends pings and updates the
 * child nodes. It then handles player input and moves the camera, either panning or fading during
 * a transition, and places the world and tilemap focus at the camera target. After that it drains
 * the queued main-thread actions, tile changes, server updates, post-update callbacks, projectiles
 * and chats, in that order. Server updates are applied strictly in sequence and each applied one
 * is acknowledged, while chat is routed by owner id, with slash-prefixed text parsed as commands.
 */
using System;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Map;
using JalbeVia.Geometry;
using JalbeVia.Maps;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using WelleMex.Packets.Stats;
using WelleMex.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Menus.Requests;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game
{
    public partial class World : Node
    {
        /// <summary>
        /// The camera is resolved before this frame's queued updates are applied, and
        /// LastClientTime is written only at the very end, so during the frame it still holds the
        /// previous frame's logic time.
        /// </summary>
        public override void Update(ClientTime time)
        {
            // Both cached collections are reset at the start of every frame, so nothing read later
            // in this frame comes from last frame's cache.
            _characters = null;
            _enemies = null;
            // The logic clock is truncated to whole units; this value is the Time stamped on move,
            // update-ack and projectile-ack packets.
            ClientTime = (int) time.LogicTotal;

            // No pings are sent while the client is still waiting for map info.
            if (!ExpectingMapInfo)
                SendPing(time);

            base.Update(time);

            if (Player != null && !PlayerDead)
            {
                // Input is skipped on frames where logic time did not advance, so a zero elapsed
                // step never moves the player.
                if (time.LogicElapsedSec > 0.0f)
                    CheckInput(time.LogicElapsedSec, time.ElapsedSec);

                // A focus whose World is null has left the world, so the camera falls back to
                // panning toward the player.
                if (CameraFocus == null || CameraFocus.World == null)
                    SetCameraTarget(Player, CameraTargetTransition.Pan, CameraPanTime, CameraPanBuffer);
            }
            else if (PlayerGravestone != null)
            {
                // While the player is dead and a gravestone exists, the gravestone is set as the
                // camera target on every frame.
                SetCameraTarget(PlayerGravestone, CameraTargetTransition.Pan, CameraPanTime, CameraPanBuffer);
            }

            if (CameraTransitioning)
            {
                // If the focus is removed partway through a transition, the camera retargets the
                // player so the handlers below keep a live focus.
                if (CameraFocus?.World == null)
                    SetCameraTarget(Player, CameraTargetTransition.Pan, CameraPanTime, CameraPanBuffer);

                // The countdown uses real elapsed seconds, not logic time, and is decremented
                // before the handler runs, so a handler can see zero or a negative value on the
                // final frame and finish the transition.
                if (CurrentCameraTransitionTime > 0f)
                {
                    CurrentCameraTransitionTime -= time.ElapsedSec;

                    switch (CameraTargetTransition)
                    {
                        case CameraTargetTransition.Pan:
                        HandleCameraPan(time.ElapsedSec);
                        break;
                        case CameraTargetTransition.Fade:
                        HandleCameraFade(time.ElapsedSec);
                        break;
                    }
                }
            }
            else if (CameraFocus != null)
            {
                // Outside a transition the camera snaps straight to its focus, with no smoothing.
                _cameraTarget = CameraFocus.Position;
            }
            else if (Player != null)
            {
                _cameraTarget = Player.Position;
            }
            if (CameraFocus != null || Player != null)
            {
                // The world node is moved opposite to the target so that the target lands at the
                // origin, and the tilemap focus gets the truncated integer coordinates.
                var pos = _cameraTarget;
                Position = -pos;
                Tilemap.FocusX = (int) pos.X;
                Tilemap.FocusY = (int) pos.Y;
            }

            // Queued actions run here on the update thread, each receiving this world.
            foreach (var action in _mainThreadActions.TakeAll())
                action(this);

            // Each queued tile change covers a rectangle of Width by Height tiles starting at X,
            // Y.
            if (_tilesToAdd.TryTakeAll(out var add))
                foreach (var me in add)
                    Tilemap.UpdateTiles(me.X, me.Y, me.Width, me.Height, me.Type);

            // At most one move packet is sent per frame, and only when at least one server update
            // arrived, before any of those updates is applied.
            var updates = _updatesToAdd.TakeAll();
            if (updates.Length != 0)
            {
                if (SendPacket)
                {
                    SendMove();
                }
                foreach (var update in updates)
                    ProcessUpdate(update);
            }

            // Post-update callbacks run after the whole batch, so they see the objects that the
            // batch created or removed.
            var afterUpdates = _runAfterUpdate.TakeAll();

            if (afterUpdates.Length != 0)
            {
                foreach (var after in afterUpdates)
                    after();
            }

            foreach (var projectiles in _projectilesToAdd.TakeAll())
                ProcessProjectiles(projectiles);

            foreach (var chat in _chatsToAdd.TakeAll())
                ProcessChat(chat);

            // Stored last, so the next frame can compare against the logic time of the frame that
            // just finished.
            LastClientTime = (int) time.LogicTotal;
        }

        /// <summary>
        /// Splits CameraTransitionTime into two halves. While more than half remains, p =
        /// (remaining / total - 0.5) * 2, which falls from 1 to 0; for example, a total of 2 with
        /// 1.5 remaining gives p = 0.5. In the second half the rotation is set, the optional
        /// FadeBuffer hold runs, the camera jumps to the focus, and p = 2 * remaining / total falls
        /// from 1 to 0. In both halves p feeds black.Alpha through Utils.Lerp.
        /// </summary>
        private void HandleCameraFade(float dt)
        {
            if (!(Scene is GameScene gs))
                return;

            if (CameraFocus == null)
                return;

            var black = gs.GameUI.BlackScreen;

            if (CurrentCameraTransitionTime > CameraTransitionTime / 2f)
            {
                var p = CurrentCameraTransitionTime / CameraTransitionTime - 0.5f;
                p *= 2;

                black.Alpha = Utils.Lerp(1f, 0f, p);
            }
            else
            {
                // An angle of -1 means no cutscene angle, so the stored player rotation is
                // restored. Any other value is applied without overwriting PlayerWorldRotation.
                if (Utils.Equals(-1f, CurrentCameraAngle))
                {
                    SetWorldRotation(PlayerWorldRotation);
                }
                else
                {
                    SetWorldRotationForCutscene(CurrentCameraAngle);
                }

                // Update has already subtracted this same dt, so adding it back freezes the
                // countdown while the buffer drains, holding the fade at the midpoint.
                if (FadeBuffer > 0)
                {
                    FadeBuffer -= dt;
                    CurrentCameraTransitionTime += dt;
                    return;
                }

                _cameraTarget = CameraFocus.Position;
                var p = 2 * CurrentCameraTransitionTime / CameraTransitionTime;

                black.Alpha = Utils.Lerp(0f, 1f, p);
            }


            // Once the countdown reaches zero the camera settles on the focus and normal snapping
            // resumes on the next frame.
            if (CurrentCameraTransitionTime <= 0f)
            {
                _cameraTarget = CameraFocus.Position;
                CameraTransitioning = false;
            }
        }

        /// <summary>
        /// Sets the speed to the remaining distance divided by the remaining time, so each step
        /// covers a proportional share of the gap. For example, 100 units left with 0.5 s remaining
        /// and dt 0.1 gives a speed of 200 and a step of 20. Float_Tolerance keeps the divisor
        /// above zero.
        /// </summary>
        private void HandleCameraPan(float dt)
        {
            if (CameraFocus == null)
                return;

            var denominator = MathF.Max(Float_Tolerance, CurrentCameraTransitionTime);
            var speed = Vector3.Distance(_cameraTarget, CameraFocus.Position) / denominator;

            // When time runs out, the target snaps exactly onto the focus, which removes any
            // leftover rounding from the stepping, and the rotation is applied.
            if (CurrentCameraTransitionTime <= 0f)
            {
                _cameraTarget = CameraFocus.Position;
                CameraTransitioning = false;

                if(Utils.Equals(-1f, CurrentCameraAngle))
                {
                    SetWorldRotation(PlayerWorldRotation);
                }
                else
                {
                    SetWorldRotationForCutscene(CurrentCameraAngle);
                }

                return;
            }

            // The step only moves X and Y; any Z difference from the focus is closed by the final
            // snap.
            var direction = MathF.Atan2(CameraFocus.Position.Y - _cameraTarget.Y, CameraFocus.Position.X - _cameraTarget.X);
            _cameraTarget += new Vector3(MathF.Cos(direction), MathF.Sin(direction), 0f) * speed * dt;
        }

        /// <summary>
        /// Reports the manipulated object's position if there is one, otherwise the player's, along
        /// with every move record collected since the last send.
        /// </summary>
        private void SendMove()
        {
            if (Player == null)
                return;

            var atlast = 0;
            if (GameUI.Cheat) atlast += ChatBoxLayerId; // 10 = ChatBoxLayerId

            var trueLoc = Player.GamePoint;
            if (Manipulating != null)
            {
                trueLoc = Manipulating.GamePoint;
            }
            var move = new GmMove
            {
                Time = ClientTime + atlast,
                Position = trueLoc,
                History = _moveRecords.ToArray()
            };
            Client.SendPacket(move);
          
            // Records are cleared after sending, so each one goes out in exactly one packet.
            _moveRecords.Clear();
            // The sent position becomes the new reference for later move records, and the current
            // tile is looked up from it.
            _lastRecordedPosition = move.Position;
            _currentTile = Tilemap.GetTile(move.Position);
        }

        private void SendPing(ClientTime time)
        {
            // With no stopwatch, pinging is turned off entirely.
            if (_pingStopWatch == null) return;
            // The countdown runs on logic time; when it expires it is reset to 2, the stopwatch
            // restarts, and a ping is sent.
            _nextPingSend -= time.LogicElapsedSec;
            if (_nextPingSend <= 0.0f)
            {
                _nextPingSend = 2;
                _pingStopWatch.Restart();
                Client.SendPacket(new GmCheckPing());
            }
        }

        /// <summary>
        /// Applies a server update only if its id is exactly one more than the last applied id. For
        /// example, with UpdateId 41 only update 42 is accepted; any other update is dropped
        /// without an acknowledgement.
        /// </summary>
        private void ProcessUpdate(GmUpdate update)
        {
            if (update.UpdateId - 1 != UpdateId)
            {
                return;
            }

            UpdateId = update.UpdateId;
            // Removals are handled before stats, and objects listed in Killed are marked Dead
            // before removal. Ids that are not known locally are ignored.
            foreach (var removed in update.RemovedObjects)
                if (Objects.TryGetValue(removed, out var removedObject))
                {
                    if (removedObject is Entity entity && update.Killed.Contains(removed))
                        entity.Dead = true;

                    RemoveObject(removedObject, false);
                }

            foreach (var stats in update.ObjectStats)
                if (stats.ObjectId == MapInfo.PlayerId)
                {
                    // A new-object entry for the player's own id either reloads the existing
                    // Player's data and sprites or constructs a new one.
                    if (stats.NewObject)
                    {
                        if (Player != null)
                        {
                            Player.Data = DataManager.Data.Objects[stats.Type];
                            Player.LoadSprites(Player.Data);
                            Player.LoadData(stats.ObjectId, Player.Data);
                        }
                        else
                        {
                            Player = new Player(stats.ObjectId,  DataManager.Data.Objects[stats.Type]);
                        }

                        var scene = Scene as GameScene;
                        
                        if (scene != null)
                        {
                            Player.Hidden = scene.GameUI.Hidden;
                        }
                        Scene.FadeIn();
                        UpdateUIHidden(false);
                        AddObject(Player);

                        // The player's stats are applied after AddObject.
                        foreach (var stat in stats.Stats)
                            Player.ProcessStat(stat, stats.NewObject, update.Dt, UpdateId);

                        // The camera is snapped to its focus right away, with no pan, so the first
                        // frame after the player appears is already centred.
                        if (CameraFocus == null)
                            SetCameraTarget(Player, CameraTargetTransition.Pan, CameraPanTime, CameraPanBuffer);

                        _cameraTarget = CameraFocus.Position;
                        Position = -_cameraTarget;
                        Tilemap.FocusX = (int) _cameraTarget.X;
                        Tilemap.FocusY = (int) _cameraTarget.Y;

                        SortObject(Player);
                        PlayerCreated?.Invoke(Player);
                    }
                    else
                    {
                        if (Player != null)
                            foreach (var stat in stats.Stats)
                                Player.ProcessStat(stat, stats.NewObject, update.Dt, UpdateId);
                    }
                }
                else
                {
                    // Every object created from an update renders only in sight.
                    var renderInSight = true;
                    
                    if (stats.NewObject)
                    {
                        var obj = GameObject.Create(stats.Type);
                        obj.OnlyRenderInSight = renderInSight;
                        obj.GameId = stats.ObjectId;

                        // 3D objects receive their initial stats before being added to the world,
                        // while all other objects are added first and then receive stats.
                        if (obj is Object3d)
                        {
                            foreach (var stat in stats.Stats)
                                obj.ProcessStat(stat, true, update.Dt, UpdateId);

                            AddObject(obj);
                        }
                        else
                        {
                            AddObject(obj);
                            
                            foreach (var stat in stats.Stats)
                                obj.ProcessStat(stat, true, update.Dt, UpdateId);
                        }
                        
                        SortObject(obj);

                        // After death, the object whose id matches the recorded grave id becomes
                        // the camera's gravestone target.
                        if (PlayerDead && obj.GameId == _deathInfo.GraveId)
                            PlayerGravestone = obj;
                    }
                    else if (Objects.TryGetValue(stats.ObjectId, out var obj))
                    {
                        foreach (var stat in stats.Stats)
                            obj.ProcessStat(stat, false, update.Dt, UpdateId);
                    }
                }

            // Only updates that passed the sequence check are acknowledged, each stamped with the
            // current client time.
            Client.SendPacket(new GmUpdateAck
            {
                UpdateId = update.UpdateId,
                Time = ClientTime
            });
            
            LastUpdateId = update.UpdateId;
        }

        /// <summary>
        /// Handles special chat commands.
        /// Possible Shortcuts:
        /// /p Name1 Name2 Smth like etc. Indicated Private Chat from Name 1 to Name2
        /// /g Name text... Indicated guild chat from name in a guild;
        /// </summary>
        private void ProcessSpecialSelfChat(ChatItem chat)
        {
            // After "/p" is stripped, the remaining text is split on spaces: the first element is
            // the sender name and the second is the recipient. The message text is rebuilt from
            // index 2 onward, and the bubble text from index 1 onward.
            if (chat.Text.StartsWith("/p")) //Private
            {
                // Muting is checked by the owner id, and drawing depends on the private-chat
                // preference.
                if (Prefs.IsPlayerMuted(chat.OwnerId))
                    return;

                if (!Prefs.draw_private_chat)
                    return;

                chat.Text = chat.Text.Substring(2);

                var split = chat.Text.FromElementsSplitByCharacter(' ', a => a).ToArray();

                var from = split[0];
                var to = split[1];
                var text = split.ToElementsSplitByCharacter(' ', 2);
                var notToMe = split.ToElementsSplitByCharacter(' ', 1);

                if (Prefs.censor_chat)
                {
                    text = Profanity.Censor(text);
                    notToMe = Profanity.Censor(notToMe);
                }

                GameScene.AddPmChat(from, to, text, ConvertColor(chat.Color));
                // The recipient name is remembered as the last private-message partner.
                GameScene.GameUI.LastPm = to;

                // The "/p" bubble is shown over the chat's owner, which is either the local player
                // or the first character with a matching GameId.
                if (Shared.Player?.GameId == chat.OwnerId)
                {
                    Shared.Player?.ShowChatBox($"/p{notToMe}");
                }
                else
                {
                    foreach (var character in GetCharacters())
                    {
                        if (character.GameId == chat.OwnerId)
                        {
                            character.ShowChatBox($"/p{notToMe}");
                            break;
                        }
                    }
                }
            }
            else if (chat.Text.StartsWith("/g")) //Guild
            {
                // Guild chat identifies the sender by name rather than id, both for the log entry
                // and for the bubble.
                if (!Prefs.draw_guild_chat)
                    return;

                chat.Text = chat.Text.Substring(2);
                var split = chat.Text.FromElementsSplitByCharacter(' ', a => a).ToArray();

                var from = split[0];
                var message = split.ToElementsSplitByCharacter(' ', 1);

                if (Prefs.censor_chat)
                {
                    message = Profanity.Censor(message);
                    // The full text is censored as well, because the bubble below shows all of
                    // chat.Text, not just the message part.
                    chat.Text = Profanity.Censor(chat.Text);
                }

                GameScene.AddGuildChat(from, message ?? "", ConvertColor(chat.Color));

                if (Shared.Player?.Name == from)
                {
                    Shared.Player?.ShowChatBox($"/g{chat.Text}");
                }
                else
                {
                    foreach (var character in GetCharacters())
                    {
                        if (character.Name == from)
                        {
                            character.ShowChatBox($"/g{chat.Text}");
                            break;
                        }
                    }
                }
            }
            else if (chat.Text.StartsWith("/i")) // invite guild
            {
                chat.Text = chat.Text.Substring(2);
                var split = chat.Text.FromElementsSplitByCharacter(' ', a => a).ToArray();
                // The first element and the last element are passed as the two arguments of the
                // join-guild request, and the full text is also written to chat.
                var type = split[0];
                var extra = split[split.Length - 1];
                GameScene.AddChat(null, chat.Text, ConvertColor(chat.Color));
                GameScene.GameUI.RequestsManager.AddRequest(new JoinGuildRequest(type, extra, GameScene.GameUI.RequestsManager.RequestSize, GameScene.GameUI.RequestsManager));
            }
            else if (chat.Text.StartsWith("/r")) //Reply
            {
                // For a reply, the name is the second element and the text starts at the third.
                // The bubble always goes on the local player, prefixed with "/p ".
                chat.Text = chat.Text.Substring(2);
                var split = chat.Text.FromElementsSplitByCharacter(' ', a => a).ToArray();
                var name = split[1];
                var text = split.ToElementsSplitByCharacter(' ', 2);

                if (Prefs.censor_chat)
                    text = Profanity.Censor(text);

                GameScene.AddChat(null, name + " " + text, ConvertColor(chat.Color));
                Shared.Player.ShowChatBox("/p " + text);
            }
        }

        /// <summary>
        /// Wraps local text with owner id -1 and sends it through the normal routing, so text
        /// starting with "/" is handled as a command.
        /// </summary>
        public void AddChat(string text, GameColor color)
        {
            var chat = new ChatItem
            {
                OwnerId = -1,
                Text = text,
                Color = color
            };
            Shared.ProcessChat(chat);
        }

        public void ProcessChat(ChatItem chat)
        {
            // Chat with colour R 0, G 255, B 255 is dropped when the DrawPrivateChat option is
            // off, whatever its owner.
            if (chat.Color.B == 255 && chat.Color.G == 255 && chat.Color.R == 0 &&
                !Prefs.LoadOption(Options.DrawPrivateChat).GetValue<bool>())
                return;

            switch (chat.OwnerId)
            {
                // Negative owner ids are system senders. -1 is local or unnamed chat, and -2 to -5
                // are shown under fixed speaker names.
                case -1:
                    if (chat.Text.StartsWith("/"))
                    {
                        ProcessSpecialSelfChat(chat);
                        return;
                    }

                    if (!string.IsNullOrEmpty(chat.Icon))
                        GameScene.AddChatWithIcon(chat.Icon, null, chat.Text, ConvertColor(chat.Color));
                    else
                        GameScene.AddChat(null, chat.Text, ConvertColor(chat.Color));
                    return;
                case -2:
                    GameScene.AddChat("Darza", chat.Text, ConvertColor(chat.Color));
                    return;
                case -3:
                    GameScene.AddChat("The Harbinger", chat.Text, ConvertColor(chat.Color));
                    return;
                case -4:
                    GameScene.AddChat("Reaper", chat.Text, ConvertColor(chat.Color));
                    return;
                case -5:
                    GameScene.AddChat("Vesta, Axis Gatesguard", chat.Text, ConvertColor(chat.Color));
                    return;
            }

            // Chat from an object id that is not known locally is dropped.
            if (!Objects.TryGetValue(chat.OwnerId, out var obj))
                return;

            if (obj is Character c)
            {
                // A character's slash-prefixed text is handled as a command, before mute and
                // censoring are checked.
                if (chat.Text.StartsWith("/"))
                {
                    ProcessSpecialSelfChat(chat);
                    return;
                }

                if (c.Muted)
                    return;

                if (Prefs.censor_chat)
                    chat.Text = Profanity.Censor(chat.Text);

                obj.ShowChatBox(chat.Text);
                GameScene.AddChat(c.Name, chat.Text, ConvertColor(chat.Color), true, c.Platform, c.ShieldTier,
                    c.Rank == 4,c.Title);

                // Keeps up to 5 recent speaker names, most recent first, with no duplicates and
                // never the local player. For example, with [A,B,C,D,E], if B speaks the list
                // becomes [B,A,C,D,E]; if a new name F speaks, E is dropped and the list becomes
                // [F,A,B,C,D].
                if (Player != null && !Player.Name.Equals(c.Name))
                {
                    if (RecentPlayerChats.Contains(c.Name))
                        RecentPlayerChats.RemoveAt(RecentPlayerChats.IndexOf(c.Name));

                    if (RecentPlayerChats.Count == 5)
                        RecentPlayerChats.RemoveAt(4);

                    RecentPlayerChats.Insert(0, c.Name);
                }
            }
            else
            {
                var from = obj.Data.Id;

                // For entities, an NPC or NoChat flag keeps the line out of the chat log, and
                // NoBubble suppresses the speech bubble.
                if (obj is Entity entity && entity.Data is EntityData data)
                {
                    if (!entity.Npc && !data.NoChat)
                        GameScene.AddChat(from, chat.Text, ConvertColor(chat.Color));

                    if (!data.NoBubble)
                        obj.ShowChatBox(chat.Text);

                    return;
                }

                // Any other object type gets both a bubble and a log line, credited to its data
                // id.
                obj.ShowChatBox(chat.Text);

                GameScene.AddChat(from, chat.Text, ConvertColor(chat.Color));
            }
        }

        /// <summary>
        /// An alpha of 0 is treated as "no colour" and becomes white, so a fully transparent colour
        /// is never shown as such.
        /// </summary>
        public static Color ConvertColor(GameColor color)
        {
            if (color.A == 0)
                return Color.White;

            return new Color(color.R, color.G, color.B, color.A);
        }

        private void ProcessProjectiles(GmProjectiles projectiles)
        {
            // Without a player, nothing is acknowledged or spawned.
            if (Player == null)
                return;

            // The acknowledgement goes out before any projectile is spawned and carries the
            // player's current position.
            Client.SendPacket(new GmProjectilesAck()
            {
                ProjectileId = projectiles.ProjectilesId,
                Time = ClientTime,
                Position = Player.GamePoint
            });

            var opacity = Prefs.LoadOption(Options.AllyProjectileOpacity).GetValue<float>();

            foreach (var proj in projectiles.Projectiles)
            {
                if (Objects.TryGetValue(proj.OwnerId, out var obj))
                {
                    if (obj is Entity f)
                    {
                        // Non-character owners always fire, and the player's own shots always
                        // show. Other characters' shots show only when the ally-bullet setting is
                        // on, and projectiles from characters use the ally opacity option instead
                        // of 1.
                        if (!(f is Character) || f is Player || _drawAllyBullets.GetValue<bool>())
                        {
                            var curOpacity = 1f;
                            if (f is Character)
                                curOpacity = opacity;

                            f.ShootProjectile(proj, curOpacity);
                        }
                    }
                }
            }

            // Area effects skip the ally filter and show for any known entity owner.
            foreach (var aoe in projectiles.Aoes)
            {
                if (Objects.TryGetValue(aoe.OwnerId, out var obj))
                {
                    if (obj is Entity f)
                        f.ShootAoe(aoe);
                }
            }
        }

        private void ProcessChallengeUpdated(GmChallengeUpdated ch)
        {
            // The first time a challenge is seen it is only stored, with no completion display,
            // even if its tier is above zero.
            if (!Player.Challenges.TryGetValue(ch.Challenge, out var pCh))
            {
                pCh = new ChallengeInfo()
                {
                    Id = ch.Challenge,
                    Tier = ch.Tier,
                    Value = ch.Value
                };
                Player.Challenges[ch.Challenge] = pCh;
                return;
            }
            
            pCh.Value = ch.Value;
            // The entry is written back after each change, so the dictionary holds the new values
            // whether ChallengeInfo is a class or a struct.
            Player.Challenges[pCh.Id] = pCh;

            // The stored tier only ever rises, and each rise shows a completion display on UI
            // layer 1000.
            if (ch.Tier > pCh.Tier)
            {
                pCh.Tier = ch.Tier;
                Player.Challenges[pCh.Id] = pCh;

                var challengeComplete = new ChallengeCompleteDisplay(Scene.Size, pCh)
                {
                    Layer = 1000,
                    ParentAnchor = new Vector2(0.5f, 0.75f)
                };
                Scene.UI.AddChild(challengeComplete);
            }
        }

        private void ProcessPlayEffect(GmPlayEffect play)
        {
            switch (play.Effect)
            {
                case ParticleEffects.Blast:
                    PlayBlast(new Vector3(play.Position.X, play.Position.Y, 0f), play.Area, Color.White);
                    break;
                case ParticleEffects.BombEffect:
                    // A bomb effect needs a known anchor object; otherwise the whole effect is
                    // skipped.
                    if (!Objects.TryGetValue(play.OnObject, out var obj))
                        return;

                    PlayBomb(play.Delay, obj.Position, new Vector3(play.Position.X, play.Position.Y, 0f),
                        Color.Yellow, play.Area);
                    break;
                case ParticleEffects.VoidTiles:
                    Tilemap.StartVoidTiles();
                    break;
                case ParticleEffects.TeleportLines:
                    var obId = play.OnObject;

                    // X is truncated to an int, and a Y of exactly zero is replaced by 1 before
                    // being passed on.
                    var x = (int) play.Position.X;

                    var y = play.Position.Y;
                    if (Utils.Equals(y, 0f)) y = 1;

                    var radius = play.Area;

                    PlayTether(obId, x, radius, play.Colors, y);
                    break;
                case ParticleEffects.CoinToss:
                    PlayCoinToss(play.OnObject, play.Position);
                    break;
                case ParticleEffects.Blessed:
                    // A nonzero Delay is read as true for the final flag passed to PlayBlessed.
                    PlayBlessed(play.OnObject, play.Position, play.Area, play.Duration, Convert.ToBoolean(play.Delay));
                    PlayBlastColored(new Vector3(play.Position.X, play.Position.Y, 0f), play.Area, ColorUtils.GetColor("#6b74d6"));
                    break;
                case ParticleEffects.Enraged:
                    PlayEnraged(play.OnObject, play.Position, play.Area, play.Duration, Convert.ToBoolean(play.Delay));
                    PlayBlastColored(new Vector3(play.Position.X, play.Position.Y, 0f), play.Area, ColorUtils.GetColor("#cccccc"));
                    break;
                case ParticleEffects.AreaOfEffectWarning:
                    PlayAOEWarning(play.OnObject, play.Position, play.Area, play.Duration, play.Delay);
                    break;
                case ParticleEffects.Emote:
                    PlayEmote((short) play.OnObject, play.Position);
                    break;
                case ParticleEffects.SoulArchery:
                    var savedArea = play.Area;
                    var savedDelay = play.Delay;
                    // Colour channels are scaled from 0-255 down to 0-1 and alpha is dropped, so
                    // the colours are opaque. The Z component of the position carries Delay rather
                    // than a height.
                    var colors = play.Colors.Select(a => new Color(a.R / 255.0f, a.G / 255.0f, a.B / 255.0f)).ToArray();

                    PlaySAO(play.OnObject, new Vector3(play.Position.X, play.Position.Y, savedDelay), colors, savedArea);
                    break;
                case ParticleEffects.Charge:
                    var newArea = play.Area;
                    var newDuration = play.Duration;
                    // Unlike the Soul Archery case, Z stays 0 here and the duration is passed
                    // separately.
                    var newColors = play.Colors.Select(a => new Color(a.R / 255.0f, a.G / 255.0f, a.B / 255.0f))
                        .ToArray();

                    PlayCharge(play.OnObject, new Vector3(play.Position.X, play.Position.Y, 0f), newArea, newDuration,
                        newColors);
                    break;
                case ParticleEffects.GemBreak:
                    PlayGemConsume(play.OnObject, play.ObjectType);
                    break;
                case ParticleEffects.GemBoof:
                    float GemBreakArea = play.Area;
                    float GemBreakDuration = play.Delay;
                    // As with Soul Archery, Delay travels in the Z component and colours lose
                    // their alpha.
                    Color[] _GemBreakColor = play.Colors.Select(a => new Color(a.R / 255.0f, a.G / 255.0f, a.B / 255.0f)).ToArray();
                    
                    PlayGemBoof(play.OnObject, new Vector3(play.Position.X, play.Position.Y, GemBreakDuration), GemBreakArea, _GemBreakColor);
                break;
            }
        }

        private void ProcessMessages(GmMessages messages)
        {
            // Messages from unknown owners are dropped, and colours go through
            // GameFormats.ConvertColor, not this class's converter.
            foreach (var chat in messages.Chats)
            {
                if (Objects.TryGetValue(chat.OwnerId, out var obj))
                    ShowMessage(obj, chat.Text, GameFormats.ConvertColor(chat.Color));
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 screenPoint) => FromSceneSelf(screenPoint);

        public void SetWorldRotation(float rotation)
        {
            // Caches the sine and cosine of the rotation for other code, and stores it as
            // PlayerWorldRotation, which the camera handlers restore when the cutscene angle is
            // -1.
            WorldRotation = new Angle(rotation, true).Radians;
            BaseNode.Rotation = WorldRotation;
            WorldSin = (float) Math.Sin(WorldRotation);
            WorldCos = (float) Math.Cos(WorldRotation);
            PlayerWorldRotation = WorldRotation;
        }

        public void SetWorldRotationForCutscene(float rotation)
        {
            // Same as SetWorldRotation except that PlayerWorldRotation is left untouched, so the
            // player's rotation can be restored after a cutscene.
            WorldRotation = new Angle(rotation, true).Radians;
            BaseNode.Rotation = WorldRotation;
            WorldSin = (float)Math.Sin(WorldRotation);
            WorldCos = (float)Math.Cos(WorldRotation);
        }

        public void SetCameraOffset()
        {
            // Toggles the offset, saves it to the preferences, flushes the settings, and then
            // applies it.
            CameraOffset = !CameraOffset;
            Prefs.camera_offset = CameraOffset;
            GameSettings.Flush();
            SetBaseNodeOffset();
        }

        private void SetBaseNodeOffset()
        {
            // Switches the base node between the offset position and the stored default position.
            if (CameraOffset)
            {
                BaseNode.Position = baseNodeOffsetPosition;
            }
            else
            {
                BaseNode.Position = _baseNodePosition;
            }
        }
    }
}
