/*
 * Keeps the client-side world: a tile grid, a shadow layer and an object layer, plus concurrent
 * dictionaries that index server objects by game id and sort them by kind. Server packets drive
 * it: processTiles fills the grid, processStats creates or moves objects and routes new ones
 * through sortObject into the kind dictionaries and the collision grid, and removeObject undoes
 * that through removeSortedObject. Each frame, update ticks the player, near characters, enemies
 * and animated statics, then moves projectiles against snapshots that aoeHit later reuses. A
 * background thread started in the constructor keeps asking the tile manager to manage tiles
 * around the player until dispose ends it. World positions are cell coordinates times 40 with Y
 * negated, so grid lookups divide by 40 and negate Y.
 */
using FensaLia.Data;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus;
using FensaLia.Main.Src.Menus.Settings;
using FensaLia.Main.Src.ParticleSystems;
using FensaLia.Networking.Packets.Servers;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace FensaLia.Main.Src.CustomNodes
{
    public class Map : Node
    {
        public TileManager tiles;
        public Node shadowLayer;
        public Node objectLayer;

        /// <summary>
        /// Snapshots taken in the previous update; they start empty, so aoeHit before the first
        /// frame checks no characters or enemies.
        /// </summary>
        public Character[] lastChars = new Character[0];
        public Enemy[] lastEnemies = new Enemy[0];

        /// <summary>
        /// Holds every object added through addObject, the player included; the sorted dictionaries
        /// below hold subsets of it, and projectiles are kept apart in their own dictionary.
        /// </summary>
        public ConcurrentDictionary<int, GameObject> objects;
        /// <summary>
        /// Path-blocking static objects keyed by grid cell; checkCollision and updateProjectiles
        /// both read it.
        /// </summary>
        public PositionDictionary<StaticObject> collision;

        public static ConcurrentDictionary<ObjStruct, ObjectPool<GameObject>> ObjectPools = new ConcurrentDictionary<ObjStruct, ObjectPool<GameObject>>();

        //sorted objects
        public ConcurrentDictionary<int, StaticObject> animatedStaticObjects;
        public ConcurrentDictionary<int, Enemy> enemies;
        public ConcurrentDictionary<int, Character> characters;
        /// <summary>
        /// Filled instead of characters when the map itself is hidden at sort time; update never
        /// ticks these.
        /// </summary>
        public ConcurrentDictionary<int, Character> farCharacters;
        public ConcurrentDictionary<int, Projectile> projectiles;
        public ConcurrentDictionary<int, InteractiveObject> interactive;
        public ConcurrentDictionary<int, Container> containers;

        /// <summary>
        /// processStats compares incoming ids against this to tell the local player from everyone
        /// else, so it must be set before the player's first stats arrive.
        /// </summary>
        public int playerId;
        public Player player;
        /// <summary>
        /// Read in a loop by the tile thread; dispose sets it to end that loop.
        /// </summary>
        bool stopManage;
        GameScene gs;

        /// <summary>
        /// Copied onto each non-player object's lastTick whenever its stats arrive.
        /// </summary>
        public int tickCount;

        /// <summary>
        /// All dictionaries and layers are created before the thread starts, because manageTiles
        /// reads tiles and player from the moment it runs.
        /// </summary>
        public Map(int width, int height, GameScene gs) 
        {
            this.gs = gs;

            objects             = new ConcurrentDictionary<int, GameObject>();
            collision           = new PositionDictionary<StaticObject>();

            animatedStaticObjects = new ConcurrentDictionary<int, StaticObject>();
            projectiles = new ConcurrentDictionary<int, Projectile>();
            enemies = new ConcurrentDictionary<int, Enemy>();
            characters = new ConcurrentDictionary<int, Character>();
            farCharacters = new ConcurrentDictionary<int, Character>();
            interactive = new ConcurrentDictionary<int, InteractiveObject>();
            containers = new ConcurrentDictionary<int, Container>();

            tiles = new TileManager(width, height);
            tiles.scale = new Vector2(5);
            addChild(tiles);

            objectLayer = new Node();
            objectLayer.layer = 1;
            addChild(objectLayer);

            shadowLayer = new Node();
            // A layer value just below the object layer's 1, so shadows sort beneath the objects
            // that cast them.
            shadowLayer.layer = 0.9f;
            // Read once here; a later change to the setting is not picked up by this map.
            shadowLayer.hidden = !Settings.draw_shadows;
            addChild(shadowLayer);

            Thread th = new Thread(manageTiles);
            th.Priority = ThreadPriority.BelowNormal;
            th.Start();
        }

        /// <summary>
        /// Ignores ids not in objects. The meaning of area and value depends on the effect: a
        /// radius for AreaHeal, the shown number for Heal, a cast int plus value/1000 for Tether,
        /// and a vector with value/100 for HealOther.
        /// </summary>
        public void addEffect(GameEffect effect, double area, int id, int value = 0) 
        {
            ParticleSystem s = null;
            if (objects.ContainsKey(id))
            {
                GameObject obj = objects[id];
                switch (effect)
                {
                    case GameEffect.AreaHeal:
                        s = new AreaBurst((float)area);
                        s.position = obj.position;
                        s.layer = -999f;
                        // Attached to the object layer at the object's current position, so it
                        // stays put if the object moves; the Heal effect instead becomes the
                        // object's child and follows it.
                        objectLayer.addChild(s);
                        break;
                    case GameEffect.Heal:
                        // Sized from the object's sprite: a 48-pixel-wide source at scale 1 gives
                        // (48 - 8) / 40 = 1.0.
                        s = new HealEffect((obj.src.Width - 8) / 40f * obj.scale.X);
                        s.layer = 0f;
                        obj.addChild(s);
                        if (obj is Entity) ((Entity)obj).message("+" + value, 0x0000FF00);
                        break;
                    case GameEffect.Tether:
                        s = new TetherEffect(id, (int)area, value / 1000f);
                        s.position = obj.position;
                        objectLayer.addChild(s);
                        break;
                    case GameEffect.HealOther:
                        s = new HealOtherEffect(new Vector2((float)area, value / 100f), value);
                        s.position = obj.position;
                        objectLayer.addChild(s);
                        break;
                }
                // Each effect emits and then removes itself from its parent, so no cleanup is
                // needed elsewhere.
                if (s != null) s.run(GAction.sequence(GAction.emit(s), GAction.removeFromParent(true)));
            }
        }

        public void manageTiles()
        {
            while(!stopManage)
            {
                // Local copies keep one pass consistent if dispose nulls tiles or player on the
                // game thread mid-loop.
                var t = tiles;
                var plr = player;
                if(plr != null && plr.position != Vector2.Zero && t != null)
                {
                    // Passes the player's position in cell units, 1/40 of world units.
                    t.manage(plr.position / 40);
                }
            }
        }

        /// <summary>
        /// Projectile data whose owner is unknown or not an Entity is dropped. The offset turns the
        /// owner's world position into cell units with Y flipped: an owner at (400, -200) becomes
        /// (10, 5), so a projectile at (12, 5) gets (2, 0).
        /// </summary>
        public void processProjectiles(ProjData[] datas)
        {
            foreach(var p in datas)
            {
                if(objects.ContainsKey(p.owner))
                {
                    var obj = objects[p.owner];
                    if (obj is Entity) (obj as Entity).shootProjectile(p, p.position - obj.position * new Vector2(0.025f, -0.025f));
                }
            }
        }

        /// <summary>
        /// Stops both the tile manager's work and this map's thread before tearing down children;
        /// afterwards tiles and objects are null, so no other method may be called.
        /// </summary>
        public override void dispose()
        {
            tiles.stopManage = true;
            stopManage = true;

            base.dispose();

            player = null;
            objects = null;
            tiles = null;
            gs = null;
        }

        public void addProjectile(Projectile p)
        {
            // On a duplicate gameId the dictionary keeps the earlier projectile, yet the new node
            // is still added to the layer.
            projectiles.TryAdd(p.gameId, p);
            objectLayer.addChild(p);
        }

        public void removeProjectile(Projectile p)
        {
            Projectile v;
            projectiles.TryRemove(p.gameId, out v);
            p.dispose();
        }

        /// <summary>
        /// Overwrites any object with the same id and does not sort it; callers run sortObject
        /// themselves. Adding any Player replaces the player reference.
        /// </summary>
        public void addObject(GameObject obj)
        {
            objects[obj.gameId] = obj;

            if (obj is Player) player = obj as Player;
            obj.map = this;
            objectLayer.addChild(obj);
        }

        public void aoe(int projId, int objId, float radius, int damage, Vector2 target, Color color, bool self)
        {
            if (objects.ContainsKey(objId))
            {
                GameObject obj = objects[objId];
                // The target arrives in cell units with Y up: owner at (400, -200) gives
                // obj.position / 40 = (10, -5), and target (12, 7) gives an offset of (12, -7) -
                // (10, -5) = (2, -2).
                objectLayer.runParticleEffect(new BombEffect(projId, new Vector2(target.X, -target.Y) - obj.position / 40, radius, color, obj as Entity, damage, self), obj.position, 2);
            }
        }
        
        /// <summary>
        /// Uses the snapshots from the last update. A Character owner without self only hits
        /// enemies; otherwise the player and the other characters are hit. Radius is in cells, so
        /// 1.5 reaches anything strictly closer than 60 world units.
        /// </summary>
        public void aoeHit(int projId, int damage, float radius, Vector2 position, Entity owner, bool self)
        {
            Character[] chars = lastChars;
            Enemy[] enemies = lastEnemies;
            if (owner is Character && !self)
            {
                for (int i = 0; i < enemies.Length; ++i)
                {
                    var enm = enemies[i];
                    if (Vector2.Distance(enm.position, position) < (radius * 40))
                    {
                        enm.hitBy(projId, damage, null, owner);
                    }
                }
            }
            else
            {
                if (Vector2.Distance(player.position, position) < (radius * 40))
                {
                    player.hitBy(projId, damage, null, owner);
                }
                for (int i = 0; i < chars.Length; ++i)
                {
                    var chr = chars[i];
                    if (Vector2.Distance(chr.position, position) < (radius * 40))
                    {
                        chr.hitBy(projId, damage, null, owner);
                    }
                }
            }
        }

        /// <summary>
        /// Ids not in objects are ignored; a found object is detached from the map, unsorted, then
        /// disposed, in that order.
        /// </summary>
        public void removeObject(int id)
        {
            if(objects.ContainsKey(id))
            {
                GameObject obj;
                objects.TryRemove(id, out obj);
                if(obj != null)
                {
                    obj.map = null;
                    removeSortedObject(obj);
                    obj.dispose();
                }
            }
        }

        /// <summary>
        /// Each tile is built from its type's description, reported to the minimap, then placed at
        /// its grid cell.
        /// </summary>
        public void processTiles(TileData[] datas)
        {
            for(int i = 0; i < datas.Length; ++i)
            {
                var t = datas[i];
                var tile = new TileNode(DataLibrary.tiles[t.type]);
                MiniMap.shared.update(t, tile);

                tiles.add(tile, new Vector2(t.x, t.y));
            }
        }

        /// <summary>
        /// True means blocked: a cell with no tile, a no-walk tile, or a blocking static object.
        /// Position (85, -130) maps to cell (2, 3); the int cast truncates toward zero.
        /// </summary>
        public bool checkCollision(Vector2 pos)
        {
            int xx = (int)(pos.X / 40f);
            int yy = (int)(-pos.Y / 40f);
            TileNode tile = tiles.at(xx, yy);
            if (tile != null)
            {
                if(tile.noWalk)
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
            if(collision.Get(xx, yy) != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The local player is created once, added and sorted, then later packets only apply stats;
        /// playerWasUpdated runs in both cases. The player path applies no addOffset and no
        /// lastTick.
        /// </summary>
        public void processStats(ObjStats stats)
        {
            if(stats.id == playerId)
            {
                if(player == null)
                {
                    player = new Player();
                    player.proccessDesc(DataLibrary.objects[stats.type]);
                    player.gameId = stats.id;
                    player.SetPosition(stats.position * 40, false);
                    addObject(player);

                    sortObject(player);

                    for(int i = 0; i < stats.stats.Length; ++i)
                    {
                        player.processStat(stats.stats[i], stats.first);
                    }
                }
                else
                {
                    for(int i = 0; i < stats.stats.Length; ++i)
                    {
                        player.processStat(stats.stats[i], stats.first);
                    }
                }
                gs.playerWasUpdated();
            }
            else
            {
                GameObject obj;
                if(objects.ContainsKey(stats.id))
                {
                    obj = objects[stats.id];
                    obj.SetPosition((stats.position * 40), false);
                    // Position is rewritten on every packet, so addOffset must be reapplied each
                    // time or statics would slip back to the cell corner.
                    addOffset(obj);
                }
                else
                {
                    var desc = DataLibrary.objects[stats.type];
                    obj = GameObject.create(desc);
                    obj.proccessDesc(desc);
                    obj.gameId = stats.id;
                    obj.SetPosition(stats.position * 40, false);

                    // Sorting happens before the offset, so the shadow and collision cell use the
                    // unshifted position. The half-cell shift keeps the cell unchanged: x 400 to
                    // 420 stays cell 10, and y -200 to -220 stays cell 5, which lets
                    // removeSortedObject find the same key.
                    sortObject(obj);
                    addOffset(obj);
                    addObject(obj);
                }
                obj.lastTick = tickCount;
                for (int i = 0; i < stats.stats.Length; ++i)
                {
                    obj.processStat(stats.stats[i], stats.first);
                }
            }
        }

        /// <summary>
        /// Moves static objects other than Object3d by half of a 40-unit cell in both axes.
        /// </summary>
        public void addOffset(GameObject obj)
        {
            if(obj is StaticObject && !(obj is Object3d))
            {
                obj.SetPosition(obj.position + new Vector2(20, -20), false);
            }
        }

        /// <summary>
        /// One object may land in several dictionaries, for example a Container that is also a
        /// StaticObject. The shadow is sized to 1.1 times the object's source width and placed once
        /// at its current position.
        /// </summary>
        public void sortObject(GameObject obj)
        {
            if(obj.dropsShadow)
            {
                SpriteNode s = new SpriteNode(TextureLibrary.dropShadow);
                s.scale = new Vector2(obj.src.Width * 1.1f / s.texture.Width);
                s.position = obj.position;
                obj.shadow = s;
                shadowLayer.addChild(s);
            }

            if(obj is StaticObject)
            {
                StaticObject sObj = obj as StaticObject;
                if (sObj.blocksPath)
                {
                    collision.Set((int)(obj.position.X / 40), (int)(-obj.position.Y / 40), sObj);
                }
                if(obj is StaticObjectFlat)
                {
                    // Pushes flat statics far below every other object on the layer.
                    obj.layer = -999999f;
                }
                if (sObj.animation != null)
                {
                    animatedStaticObjects.TryAdd(sObj.gameId, sObj);
                }
            }
            if(obj is Container)
            {
                containers.TryAdd(obj.gameId, obj as Container);
            }
            if(obj is InteractiveObject)
            {
                interactive.TryAdd(obj.gameId, obj as InteractiveObject);
            }
            if(obj is Character && !(obj is Player))
            {
                // This tests the map's own hidden flag, while removeSortedObject tests the
                // object's; if they differ, removeSortedObject falls back to the other dictionary.
                if(hidden)
                {
                    farCharacters.TryAdd(obj.gameId, obj as Character);
                }
                else
                {
                    characters.TryAdd(obj.gameId, obj as Character);
                }
            }
            if(obj is Enemy)
            {
                enemies.TryAdd(obj.gameId, obj as Enemy);
            }
        }

        /// <summary>
        /// Mirrors sortObject; the collision cell is recomputed from the current position, so the
        /// object must still be in the cell it was sorted into.
        /// </summary>
        public void removeSortedObject(GameObject obj)
        {
            if(obj.shadow != null)
            {
                obj.shadow.dispose();
                obj.shadow = null;
            }
            if (obj is StaticObject)
            {
                StaticObject sObj = obj as StaticObject;
                if (sObj.blocksPath)
                {
                    collision.Remove((int)(obj.position.X / 40), (int)(-obj.position.Y / 40));
                }

                if(sObj.animation != null)
                {
                    animatedStaticObjects.TryRemove(sObj.gameId, out sObj);
                }
            }

            if(obj is Container)
            {
                Container c;
                containers.TryRemove(obj.gameId, out c);
            }

            if(obj is InteractiveObject)
            {
                InteractiveObject o;
                interactive.TryRemove(obj.gameId, out o);
            }

            if (obj is Character && !(obj is Player))
            {
                Character chr;
                if (obj.hidden)
                {
                    if (!farCharacters.TryRemove(obj.gameId, out chr)) characters.TryRemove(obj.gameId, out chr);
                }
                else
                {
                    if (!characters.TryRemove(obj.gameId, out chr)) farCharacters.TryRemove(obj.gameId, out chr);
                }
            }
            if (obj is Enemy)
            {
                Enemy e;
                enemies.TryRemove(obj.gameId, out e);
            }
        }

        /// <summary>
        /// Values are copied into arrays so packet handlers can add or remove entries while the
        /// frame iterates. The player is updated first and must already exist.
        /// </summary>
        public override void update(GameTime time)
        {
            Character[] chars = characters.Values.ToArray();
            player.update(time);
            for(int i = 0; i < chars.Length; ++i)
            {
                chars[i].update(time);
            }

            var enms = enemies.Values.ToArray();
            for (int i = 0; i < enms.Length; ++i)
            {
                enms[i].update(time);
            }
            var anims = animatedStaticObjects.Values.ToArray();
            foreach (var v in anims)
            {
                v.update(time);
            }

            // Stored before updateProjectiles, which reads it instead of taking a time argument.
            lastTime = time;

            updateProjectiles(chars, enms);

            // Saved for aoeHit, which runs outside this update.
            lastChars = chars;
            lastEnemies = enms;

            updateInterative();
        }

        /// <summary>
        /// Picks the nearest interactive object or container closer than 45.01 units and hands it,
        /// or null, to the scene. A LootBag under 40.01 units overrides a closer object of another
        /// type: an interactive at 10 and a bag at 30 leave the bag chosen.
        /// </summary>
        public void updateInterative()
        {
            GameObject closest = null;
            float closestDist = 45.01f;
            var interactives = interactive.Values.ToArray();
            foreach(var i in interactives)
            {
                var dist = Vector2.Distance(i.position, player.position);
                if(dist < closestDist)
                {
                    closestDist = dist;
                    closest = i;
                }
            }
            var containerz = containers.Values.ToArray();
            foreach(var c in containerz)
            {
                var dist = Vector2.Distance(c.position, player.position);
                if(dist < closestDist || (dist < 40.01f && c is LootBag && closest.GetType().Name != c.GetType().Name))
                {
                    closestDist = dist;
                    closest = c;
                }
            }
            gs.closestInteractive(closest);
        }

        /// <summary>
        /// Null until the first update, so projectiles do not move before then.
        /// </summary>
        GameTime lastTime;
        public void updateProjectiles(Character[] Chars, Enemy[] Enemies)
        {
            if (lastTime == null) return;
            GameTime time = lastTime;
            List<Projectile> p = new List<Projectile>();
            var projs = projectiles.Values.ToArray();
            foreach (var v in projs)
            {
                v.update(time);
                // && binds before ||, so a projectile goes when it sits over a blocking cell
                // without IgnoreTerrain, or when it has outlived its Lifetime.
                if(collision.Get((int)(v.position.X / 40), (int)(-v.position.Y / 40)) != null && !v.info.IgnoreTerrain || v.time > v.info.Lifetime)
                {
                    p.Add(v);
                    continue;
                }
                // Character-owned shots test every enemy; other shots test the player first and
                // the characters only if the player was not hit.
                if(v.owner is Character)
                {
                    for(int i = 0; i < Enemies.Length; ++i)
                    {
                        var enm = Enemies[i];
                        if (check(v, enm)) p.Add(v);
                    }
                    continue;
                }
                else
                {
                    bool plr = check(v, player);
                    if (plr) p.Add(v);

                    if(!plr)
                    {
                        for (int i = 0; i < Chars.Length; ++i)
                        {
                            var chr = Chars[i];
                            if (check(v, chr)) p.Add(v);
                        }
                    }

                }
            }
            // Removal waits until the loop ends so no projectile is disposed while others are
            // still being processed.
            while(p.Count > 0)
            {
                removeProjectile(p[0]);
                p.RemoveAt(0);
            }
        }

        /// <summary>
        /// A box test: the horizontal reach is pSize plus chSize and the vertical reach is pSize
        /// plus 10. A 10-wide shot at scale 2 (6) against a 16-wide entity at scale 5 (16) hits
        /// within 22 across and 16 up or down. Damage is applied before IgnoreEntity is checked, so
        /// piercing shots hit and keep going.
        /// </summary>
        private bool check(Projectile p, Entity en)
        {
            float xDist = Math.Abs(en.position.X - p.position.X);
            float yDist = Math.Abs(en.position.Y - p.position.Y);
            float pSize = p.src.Width * p.scale.X * 0.3f;
            float chSize = en.src.Width * en.scale.X * 0.2f;
            if (xDist <= pSize + chSize && yDist <= pSize + 10)
            {
                en.hitBy(p.gameId, p.data.damage, p.hit, p.owner);
                if (p.info.IgnoreEntity) return false;
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Keeps one value per integer cell under a text key; Set overwrites, so two blockers in one
    /// cell leave only the later one. Get returns null for empty cells.
    /// </summary>
    public class PositionDictionary<T> where T : class
    {
        ConcurrentDictionary<string, T> _dict;
        public PositionDictionary()
        {
            _dict = new ConcurrentDictionary<string, T>();
        }

        string key(int x, int y) { return string.Format("{0}x{1}", x, y); }

        public T Get(int x, int y)
        {
            string key = this.key(x, y);
            if(_dict.ContainsKey(key))
            {
                return _dict[key];
            }
            return default(T);
        }

        public void Set(int x, int y, T value)
        {
            _dict[key(x, y)] = value;
        }

        public void Remove(int x, int y)
        {
            T v;
            _dict.TryRemove(key(x, y), out v);
        }

        /// <summary>
        /// Walks a snapshot of the values, passing 0 as the first argument for each.
        /// </summary>
        public void Enumerate(Enumerator<T> enumeration)
        {
            var vals = _dict.Values.ToArray();
            foreach(var p in vals)
            {
                enumeration(0, p);
            }
        }
    }


}
