/*
 * Turns server game packets into client-side changes, runs the tooltip swap sequence, and spawns
 * visual effect nodes. Each packet handler casts the packet to its concrete type and queues the
 * real work through RunOnMainThread, so the handler body only schedules. The ping acknowledgement
 * is the exception: it runs directly on the calling thread. Tooltips move through three shared
 * fields (_nextTooltip, _nextCloseOnNextTouch, _tooltipChanging): a request is stored as pending,
 * the current tooltip closes, and its close callback presents the pending one. Most effect
 * spawners look up a GameObject by id in Objects, return early when it is missing, and add a new
 * node to one of the particle or object layers.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Attainments.SaveData;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.ParticleSystems.Effects;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Game.UI.Mobile.Tooltips;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using WelleMex.Packets.Game;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework.Input;

namespace FensaLia.Darza.Game
{
    public partial class World : Node
    {
        #region Handlers
        /// <summary>
        /// Every handler here returns false once its work is queued. The cast runs on the calling
        /// thread, so a packet of a different type throws InvalidCastException before anything is
        /// queued.
        /// </summary>
        private bool HandleUnlockedClass(GmPacket packet)
        {
            var unlocked = (GmUnlockedClass)packet;
            RunOnMainThread(w =>
            {
                Player.UnlockedClasses.Add(unlocked.Class);
            });
            return false;
        }
        /// <summary>
        /// The death packet is handed whole to PlayerDied on the main thread, with no fields
        /// unpacked here.
        /// </summary>
        private bool HandleDeath(GmPacket packet)
        {
            var death = (GmDeath)packet;
            RunOnMainThread(w =>
            {
                PlayerDied(death);
            });
            return false;
        }

        /// <summary>
        /// Passes only the biome and its levels to NewBiomeDisplay; no other packet data is used.
        /// </summary>
        private bool HandleBiomeDisplay(GmPacket packet)
        {
            var biomeDisplay = (GmBiomeDisplay)packet;
            RunOnMainThread(w =>
            {
                NewBiomeDisplay(biomeDisplay.Biome, biomeDisplay.Levels);
            });
            return false;
        }

        private bool HandleWorldPopup(GmPacket packet)
        {
            var worldPopup = (GmWorldPopup)packet;
            RunOnMainThread(w =>
            {
                NewWorldPopupDisplay(worldPopup.WorldPopupName);
            });
            return false;
        }

        /// <summary>
        /// Attaches a light built from shared game data to an existing object. Ids not present in
        /// Objects are silently ignored.
        /// </summary>
        private bool HandleAddLight(GmPacket packet)
        {
            var light = (GmAddLight)packet;
            RunOnMainThread(w =>
            {
                GameObject o = null;
                // ContainsKey followed by the indexer gives two lookups. If the key is absent, o
                // stays null and the lambda returns before any light is built.
                if (Objects.ContainsKey(light.ObjectId))
                {
                    o = Objects[light.ObjectId];
                }

                if (o == null) return;

                // The light type from the packet selects the template in GameData.Shared.Lights,
                // and LightNode.FromData builds a new node from it for this object.
                var l = LightNode.FromData(GameData.Shared.Lights[light.LightType]);
                o.AddLight(l);
            });
            return false;
        }

        /// <summary>
        /// Calls RemoveAllLights instead of removing one light, so every light on the object goes,
        /// whatever the packet carries besides ObjectId.
        /// </summary>
        private bool HandleRemoveLight(GmPacket packet)
        {
            var light = (GmRemoveLight)packet;
            RunOnMainThread(w =>
            {
                GameObject o = null;
                if (Objects.ContainsKey(light.ObjectId))
                {
                    o = Objects[light.ObjectId];
                }

                if (o == null) return;
                o.RemoveAllLights();
            });
            return false;
        }

        /// <summary>
        /// Sets the single shared shockwave. The node is placed at the packet position with z = 0,
        /// and the same X/Y is copied as a Vector2 into the ShockwaveData along with every tuning
        /// value.
        /// </summary>
        private bool HandleShockwave(GmPacket packet)
        {
            var shockwave = (GmShockwave)packet;
            RunOnMainThread(w =>
            {
                ShockwaveNode.Position = new Vector3(shockwave.Position.X, shockwave.Position.Y, 0);

                Shockwave.SetShockwave(new ShockwaveData
                {
                    Position = new Vector2(shockwave.Position.X, shockwave.Position.Y),
                    Force = shockwave.Force,
                    Size = shockwave.Size,
                    Thickness = shockwave.Thickness,
                    Time = shockwave.Time,
                    ChromaOffset = shockwave.ChromaOffset,
                    ForceDecreaseSpeed = shockwave.ForceDecreaseSpeed,
                    SizeIncreaseSpeed = shockwave.SizeIncreaseSpeed,
                    ThicknessIncreaseSpeed = shockwave.ThicknessIncreaseSpeed,
                    Alpha = shockwave.Alpha,
                    AlphaSpeed = shockwave.AlphaSpeed
                });
            });
            return false;
        }

        /// <summary>
        /// Answers every start-reforge request with exactly one GmStartReforgeAck. Success is true
        /// only when the object exists, is an Enemy, and the world has a player; each failed check
        /// sends Success = false and stops.
        /// </summary>
        private bool HandleStartReforge(GmPacket packet)
        {
            var read = (GmStartReforge)packet;

            RunOnMainThread(w =>
            {
                var ack = new GmStartReforgeAck();
                // The lookups go through the lambda argument w rather than this, unlike most
                // handlers in this file.
                var go = w.GetGameObject(read.ObjId);
                if (go == null)
                {
                    ack.Success = false;
                    Client.SendPacket(ack);
                }
                else
                {
                    var enemy = go as Enemy;
                    if (enemy == null)
                    {
                        ack.Success = false;
                        Client.SendPacket(ack);
                    }
                    else
                    {
                        var player = w.Player;
                        if (player == null)
                        {
                            ack.Success = false;
                            Client.SendPacket(ack);
                        }
                        else
                        {
                            // BeginReforge runs before the ack is sent, so the player is already
                            // in reforge when the server receives Success = true.
                            player.BeginReforge(enemy);
                            ack.Success = true;
                            Client.SendPacket(ack);
                        }
                    }
                }
            });

            return false;
        }

        /// <summary>
        /// The close ack is sent first and unconditionally. EndReforge then runs only if a player
        /// exists, so the server is answered even with no player.
        /// </summary>
        private bool HandleCloseReforge(GmPacket packet)
        {
            RunOnMainThread(w =>
            {
                Client.SendPacket(new GmCloseReforgeAck());
                var player = w.Player;
                if (player != null)
                {
                    player.EndReforge();
                }
            });
            return false;
        }

        /// <summary>
        /// Forwards height, speed and step modifier to the object; an id with no object is dropped.
        /// </summary>
        private bool HandleSetZHeight(GmPacket packet)
        {
            var set = (GmSetZHeight)packet;
            RunOnMainThread(w =>
            {
                var go = GetGameObject(set.ObjectId);
                if(go == null) return;
                go.SetZHeight(set.ZHeight, set.Speed, set.StepModifier);
            });
            return false;
        }

        /// <summary>
        /// Gauges only exist on a GameScene UI. In any other scene the whole update is discarded
        /// and nothing is stored for later.
        /// </summary>
        private bool HandleUpdateInstanceGauges(GmPacket packet)
        {
            var update = (GmUpdateInstanceGauges)packet;
            RunOnMainThread(w =>
            {
                if (!(Scene is GameScene gs)) return;

                foreach (var p in update.InstanceGauges)
                {
                    // Each entry goes to SetGauge with its key, name, max, count and sort value;
                    // how repeated keys are handled is up to GameUI.
                    gs.GameUI.SetGauge(p.Key, p.Name, p.Max, p.Count, p.Sort);
                }
            });
            return false;
        }

        /// <summary>
        /// Removes gauges by name, again only when the scene is a GameScene.
        /// </summary>
        private bool HandleRemoveInstanceGauges(GmPacket packet)
        {
            var remove = (GmRemoveInstanceGauges)packet;
            RunOnMainThread(w =>
            {
                if (!(Scene is GameScene gs)) return;
                foreach (var p in remove.Names)
                {
                    gs.GameUI.RemoveGauge(p);
                }
            });
            return false;
        }

        /// <summary>
        /// Replaces the player's emote set outright instead of merging. Building a HashSet from the
        /// packet list collapses duplicate ids, so [3, 3, 7] becomes {3, 7}.
        /// </summary>
        private bool HandleUpdateEmotes(GmPacket packet)
        {
            var update = (GmUpdateEmotes)packet;

            RunOnMainThread(w =>
            {
                Player.UnlockedEmotes = new HashSet<short>(update.Emotes);
            });

            return false;
        }

        /// <summary>
        /// UpdateEssence receives the essence list and count first; the max-claims value is
        /// assigned afterwards, in the same main-thread pass.
        /// </summary>
        private bool HandleUpdateEssences(GmPacket packet)
        {
            var update = (GmUpdateEssences)packet;

            RunOnMainThread(w =>
            {
                UpdateEssence(update.Essences, update.EssenceCount);
                Player.EssencesMaxClaims = update.EssenceMaxClaims;
            });

            return false;
        }

        private bool HandleDiscoverEssence(GmPacket packet)
        {
            var discover = (GmDiscoverEssence)packet;

            RunOnMainThread(w =>
            {
                DiscoverEssence(discover.EssenceType);
            });

            return false;
        }

        /// <summary>
        /// Any alert already open is closed first, so only the newest disconnect alert stays on
        /// screen. The cast is done inside the lambda, unlike most handlers here.
        /// </summary>
        private bool HandleFailure(GmPacket packet)
        {
            RunOnMainThread(w =>
            {
                var gm = (GmFailure)packet;

                _alert?.Close();

                _alert = Alert.Present(Scene, "Disconnected", gm.Message, null, "Okay");
            });

            return false;
        }

        /// <summary>
        /// Runs immediately on the receiving thread with no RunOnMainThread. Stop freezes the
        /// elapsed time before it is read into Client.Ping. Reset zeroes it so the next measurement
        /// starts clean, and LastPing records when this reply arrived.
        /// </summary>
        private bool HandleCheckPingAck(GmPacket packet)
        {
            _pingStopWatch.Stop();

            Client.Ping = _pingStopWatch.ElapsedMilliseconds;
            Client.LastPing = DateTime.Now;
            _pingStopWatch.Reset();
            return false;
        }

        /// <summary>
        /// A null or empty music name means stop playback. Any other name is passed to
        /// SoundManager.Play as is.
        /// </summary>
        private bool HandleSetMusic(GmPacket packet)
        {
            RunOnMainThread(w =>
            {
                var data = (GmSetMusic)packet;

                if (string.IsNullOrEmpty(data.Music))
                {
                    SoundManager.Stop();
                }
                else
                {
                    SoundManager.Play(data.Music);
                }
            });

            return false;
        }

        /// <summary>
        /// Maps the sound name to a fixed SoundEffects entry, each with its own volume. Names not
        /// listed here play nothing.
        /// </summary>
        private bool HandlePlaySfx(GmPacket packet)
        {
            RunOnMainThread(w =>
            {
                var sfx = (GmPlaySfx)packet;

                if (string.IsNullOrEmpty(sfx.Sfx))
                    return;

                // Each comparison is independent, so a name is tested against every entry. At most
                // one can match because the strings differ.
                if (sfx.Sfx == "uiDungeonComplete") SoundManager.PlaySfx(SoundEffects.uiDungeonComplete, 0.9f);
                if (sfx.Sfx == "sfxFireSwoosh1") SoundManager.PlaySfx(SoundEffects.sfxFireSwoosh1, 0.75f);
                if (sfx.Sfx == "sfxFireSwoosh2") SoundManager.PlaySfx(SoundEffects.sfxFireSwoosh2, 0.75f);
                if (sfx.Sfx == "sfxFireSwoosh3") SoundManager.PlaySfx(SoundEffects.sfxFireSwoosh3, 0.75f);
                if (sfx.Sfx == "sfxFireSwoosh4") SoundManager.PlaySfx(SoundEffects.sfxFireSwoosh4, 0.75f);
                if (sfx.Sfx == "sfxFireSwoosh5") SoundManager.PlaySfx(SoundEffects.sfxFireSwoosh5, 0.75f);
                if (sfx.Sfx == "sfxFireSwoosh6") SoundManager.PlaySfx(SoundEffects.sfxFireSwoosh6, 0.75f);
                if (sfx.Sfx == "sfxFireSwoosh7") SoundManager.PlaySfx(SoundEffects.sfxFireSwoosh7, 0.75f);

                if (sfx.Sfx == "sfxEnchanted") SoundManager.PlaySfx(SoundEffects.sfxEnchanted, 0.65f);
                if (sfx.Sfx == "sfxUnsheathed") SoundManager.PlaySfx(SoundEffects.sfxUnsheathed, 0.65f);
                if (sfx.Sfx == "sfxHolySlash") SoundManager.PlaySfx(SoundEffects.sfxHolySlash, 0.65f);
                if (sfx.Sfx == "sfxEnchantedUnsheathed") SoundManager.PlaySfx(SoundEffects.sfxEnchantedUnsheathed, 0.65f);

                if (sfx.Sfx == "uiLevelUp") SoundManager.PlaySfx(SoundEffects.uiLevelUp, 0.65f);

                // Unlike the others, this entry passes no volume, so PlaySfx uses its own default.
                if (sfx.Sfx == "deathDragon1") SoundManager.PlaySfx(SoundEffects.deathDragon1);


            });

            return false;
        }

        /// <summary>
        /// Overwrites DarzaWindow.DarzaTime.RealTime with the server's game time. Nothing is
        /// interpolated here.
        /// </summary>
        private bool HandleSetGameTime(GmPacket packet)
        {
            RunOnMainThread(w =>
            {
                var sfx = (GmSetGameTime)packet;
                DarzaWindow.DarzaTime.RealTime = sfx.GameTime;
            });

            return false;
        }

        /// <summary>
        /// Stores or replaces one attainment's save data, keyed by its type, then rebuilds the
        /// category grouping from scratch.
        /// </summary>
        private bool HandleUpdateAttainmentSaveData(GmPacket packet)
        {
            RunOnMainThread(w =>
            {
                var data = (GmUpdateAttainmentSaveData)packet;
               
                Player.AttainmentsSaveData[data.Data.Type] = data.Data;
            
                // Clearing first means categories are rebuilt from every saved entry, not only the
                // one just updated. Groups left from earlier packets cannot go stale.
                Player.CategorizedAttainmentsSaveData.Clear();

                foreach (var sd in Player.AttainmentsSaveData.Values)
                {
                    // Saved entries whose type has no definition in Player.Attainments are skipped
                    // and appear in no category. Example: saves A (cat 1), B (cat 1), C (cat 2)
                    // and D (undefined) give cat 1 = [A, B] and cat 2 = [C], with D left out.
                    if (Player.Attainments.TryGetValue(sd.Type, out var a))
                    {
                        if (!Player.CategorizedAttainmentsSaveData.TryGetValue(a.Category, out var sds))
                        {
                            sds = new List<AttainmentSaveData>();
                        }
                        sds.Add(sd);
                        // Writing the list back is needed for a newly created list; for an
                        // existing one it reassigns the same instance.
                        Player.CategorizedAttainmentsSaveData[a.Category] = sds;
                    }
                }
            });

            return false;
        }

        /// <summary>
        /// Acknowledges with the player's current position and ClientTime before applying the move,
        /// so the server learns where the move started.
        /// </summary>
        private bool HandleMoveToward(GmPacket packet)
        {
            RunOnMainThread(w =>
            {
                // With no shared player there is nothing to move and no ack is sent.
                if (Shared.Player == null) return;
                var player = Shared.Player;
                var position = player.Position;
                var pos = new GamePoint(position.X, position.Y);

                Client.SendPacket(new GmMoveTowardsAck
                {
                    CurrentPosition = pos,
                    Time = ClientTime
                });

                var move = (GmMoveTowards)packet;
                player.MovingTowards = true;
                player.MovingTowardsStart = pos;
                // The packet position is an offset added to the current position, not an absolute
                // target.
                player.MovingTowardsPosition = pos + move.Position;
                player.MovingTowardsSpeed = move.Speed;
                // Distance over speed gives seconds, and the next line turns that into whole
                // milliseconds. Example: an offset of (3, 4) at speed 5 gives a distance of 5, 1
                // second, and MovingTowardsTime = 1000. A speed of 0 makes the float division
                // yield infinity or NaN before the int cast.
                var totalTime = pos.Distance(player.MovingTowardsPosition) / (float)player.MovingTowardsSpeed;
                player.MovingTowardsTime = (int)(totalTime * 1000);
                // The start time is set to the same total duration, so both fields begin equal.
                player.MovingTowardsStartTime = player.MovingTowardsTime;
            });

            return false;
        }

        #endregion

        /// <summary>
        /// Asking for the tooltip already on screen does nothing. Otherwise the value becomes the
        /// pending tooltip. With none open it is presented at once; with one open, the current
        /// tooltip closes and its close callback presents the pending one.
        /// </summary>
        public void ShowTooltip(object value, bool closeOnNextTouch = false)
        {
            if (CurrentTooltip != null && CurrentTooltip.ValueEquals(value))
            {
                return;
            }

            _nextTooltip = value;
            _nextCloseOnNextTouch = closeOnNextTouch;

            if (CurrentTooltip == null)
            {
                PresentNextTooltip();
            }
            else
            {
                // While a swap is already running, only the pending value is replaced. The
                // callback already scheduled will show this latest request, so the newest request
                // wins.
                if (!_tooltipChanging)
                {
                    CloseTooltip();
                }
            }
        }

        /// <summary>
        /// Closes only when the open tooltip matches value, so a caller cannot close a tooltip that
        /// belongs to something else.
        /// </summary>
        public void CloseTooltipIfPresent(object value)
        {
            if (CurrentTooltip != null && CurrentTooltip.ValueEquals(value))
            {
                CloseTooltip();
            }
        }

        /// <summary>
        /// The flag stops a second close from starting during a swap. Close is given
        /// PresentNextTooltip as its completion, which is where the flag is cleared and any pending
        /// tooltip is shown.
        /// </summary>
        public void CloseTooltip()
        {
            if (_tooltipChanging) return;
            _tooltipChanging = true;
            CurrentTooltip?.Close(PresentNextTooltip);
        }

        /// <summary>
        /// Detaches and forgets the old tooltip and clears the swap flag before deciding whether to
        /// show anything new.
        /// </summary>
        private void PresentNextTooltip()
        {
            if (CurrentTooltip != null)
            {
                CurrentTooltip.RemoveFromParent();
                CurrentTooltip = null;
            }
            _tooltipChanging = false;

            switch (_nextTooltip)
            {
                case null:
                // A null pending value or a blank Item ends the swap with no tooltip on screen.
                case Item { IsBlank: true }:
                    return;
                default:
                    CurrentTooltip = CreateTooltip(_nextTooltip);
                    // With close-on-next-touch, the tooltip is marked to end on the next tap, and
                    // its touch-end handler closes it through the shared world.
                    if (CurrentTooltip != null) CurrentTooltip.TouchEndOnNextTap = _nextCloseOnNextTouch;
                    if (_nextCloseOnNextTouch && CurrentTooltip != null)
                    {
                        CurrentTooltip.OnTouchEnd = (n, t, c) =>
                        {
                            Shared.CloseTooltip();
                        };
                    }
                    // The pending fields are cleared before the null check, so a value that
                    // produced no tooltip is not retried.
                    _nextTooltip = null;
                    _nextCloseOnNextTouch = false;
                    if (CurrentTooltip == null) return;
                    // Layer 1001 is assigned before the tooltip is added to its parent.
                    CurrentTooltip.Layer = 1001;
                    CurrentTooltip.Open();
                    var baseType = CurrentTooltip.GetType().BaseType;
                    // Desktop tooltips go on the tooltip layer and all others on the scene UI. The
                    // test compares the direct base type's generic definition with
                    // DesktopTooltip<>. GetGenericTypeDefinition throws InvalidOperationException
                    // when that base type is not generic.
                    if (baseType != null && baseType.GetGenericTypeDefinition().IsAssignableFrom(typeof(DesktopTooltip<>)))
                    {
                        GameScene.TooltipLayer.AddChild(CurrentTooltip);
                    }
                    else
                    {
                        GameScene.UI.AddChild(CurrentTooltip);
                    }

                    break;
            }
        }

        /// <summary>
        /// Tries the mobile factory first and falls back to the desktop one. The result is null
        /// when neither recognises the value.
        /// </summary>
        public Tooltip CreateTooltip(object value)
        {
            var tt = MobileTooltip<object>.CreateTooltip(GameScene.Size, value);
            if (tt == null)
            {
                tt = DesktopTooltip<object>.CreateTooltip(GameScene.Size, value);
            }

            return tt;
        }

        /// <summary>
        /// Only a desktop tooltip is changed here: it ignores the mouse and is moved to the given
        /// position. A mobile tooltip is returned exactly as its factory made it.
        /// </summary>
        public Tooltip CreateTooltipNoMouse(object value, Vector2 position)
        {
            var tt = MobileTooltip<object>.CreateTooltip(GameScene.Size, value);
            if (tt == null)
            {
                tt = DesktopTooltip<object>.CreateTooltip(GameScene.Size, value);
                if (tt != null)
                {
                    tt.IgnoreMouse = true;
                    tt.MoveToMouse(Scene, position);
                }
            }

            return tt;
        }


        #region Create Effects

        /// <summary>
        /// Nothing is spawned when hit effects are off in Prefs or the object is out of sight. The
        /// effect reaches GameObjectLayer through the callback given to CapacityContainer.Add, not
        /// by a direct AddChild.
        /// </summary>
        public void CreateHitEffect(GameObject go, Projectile proj = null)
        {
            if (!Prefs.show_hit_effects) return;
            if (!go.InSight) return;
            CapacityContainer.Add(new HitEffect(go, proj), n => { GameObjectLayer.AddChild(n); });
        }

        /// <summary>
        /// Unlike its neighbours this has no null check: an unknown id still spawns the effect with
        /// a null object on the top particle layer.
        /// </summary>
        public void PlaySAO(int objectId, Vector3 position, Color[] colors, float size)
        {
            GameObject o = null;
            if (Objects.ContainsKey(objectId))
            {
                o = Objects[objectId];
            }

            var sao = new SAOEffect(o, colors, size) {Position = position};
            TopParticleLayer.AddChild(sao);
        }

        /// <summary>
        /// Needs a live object; the gem burst is placed at the given position on the object layer.
        /// </summary>
        public void PlayGemBoof(int objectId, Vector3 position, float size, Color[] colors)
        {
            GameObject o = null;
            if (Objects.ContainsKey(objectId))
            {
                o = Objects[objectId];
            }

            if (o == null) return;

            var sao = new GemEffect(o, size, colors) {Position = position};
            GameObjectLayer.AddChild(sao);
        }

        /// <summary>
        /// Needs a live object. The charge-up effect takes radius, duration and colours and sits on
        /// the top particle layer.
        /// </summary>
        public void PlayCharge(int objectId, Vector3 position, float radius, float duration, Color[] colors)
        {
            GameObject o = null;
            if (Objects.ContainsKey(objectId))
            {
                o = Objects[objectId];
            }

            if (o == null)
            {
                return;
            }

            var effect = new ChargeUpEffect(o, radius, duration, colors) {Position = position};
            TopParticleLayer.AddChild(effect);
        }

        /// <summary>
        /// Ignores any position from the caller and starts the effect at the object's current
        /// position.
        /// </summary>
        public void PlayGemConsume(int objectId, short gemType)
        {
            GameObject o = null;
            if (Objects.ContainsKey(objectId))
            {
                o = Objects[objectId];
            }

            if (o == null)
            {
                return;
            }

            var effect = new ConsumeGemEffect(o, gemType) {Position = o.Position};
            GameObjectLayer.AddChild(effect);
        }

        /// <summary>
        /// The second colour is fixed to OrangeRed. PlayBlastColored passes the given colour for
        /// both instead.
        /// </summary>
        public void PlayBlast(Vector3 position, float radius, Color color)
        {
            var effect = new BlastEffect(radius, color, Color.OrangeRed) {Position = position};
            BottomParticleLayer.AddChild(effect);
        }

        public void PlayBlastColored(Vector3 position, float radius, Color color)
        {
            var effect = new BlastEffect(radius, color, color) {Position = position};
            BottomParticleLayer.AddChild(effect);
        }

        /// <summary>
        /// Spawns two nodes, both placed at target. The bomb gets start, target and delay on the
        /// top layer. The circle effect gets the start position, radius and the same delay on the
        /// object layer, so both are timed together.
        /// </summary>
        public void PlayBomb(float delay, Vector3 position, Vector3 target, Color color, float radius)
        {
            var effect = new BombEffect(delay, position, target, Color.OrangeRed, color)
            {
                Position = target 
            };
            TopParticleLayer.AddChild(effect);

            var ge = new GuildBannerEffect(position, radius, Color.Orange, Color.Black, delay, AoeParticles.Circle)
            {
                Position = target
            };
            GameObjectLayer.AddChild(ge);
        }

        /// <summary>
        /// Both the tethered object and its owner must exist, but the effect itself receives the
        /// ids, not the objects.
        /// </summary>
        public void PlayTether(int objectId, int ownerId, float duration, GameColor[] colors, float scale)
        {
            GameObject obj = null;
            GameObject owner = null;
            if (Objects.ContainsKey(objectId))
            {
                obj = Objects[objectId];
            }

            if (Objects.ContainsKey(ownerId))
            {
                owner = Objects[ownerId];
            }

            if (obj == null || owner == null)
            {
                return;
            }

            // With a bound of 1 the body runs once with i = 0. The random offset branch is not
            // taken, so the single effect gets Vector2.Zero.
            for (int i = 0; i < 1; i++)
            {
                Vector2 offset = Vector2.Zero;
                if (i != 0)
                {
                    offset = new Vector2(((float)dRandom.NextDouble(0d, 1d) - 0.5f) / 3f, ((float)dRandom.NextDouble(0d, 1d) - 0.5f) / 3f);
                }
                var effect = new TetherEffect(objectId, ownerId, duration, offset, colors, scale) {Position = obj.Position};
                TopParticleLayer.AddChild(effect);
            }

        }

        /// <summary>
        /// The coin travels from the object's position to the target point at z = 0.
        /// </summary>
        public void PlayCoinToss(int objectId, GamePoint to)
        {
            GameObject o = null;
            if (Objects.ContainsKey(objectId))
            {
                o = Objects[objectId];
            }

            if (o == null)
            {
                return;
            }

            var effect = new TossCoinEffect(o.Position, new Vector3(to.X, to.Y, 0)) { Position = o.Position };
            TopParticleLayer.AddChild(effect);
        }

        /// <summary>
        /// When followPlayer is false the object is dropped, so the effect stays at pos. An unknown
        /// id also leaves it null, even with followPlayer set.
        /// </summary>
        public void PlayBlessed(int objectId, GamePoint pos, float area, float duration, bool followPlayer)
        {

            GameObject o = null;
            if (Objects.ContainsKey(objectId))
            {
                o = Objects[objectId];
            }

            if (!followPlayer)
            {
                o = null;
            }

            var effect = new BlessedEffect(o, area, duration) { Position = new Vector3(pos.X, pos.Y, 0) };
            GameObjectLayer.AddChild(effect);

        }

        /// <summary>
        /// Same object rule as PlayBlessed: only a found object with followPlayer set is handed to
        /// the effect.
        /// </summary>
        public void PlayEnraged(int objectId, GamePoint pos, float area, float duration, bool followPlayer)
        {


            GameObject o = null;
            if (Objects.ContainsKey(objectId))
            {
                o = Objects[objectId];
            }

            if (!followPlayer)
            {
                o = null;
            }

            var effect = new EnragedEffect(o, area, duration) { Position = new Vector3(pos.X, pos.Y, 0) };
            GameObjectLayer.AddChild(effect);

        }

        /// <summary>
        /// Needs a live object. The float type value goes straight to AOEWarningEffect.
        /// </summary>
        public void PlayAOEWarning(int objectId, GamePoint pos, float area, float duration, float type)
        {
            GameObject o = null;
            if (Objects.ContainsKey(objectId))
            {
                o = Objects[objectId];
            }

            if (o == null)
            {
                return;
            }

            var effect = new AOEWarningEffect(o, area, duration, type) { Position = new Vector3(pos.X, pos.Y, 0) };
            GameObjectLayer.AddChild(effect);
        }

        /// <summary>
        /// The emote id indexes GameData.Shared.Items. The node is placed at z = 1, while the other
        /// ground effects here use 0.
        /// </summary>
        public void PlayEmote(short emoteType, GamePoint pos)
        {
            var emote = new EmoteNode(GameData.Shared.Items[emoteType])
            {
                Position = new Vector3(pos.X, pos.Y, 1)
            };
            TopParticleLayer.AddChild(emote);
        }

        /// <summary>
        /// Reads _walls directly with no clamping, so callers must pass coordinates within its
        /// bounds.
        /// </summary>
        public bool WallExists(int x, int y)
        {
            return _walls[x, y];
        }
        #endregion
    }
}
