/*
 * Moves the local player each frame from input or a server-driven move-toward, and samples the
 * tile collision grids so it slides along walls. It fires the equipped weapon, reports finished
 * move-towards and escape presses to the server, and rebuilds the world when map info arrives.
 * Objects are placed in render layers by AddObject and indexed into per-kind dictionaries and
 * collision grids by SortObject; RemoveObject and UnsortObject undo both steps. ClearWorld and
 * NewWorld must run in that order after MapInfo is stored, because NewWorld sizes the tilemap,
 * minimap and collision grids from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Data.Map;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using WelleMex;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.Objects.Containers;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.ParticleSystems.Weather;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Darza.Game.UI.Mobile;
using FensaLia.Darza.Networking;
using FensaLia.Data;
using FensaLia.Graphics;
using static FensaLia.Graphics.DarzaWindow;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Rectangle = Microsoft.Xna.Framework.Rectangle;

namespace FensaLia.Darza.Game
{
    public partial class World : Node
    {
        /// <summary>
        /// Runs once per frame. Elapsed is in seconds, as the move-toward timer subtracts elapsed
        /// times 1000 from a millisecond count. When something moves the player, one step is built,
        /// checked against collision and applied either to the player or to the object being
        /// manipulated. Otherwise the move vector decays with a zero input.
        /// </summary>
        private void CheckInput(float elapsed, float animationElapsed)
        {
            if (GameScene.GameInput.Moving || Player.Sliding() || Player.MovingTowards)
            {
                // Dizzy turns stick or key input by a quarter turn (minus pi over two radians).
                // Slide movement is not turned.
                float bonus = Player.HasEffect(StatusEffect.Dizzy) ? (-(float)(Math.PI / 2)) : 0;
                Angle moveAngle = GameScene.GameInput.Moving ? GameScene.GameInput.MoveAngle.AddRadians(-WorldRotation + bonus) : new Angle(new GamePoint(Player.SlideVector.X, Player.SlideVector.Y));
                
                // A missing current tile counts as a multiplier of 1 and as tile type 0 below.
                float tileMul = (float)(_currentTile?.Speed ?? 1);
                
                // HasEffect fills the out byte with the effect strength, which feeds
                // TilesPerSecond together with the stat and the other flags.
                Player.Effects.HasEffect(StatusEffect.Speed, out byte speedM);
                Player.Effects.HasEffect(StatusEffect.SpeedBoost, out byte speedBoost);
                float speed = (float)PlayerFunctions.TilesPerSecond(_currentTile?.Type ?? 0, Player.GetStat(PlayerStat.Speed),
                                 speedM, speedBoost, Player.HasEffect(StatusEffect.Slow), Player.HasEffect(StatusEffect.Sluggish), Player.HasEffect(StatusEffect.Speedy), Player.HasEffect(StatusEffect.Energized)) *
                             tileMul;
                
                // Step length is tiles per second times seconds times the input's MoveSpeed
                // factor. For example, 5 tiles/s over 0.016 s at full input moves 0.08 tiles.
                GamePoint moveVec = moveAngle.Position * speed * elapsed * GameScene.GameInput.MoveSpeed;

                Vector3 finalMovement = Player.GetMoveVector(new Vector3(moveVec.X, moveVec.Y, 0), GameScene.GameInput.Moving, elapsed);
                
                //this should fix spastic running when col detection is bad - like long ping
                if (elapsed > .13f)
                    finalMovement = Vector3.Zero;

                //check walking effects - teleport etc.
                bool cancelMove = false;
                // A move-toward replaces the input step entirely. Its speed is scaled by the
                // remaining fraction of its duration, passed through ModifyStep, and it heads
                // along the line from its start to its target.
                if (Player.MovingTowards)
                {
                    float speed2 = XNAUtils.ModifyStep((float)Player.MovingTowardsTime / Player.MovingTowardsStartTime, StepModifier.Linear) * Player.MovingTowardsSpeed;
                    Angle angle = new Angle(Player.MovingTowardsPosition - Player.MovingTowardsStart);
                    GamePoint moveVec2 = angle.Position * speed2 * elapsed;
                    finalMovement = Player.GetMoveVector(new Vector3(moveVec2.X, moveVec2.Y, 0), false, elapsed);

                    // Clamp the step so it never passes the target: with 0.3 tiles left and a
                    // 0.5-tile step, the step is multiplied by 0.6.
                    GamePoint dist = Player.MovingTowardsPosition - Player.GamePoint;
                    float mag = dist.Length;
                    float mag2 = finalMovement.Length();
                    if (mag2 > mag)
                        finalMovement *= mag / mag2;

                    Player.MovingTowardsTime -= (int)(elapsed * 1000);
                    // When the timer runs out, this frame's step is still applied, and cancelMove
                    // later tells the server the move ended.
                    if (Player.MovingTowardsTime <= 0)
                    {
                        Player.MovingTowards = false;
                        Player.WasMoving = true;

                        cancelMove = true;
                    }
                }
                // Once WasMoving is set, later frames contribute no movement here. The frame that
                // ends a move-toward is exempt so its last step lands.
                if (!cancelMove && Player.WasMoving)
                    finalMovement = Vector3.Zero;

                var p = Player.Position + finalMovement;
                var lastP = Player.Position;

                // While manipulating an object, collision is tested from that object's position,
                // and the step moves the object instead of the player.
                if (Manipulating != null)
                {
                    p = Manipulating.Position + finalMovement;
                    lastP = Manipulating.Position;
                }

                // Wall sliding: the full step is tried first, then only the X part, then only the
                // Y part, and otherwise the position stays put. Moving diagonally into a wall
                // therefore keeps the component along the wall.
                if (!CanMoveTo(p, moveAngle))
                {
                    Vector3 attempt = new Vector3(p.X, lastP.Y, 0);
                    if (CanMoveTo(attempt, moveAngle))
                    {
                        p = attempt;
                    }
                    else
                    {
                        attempt = new Vector3(lastP.X, p.Y, 0);
                        if (CanMoveTo(attempt, moveAngle))
                        {
                            p = attempt;
                        }
                        else
                        {
                            p = lastP;
                        }
                    }
                }

                GamePoint newPos = new GamePoint(p.X, p.Y);

                //record position
                GamePoint mv = newPos - _lastRecordedPosition;
                float len = mv.Length;
                if (len >= 0.9f)
                {
                    float ratio = len / 0.9f;
                    GamePoint mv2 = new GamePoint(mv.X / ratio, mv.Y / ratio);
                    _lastRecordedPosition += mv2;
                    _moveRecords.Add(_lastRecordedPosition);
                    while(_lastRecordedPosition.Distance(newPos) >= 0.9f)
                    {
                        _lastRecordedPosition += mv2;
                        _moveRecords.Add(_lastRecordedPosition);
                    }
                }
                
                // The final step, after collision, updates the player's move vector, and the
                // distance really travelled is fed to TPS below.
                Player.UpdateMoveVector(finalMovement, elapsed);

                Vector3 lastPos;
                if (Manipulating != null)
                {
                    lastPos = Manipulating.Position;
                    Manipulating.Position = p;
                } 
                else
                {
                    lastPos = Player.Position;
                    Player.Position = p;
                }

                float tilesPerSecond = XNAUtils.VectorLengthIgnoreZ(p - lastPos);
                // Uses the real displacement, so a step blocked by a wall records 0.
                Player.TPS.Add(tilesPerSecond, 1f, ClientTime);
                
                // The server gets the resting position and client time only after the position has
                // been written above.
                if (cancelMove)
                {
                    Player.StopMovingTowards();

                    Client.SendPacket(new GmMoveTowardFinished()
                    {
                        Position =  Player.GamePoint,
                        Time = ClientTime
                    });
                }
            }
            else
                Player.UpdateMoveVector(new Vector3(0), elapsed);

            Player.Attacking = GameScene.GameInput.Shooting;
            
            // In these named maps auto-shoot never attacks; a manual shoot press still does.
            if (Shared.Name is "The Tavern" or "Vault" or "The Beyond" && GameScene.GameInput.AutoShooting)
                Player.Attacking = false;
                
            if(Player.Attacking)
            {
                Angle shootAngle = GameScene.GameInput.ShootAngle.AddRadians(-WorldRotation);
                // Only slot 0 is checked. The weapon's first projectile decides between a bomb
                // thrown at the mouse's world point and a shot along the stick or mouse angle.
                // Both angles have the world rotation removed so they are in map space.
                if (Player.Items[0] != Item.Blank)
                {
                    Item it = Player.Items[0];
                    if (it.Data is EquipmentData eq)
                    {
                        if (eq.Projectiles.Length > 0)
                        {
                            if (eq.Projectiles[0] is ProjBombDesc bomb)
                            {
                                Vector3 worldPixelPos = Shared.ScreenToWorldPoint(new Vector3(Scene.GetMousePosition(), 0));
                                GamePoint gp = new GamePoint(worldPixelPos.X, worldPixelPos.Y);
                                Player.ShootBomb(ClientTime, it, gp);
                            }
                            else
                            {
                                Player.Shoot(shootAngle.Radians, ClientTime);
                            }
                        }
                    }
                }
            }

            // The flag is cleared before sending, so one press produces one packet.
            if(GameScene.GameInput.Escape)
            {
                GameScene.GameInput.Escape = false;
                Client.SendPacket(new GmEscape());    
            }
        }
        
        /// <summary>
        /// Coordinates are truncated to the tile index they fall in, e.g. 4.97 becomes tile 4.
        /// </summary>
        private bool ValidPosition(float x, float y)
        {
            return ValidPosition((int)x, (int)y);
        }

        /// <summary>
        /// A tile is passable when it lies inside the map and the tilemap allows walking on it.
        /// While something is being manipulated, these are the only checks; otherwise a blocking
        /// object in either the 2D or the 3D grid makes the tile invalid.
        /// </summary>
        private bool ValidPosition(int x, int y)
        {
            if (x < 0 || x >= Tilemap.Width || y < 0 || y >= Tilemap.Height)
                return false;
            if (!Tilemap.CanWalk(x, y))
                return false;
            if (Manipulating != null)
                return true;
            
            StaticObject so = _collisionMap[x, y];
            if (so != null)
                if (Manipulating != so)
                    return false;
            so = _collisionMap3D[x, y];
            if (so != null)
                if (Manipulating != so)
                    return false;
                    
            return true;
        }

        private bool ValidPosition3D(float x, float y)
        {
            return ValidPosition3D((int)x, (int)y);
        }

        /// <summary>
        /// Same bounds and walk checks as ValidPosition, but only the 3D grid counts as a blocker,
        /// so flat blockers are ignored for the wider 3D probe.
        /// </summary>
        private bool ValidPosition3D(int x, int y)
        {
            if (x < 0 || x >= Tilemap.Width || y < 0 || y >= Tilemap.Height)
                return false;
            if (!Tilemap.CanWalk(x, y))
                return false;
            if (Manipulating != null)
                return true;
            if (_collisionMap3D[x, y] != null)
                return false;
                
            return true;
        }
        
        /// <summary>
        /// Out-of-range tiles return null with hit3d false. A 2D blocker wins over a 3D one; when
        /// the 2D cell is empty, hit3d is set to true even if the 3D cell is empty too, so callers
        /// must check the result for null.
        /// </summary>
        public StaticObject ProjectileCollides(int x, int y, out bool hit3d)
        {
            if (x < 0 || x >= Tilemap.Width || y < 0 || y >= Tilemap.Height)
            {
                hit3d = false;
                return null;
            }

            StaticObject so = _collisionMap[x, y];
            hit3d = false;
            if (so == null)
            {
                so = _collisionMap3D[x, y];
                hit3d = true;
            }

            return so;
        }

        /// <summary>
        /// Probes the centre and eight points around it. A point 0.055 tiles away reaching into a
        /// blocked tile is enough to refuse the move: at x = 4.97, x + 0.055 is 5.025, which tests
        /// tile 5.
        /// </summary>
        private bool CanMoveTo(Vector3 position, Angle moveAngle)
        {
            float x = position.X;
            float y = position.Y;

            float buff = 0.055f;

            //Normal 2d collision
            if (!ValidPosition(x, y)) //block itself
                return false;
            if (!ValidPosition(x + buff, y))
                return false;
            if (!ValidPosition(x + buff, y + buff))
                return false;
            if (!ValidPosition(x, y + buff))
                return false;
            if (!ValidPosition(x - buff, y + buff))
                return false;
            if (!ValidPosition(x - buff, y))
                return false;
            if (!ValidPosition(x - buff, y - buff))
                return false;
            if (!ValidPosition(x, y - buff))
                return false;
            if (!ValidPosition(x + buff, y - buff))
                return false;
            
            //3d Collision
            buff = Collision_Buffer;
            if (!ValidPosition3D(x + buff, y))
                return false;
            if (!ValidPosition3D(x + buff, y + buff))
                return false;
            if (!ValidPosition3D(x, y + buff))
                return false;
            if (!ValidPosition3D(x - buff, y + buff))
                return false;
            if (!ValidPosition3D(x - buff, y))
                return false;
            if (!ValidPosition3D(x - buff, y - buff))
                return false;
            if (!ValidPosition3D(x, y - buff))
                return false;
            if (!ValidPosition3D(x + buff, y - buff))
                return false;
                
            return true;
        }
        
        /// <summary>
        /// Handles a new map from the server. MapInfo is assigned before ClearWorld and NewWorld
        /// because both read it, for the UI flag and for the grid size.
        /// </summary>
        private void ProcessMapInfo(GmMapInfo mapInfo)
        {
            ExpectingMapInfo = false;

            Broker.UpdateWorld(mapInfo.Name, mapInfo.Image);
            
            DarzaWindow.DarzaTime.RealTime = mapInfo.GameTime;
            DarzaWindow.DarzaTime.DayNightCycle = mapInfo.DayNightCycle;

            MapInfo = mapInfo;

            Name = mapInfo.Name;
            Space = mapInfo.Space;

            ForceAngle     = mapInfo.ForceAngle;

            // A negative ForceAngle leaves the rotation alone. A value of 0 or more is taken as
            // degrees, e.g. 90 becomes pi over two radians.
            if (ForceAngle >= 0)
                SetWorldRotation(ForceAngle * (float)(Math.PI / 180f));

            ClearWorld();

            NewWorld();

            GameScene.GameUI.NewWorld(MapInfo);

            // These three map names get snow. Any other map drops the weather system here, and
            // NewWorld also resets it when networking is allowed, so ??= then builds a fresh
            // instance.
            if (Name == "Snowy Portal" || Name == "Candy Warp" || Name == "Festive Warp")
            {
                WeatherSystem ??= new SnowWeather(this);
            }
            else
                WeatherSystem = null;

            PostProcessing.SetLightInfluence(mapInfo.LightInfluence);

            // A positive game time takes ambient light from the day/night clock. Any other value
            // uses the map's fixed ambient light.
            if (mapInfo.GameTime > 0)
            {
                PostProcessing.SetAmbientLight(DarzaWindow.DarzaTime.GetColor());
            }
            else if (Name == "The Beyond")
            {
                PostProcessing.SetAmbientLight(mapInfo.AmbientLight);
            }
            else
            {
                PostProcessing.SetAmbientLight(mapInfo.AmbientLight);
            }

            // The ack and the start-update request are sent only after the world has been rebuilt,
            // so that later updates land in the new grids and layers.
            Client.SendPacket(new GmMapInfoAck());
            Client.SendPacket(new GmStartUpdate());
            
            if (mapInfo.ShowWorldDisplay)
            {
                string name = mapInfo.Name;
                string levels = mapInfo.Levels;
                string quote = mapInfo.Quote;
                NewWorldDisplay(name, levels, quote);
            }
        }
        
        /// <summary>
        /// Tears down everything from the previous map. Objects are iterated over array copies
        /// because each RemoveObject call unsorts, which changes the Objects dictionary.
        /// </summary>
        public void ClearWorld()
        {
            GameRenderer.ClearLights();
            ChildrenLights.Clear();
            foreach (GameObject obj in Objects.Values.ToArray())
            {
                // force = true removes each object from its layer at once and skips the fade-out
                // path for static objects.
                RemoveObject(obj, true);
            }

            // Static objects still waiting out a fade from an earlier removal are removed for good
            // here.
            foreach (StaticObject so in _removeMe.ToArray())
            {
                RemoveObject(so, true);
            }
            _removeMe.Clear();
            
            Objects.Clear();
            
            NameLayer.RemoveAllChildren();
            GameObjectLayer.RemoveAllChildren();
            BottomParticleLayer.RemoveAllChildren();
            TopParticleLayer.RemoveAllChildren();
            AoeObjectLayer.Clear();
            AoeObjectLayer.RemoveAllChildren();

            Tilemap?.RemoveFromParent();
            _hallucinating = false;
            
            _cameraTarget = Vector3.Zero;

            _questId = -1;
            // This reads the MapInfo already stored by ProcessMapInfo, so the UI's hidden state
            // matches the new map.
            _showUI = MapInfo.ShowUI;
            Manipulating = null;

            GameScene?.GameUI.SetQuest(null);
            GameScene?.ClearWorld();
            GameScene?.GameUI.SetHidden(!_showUI);
    

            DesktopUI desktopUi = GameScene?.GameUI as DesktopUI;
            desktopUi?.Hide(false);

            UpdateUIHidden(true);

            _previousBiome = null;
            _currentBiome = null;
            RemoveBiomeDisplay();
            RemoveWorldPopupDisplay();
        }
        
        /// <summary>
        /// Sets up empty per-map state. The tilemap, minimap and both collision grids are sized to
        /// MapInfo's width and height, so any later grid access with a tile inside the map is in
        /// range.
        /// </summary>
        public void NewWorld()
        {
            GameScene?.GameUI.SetHasBackpack(false);
            GameScene?.GameUI.UpdateShield(0);
            GameScene?.GameUI.UpdateLootBoost(0);
            GameScene?.GameUI.ClearGauges();
            if (GameScene?.GameUI is MobileUI)
                GameScene?.GameUI.TouchEnded(new TouchLocation(), false);
            
            LootBag.LoadedBags.Clear();

            if (Player != null)
            {
                Player.Shield = -1;
                Player.ResetProjIds();
                Player.StopMovingTowards();
            }

            // These ack flags are cleared so that requests sent in the old map do not leave the
            // player waiting.
            Player.AwaitingUseItemAck = false;
            Player.AwaitingClaimRewardAck = false;
            
            CameraFocus = null;
            UpdateId = -1;

            Minimap?.Dispose();
            Minimap = null;
            
            Tilemap = new Tilemap(this, MapInfo.Width, MapInfo.Height);
            Tilemap.Layer = TilemapLayer;
            AddChild(Tilemap);

            Minimap = new Minimap(MapInfo.Width, MapInfo.Height);
            
            // Both collision grids start empty. SortObject fills them as blocking objects arrive,
            // and UnsortObject clears their cells.
            _walls = new bool[MapInfo.Width, MapInfo.Height];
            _collisionMap = new StaticObject[MapInfo.Width, MapInfo.Height];
            _collisionMap3D = new StaticObject[MapInfo.Width, MapInfo.Height];

            // An empty or missing music name stops playback; otherwise the named track plays with
            // the second argument set to true.
            if (string.IsNullOrEmpty(MapInfo.Music))
            {
                SoundManager.Stop();
            }
            else
            {
                SoundManager.Play(MapInfo.Music, true);
            }

            // Without networking, the setup ends here; the UI flag, weather reset, biome timer and
            // settings flush are skipped.
            if (!_allowNetworking)
                return;
            
            _showUI = MapInfo.ShowUI;
            
            if(WeatherSystem != null)
                WeatherSystem.ForceRemove = true;
            WeatherSystem = null;

            _nextBiomeDisplay = DateTime.Now;

            GameSettings.Flush();
        }
        
        public void RemoveAllObjectsFromWorld()
        {
            foreach (GameObject obj in GetGameObjects())
                obj.RemovedFromWorld(this);
        }
        
        /// <summary>
        /// AddObject only places the object in a render layer; SortObject registers it by id and in
        /// the collision grids, so a world object needs both calls.
        /// </summary>
        public void AddSortObject(GameObject obj)
        {
            AddObject(obj);
            SortObject(obj);
        }

        public void AddObject(GameObject obj)
        {
            // Flat objects go to the ground layer. Everything else goes to the object layer, which
            // is made touchable.
            if (obj is StaticObjectFlat)
            {
                FlatGroundLayer.AddChild(obj);
            }
            else
            {
                GameObjectLayer.AddChild(obj);
                GameObjectLayer.Touchable = true;
            }

            if (obj is Object3d obj3d)
            {
                if (obj3d.Data is Object3dData objData3d)
                {
                    // 3D models whose name contains one of these strings mark their tile as a wall
                    // and tell the tilemap, using the truncated position. This grid is separate
                    // from the collision grids.
                    if (objData3d.Model.Contains("Cube") ||
                        objData3d.Model.Contains("HalfCube") ||
                        objData3d.Model.Contains("Colosseum") ||
                        (objData3d.Model.Contains("ColosseumWindow")) ||
                        objData3d.Model.Contains("TallCube") ||
                        objData3d.Model.Contains("Podium1") ||
                        objData3d.Model.Contains("OneFiveCube") ||
                        objData3d.Model.Contains("TwoCube") ||
                        objData3d.Model.Contains("TwoFiveCube"))
                    {
                        int x = (int)obj.Position.X;
                        int y = (int)obj.Position.Y;
                        _walls[x, y] = true;
                        Tilemap.UpdateWalls(x, y, objData3d.Type);
                    }
                }
            }
            
            obj.AddedToWorld(this);
        }
        
        public void RemoveUnSortObject(GameObject obj)
        {
            RemoveObject(obj, false);
            UnsortObject(obj);
        }

        /// <summary>
        /// With force set, the object leaves its layer and the world at once. Without it, it is
        /// unsorted first so its collision cell and list entries go away immediately, even if its
        /// sprite stays for a while.
        /// </summary>
        public void RemoveObject(GameObject obj, bool force = false)
        {
            if (force)
            {
                if(obj is StaticObjectFlat)
                    FlatGroundLayer.RemoveChild(obj);
                else
                    GameObjectLayer.RemoveChild(obj);
                obj.RemovedFromWorld(this);
                UnsortObject(obj);
                return;
            }

            UnsortObject(obj);
            
            if (obj is StaticObjectFlat)
            {
                FlatGroundLayer.RemoveChild(obj);
                obj.RemovedFromWorld(this);
                return;
            }

            if (obj is StaticObject so)
            {
                // With the popin preference on, a static object stays in its layer and is put in
                // _removeMe after RemoveMe is called on it. RemoveFromRemoveMe takes it back off
                // that list, and ClearWorld removes any still there.
                if(Prefs.popin)
                {
                    _removeMe.Add(so);
                    so.RemoveMe();
                    return;
                }
                GameObjectLayer.RemoveChild(obj);
                obj.RemovedFromWorld(this);
            }
            else
            {
                GameObjectLayer.RemoveChild(obj);
                obj.RemovedFromWorld(this);
            }
        }

        public void RemoveFromRemoveMe(StaticObject so)
        {
            _removeMe.Remove(so);
        }
        
        // Adds an entity object to entity lists
        private void SortObject(GameObject obj)
        {
            // Lookups are keyed by GameId, so a second object with the same id replaces the first.
            Objects[obj.GameId] = obj;
            if (obj is Player p)
            {
                // A new player object restarts the path record from its own position, so
                // CheckInput does not fill the gap from the old origin.
                _lastRecordedPosition = obj.GamePoint;
                _moveRecords.Clear();
            }
            else if (obj is Character ch)
            {
                Characters[ch.GameId] = ch;
                // Hidden when the hide-players preference is on, unless Locked is set.
                ch.SetHidden(((Prefs.hide_players && !ch.Locked)));
            }
            else if (obj is Enemy enemy)
            {
                // NPC enemies are listed with characters, not enemies, so code that walks Enemies
                // skips them.
                if (enemy.Npc)
                {
                    Characters[enemy.GameId] = enemy;
                }
                else
                {
                    Enemies[enemy.GameId] = enemy;
                }
            }
            else if (obj is StaticObject staticObject)
            {
                // One blocker per tile, placed by truncated position; a second blocker on the same
                // tile overwrites the first. 3D objects go into the 3D grid, other blockers into
                // the 2D grid.
                if (staticObject.BlocksPath)
                {
                    if (obj is Object3d)
                        _collisionMap3D[(int)obj.Position.X, (int)obj.Position.Y] = staticObject;
                    else
                        _collisionMap[(int)obj.Position.X, (int)obj.Position.Y] = staticObject;
                }
                    
                if (obj is ActivatableObject ao)
                    Activatables.Add(ao);
                    
                if (obj is SelectCharacter)
                    ContainerPreviewObjects.Add(obj);
            }
            else if(obj is IContainer cont)
            {
                Containers.Add(cont);
                ContainerPreviewObjects.Add(obj);
            }

            // An object whose id matches the stored quest id becomes the quest target as soon as
            // it arrives.
            if (obj.GameId == _questId)
                GameScene?.GameUI.SetQuest(obj);

            if (_hallucinating)
            {
                // While hallucinating, entities and plain static objects pick up the effect on
                // arrival.
                if (obj is Entity || obj.Data.Class == "StaticObject")
                {
                    obj.ToggleHallucinating(true);
                }
            }

            obj.OnSort();
        }
        
        /// <summary>
        /// Mirrors SortObject. The collision cell is cleared by the same truncated position, so the
        /// object must not have moved to another tile since it was sorted.
        /// </summary>
        private void UnsortObject(GameObject obj)
        {
            if (obj == Quest) 
                Quest = null;

            Objects.Remove(obj.GameId);
            if (obj is Player)
            {
                // Unsorting the player object sets Player to null; code that runs afterwards needs
                // to check it.
                Player = null;
            }
            else if (obj is Character ch)  
            {
                Characters.Remove(ch.GameId);
            }
            else if (obj is Enemy enemy)
            {
                if (enemy.Npc)
                {
                    Characters.Remove(enemy.GameId);
                }
                else
                {
                    Enemies.Remove(obj.GameId);
                }
            }
            else if (obj is StaticObject staticObject)
            {
                if (staticObject.BlocksPath)
                {
                    if (obj is Object3d)
                        _collisionMap3D[(int)obj.Position.X, (int)obj.Position.Y] = null;
                    else
                        _collisionMap[(int)obj.Position.X, (int)obj.Position.Y] = null;
                }

                if (obj is ActivatableObject ao)
                    Activatables.Remove(ao);
                    
                if(obj is SelectCharacter)
                    ContainerPreviewObjects.Remove(obj);
            }
            else if(obj is IContainer cont)
            {
                Containers.Remove(cont);
                ContainerPreviewObjects.Remove(obj);
            }

            // Losing the quest object resets the stored quest id and clears the quest display.
            if (obj.GameId == _questId)
            {
                _questId = -1;
                GameScene?.GameUI.SetQuest(null);
            }

            obj.OnUnsort();
        }

        // Returns all players and enemies sorted by distance and selectable
        public Entity[] GetSortedCharacters(int maxLength)
        {
            // Returns an empty array when there is no player, since every filter below measures
            // distance from it.
            if (Player == null) 
                return new Entity[0];
            Entity[] items = CreateSortedCharacters().Reverse().ToArray();

            List<Entity> parties = items.Where(a => a is Character { Locked: true }).ToList();
            parties.Sort((x, y) => Player.Distance(x).CompareTo(Player.Distance(y)));

            IEnumerable<Entity> players = items.Where(a => a is Character { Locked: false });
            List<Entity> NPCs = items.Where(a => a.Npc).ToList();
            NPCs.Sort((x, y) => Player.Distance(x).CompareTo(Player.Distance(y)));
            List<Entity> WhiteListed = NPCs.Where(npc => npc.Distance(Player) < 20 && (WhiteListed_NPCs.Contains(npc.Name) || npc.CanTeleport)).ToList();
            WhiteListed.AddRange(parties);
            List<Entity> otherPlayers = players.Where(player => player.Distance(Player) < 20).ToList();
            otherPlayers.Sort((x, y) => Player.Distance(x).CompareTo(Player.Distance(y)));
            WhiteListed.AddRange(otherPlayers);
            return WhiteListed.Take(maxLength).ToArray();
        }
    }
}
