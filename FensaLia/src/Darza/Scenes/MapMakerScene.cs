/*
 * Runs an interactive tile-map editor: it builds a toolbar and tool buttons, a World view, and
 * three 4096-square grids (tile types, object lists, regions) that mirror what the world shows.
 * Touches on a full-screen input node become floored world tile coordinates and pass through Tool
 * to the selected tool, which edits the grids and the world through DrawTile, DrawObject,
 * DrawRegion and their Erase counterparts. Each recorded change joins the current UndoGroup, which
 * FlushUndo pushes onto the undo stack when a stroke ends; Undo pops one group and reverses it
 * newest-first. Save and ExportTo crop to the bounding box that GetExportInfo finds, Load rebuilds
 * the grids from an IMapReader, and Begin must run first because it creates the world, the grids
 * and every UI node.
 */
using JalbeVia;
using JalbeVia.Data;
using JalbeVia.Data.Map;
using JalbeVia.Geometry;
using JalbeVia.Maps;
using JalbeVia.Maps.Dungeon;
using JalbeVia.Tools;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.MapMaker;
using FensaLia.Darza.MapMaker.Dungeon;
using FensaLia.Darza.MapMaker.ObjectSelectors;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Darza.Scenes
{
    /// <summary>
    /// This is the map editor scene.
    /// </summary>
    public class MapMakerScene : Scene
    {
        #region Constants

        /// <summary>
        /// Sets the size of the Objects, Regions and Tiles grids, of the World, of the fill mask
        /// and of the GetExportInfo scan; at 4096 each grid holds 16,777,216 cells.
        /// </summary>
        public const int Max_Map_Size = 4096;
        /// <summary>
        /// The editable grid is always Max_Map_Size square; these are its bounds in tiles.
        /// </summary>
        public const int Width = Max_Map_Size;
        public const int Height = Max_Map_Size;
        /// <summary>
        /// Radians per second: CheckMove multiplies this by elapsed seconds, so holding a rotate
        /// key for one second turns the world by half a turn.
        /// </summary>
        private const float Rotation_Speed = (float)Math.PI;
        /// <summary>
        /// World units per second for keyboard panning in CheckMove; Begin also uses this value as
        /// the height of the bottom bar.
        /// </summary>
        private const float Pan_Speed = 50f;

        #endregion

        #region Hooks

        /// <summary>
        /// Save hands this hook a function from a file name to a delivery action; that action takes
        /// a callback and calls it with width, height, objects, tiles and regions. The grids are
        /// read only when the hook calls the function, not when Save runs.
        /// </summary>
        private static Action<Func<string, Action<Action<int, int, MapElement[], MapElement[], MapElement[]>>>> SaveAction;
        /// <summary>
        /// Returns the reader for Load; a null result makes Load do nothing.
        /// </summary>
        private static Func<IMapReader> LoadAction;

        #endregion

        #region UI References

        private LabelNode _clear;
        /// <summary>
        /// Static and exposed through CurrentSelect, which each Region reads every frame; it is
        /// null while the dungeon button is selected, and every tool method returns early in that
        /// case.
        /// </summary>
        private static ObjectSelector _currentSelector;
        private SpriteNode _draw;
        private MapMakerMenu.EnumOption<BrushShape> _drawBrushShape;
        private TextFieldNode _drawBrushSize;
        private DungeonMenu _dungeon;
        private SpriteNode _dungeonEditor;
        private SpriteNode _erase;
        private SpriteNode _fill;
        /// <summary>
        /// Maps the tile, object and region buttons to their selector panels; the dungeon button
        /// has no entry, which is how SelectPicker tells it apart.
        /// </summary>
        private readonly Dictionary<SpriteNode, ObjectSelector> _objectPickers = new Dictionary<SpriteNode, ObjectSelector>();
        private SpriteNode _line;
        private LabelNode _load;
        private LabelNode _menu;
        private InputOption _moveDown;
        private InputOption _moveLeft;
        private InputOption _moveRight;
        private InputOption _moveUp;
        /// <summary>
        /// Incremented for each placed object so GameIds stay distinct within this scene instance.
        /// </summary>
        private int _nextObjId;
        private SpriteNode _object;
        private SpriteNode _region;
        private Node _regionLayer;
        private InputOption _resetCamera;
        private InputOption _rotateLeft;
        private InputOption _rotateRight;
        private SpriteNode _sample;
        private LabelNode _save;
        private SpriteNode _selectedPicker;
        private SpriteNode _selectedTool;
        private SpriteNode _spray;
        private LabelNode _test;
        private SpriteNode _tile;
        private LabelNode _toggleObjects;
        private LabelNode _toggleGrid;
        private Node _toolInputNode;

        #endregion

        #region Systems

        /// <summary>
        /// Collects the recorded actions of the stroke in progress until FlushUndo moves it onto
        /// _undoList.
        /// </summary>
        private UndoGroup _currentUndo = new UndoGroup();
        /// <summary>
        /// Set by SelectPicker to match the selected picker button.
        /// </summary>
        public CurrentTool CurrentTool;
        private Grid _grid;
        private TextFieldNode _selectorSearch;
        private LabelNode _dungeonFilter;
        private World _world;

        #endregion

        #region Object Data

        //2D array holding the objects currently placed
        public List<GameObject>[,] Objects;
        //2D array holding the regions currently placed
        public Region[,] Regions;
        //2D array holding the tiles currently placed
        public short[,] Tiles;

        #endregion

        #region Region Data

        //Dictionary of Region Type to currently placed regions for dictionary
        public Dictionary<short, List<Region>> TypeToRegion = new Dictionary<short, List<Region>>();

        #endregion

        #region Draw Data

        /// <summary>
        /// Number of tiles shown vertically; ChangeZoom keeps it between 8 and 2048.
        /// </summary>
        private float heightTiles = 8;
        /// <summary>
        /// Brush edge length in tiles, 1 to 1000, set by ChangeDrawBrushSize; the draw and erase
        /// loops run size by size over the brush tables below.
        /// </summary>
        private int _currentDrawBushSize = 1;
        /// <summary>
        /// Static tables of brush offsets, rebuilt whenever the brush size field changes, so they
        /// are shared by all instances.
        /// </summary>
        private static IntPoint[,] DrawBrushPointsSquare = null;
        private static IntPoint[,] DrawBrushPointsCircle = null;
        /// <summary>
        /// Last tile the pointer reported; OnInputMoved compares against these so Moved fires only
        /// when the pointer crosses into a different tile.
        /// </summary>
        private int _lastToolX = int.MinValue;
        private int _lastToolY = int.MinValue;

        #endregion

        #region Undo Data

        //Keeps track of every action to undo
        private Stack<UndoGroup> _undoList = new Stack<UndoGroup>();

        #endregion

        #region Line Tool Data

        //Start location for the line tool
        private IntPoint _lineToolStart;

        #endregion
        #region Spray Tool Data

        /// <summary>
        /// Built on the first spray as 5 by 5 offsets from -2 to 2.
        /// </summary>
        private static IntPoint[,] SprayPoints = null;

        #endregion

        /// <summary>
        /// Lets the nested Region class read the selector without a reference to the scene.
        /// </summary>
        public static ObjectSelector CurrentSelect =>
            _currentSelector;

        /// <summary>
        /// Makes sure the dungeon mapping exists before Begin builds the menus that use it.
        /// </summary>
        public MapMakerScene()
        {
            InitDungeons();
        }

        /// <summary>
        /// Calls MapDungeons only while ObjectDungeonMap is empty, so constructing the scene again
        /// does not repeat the mapping.
        /// </summary>
        private static void InitDungeons()
        {
            if (GameData.ObjectDungeonMap.Count == 0)
            {
                GameData.Shared.MapDungeons();
            }
        }

        /// <summary>
        /// Highlights the chosen picker button in cyan and returns the previous one to white, hides
        /// the previous selector panel, sets CurrentTool, then shows the matching selector with a
        /// new search field or, for the dungeon button, the DungeonMenu. _dungeon must already
        /// exist, so this runs only after Begin has created it.
        /// </summary>
        private void SelectPicker(SpriteNode sprite)
        {
            if (_selectedPicker != null)
            {
                _selectedPicker.Color = Color.White;
            }

            _selectedPicker = sprite;
            _selectedPicker.Color = Color.Cyan;
            if (_currentSelector != null)
            {
                _currentSelector.Hidden = true;
            }

            //Make sure to set the current tool properly.
            if (_selectedPicker == _object)
            {
                CurrentTool = CurrentTool.Objects;
            }
            else if (_selectedPicker == _tile)
            {
                CurrentTool = CurrentTool.Tiles;
            }
            else if (_selectedPicker == _region)
            {
                CurrentTool = CurrentTool.Regions;
            }
            else
            {
                // Any button other than object, tile or region lands here, including the dungeon
                // button, and the search field is removed because no selector will be shown.
                CurrentTool = CurrentTool.Dungeon;
                //Hide the search for dungeon
                _selectorSearch?.RemoveFromParent();
            }

            // Only the tile, object and region buttons have entries, so this branch always has a
            // selector to show.
            if (_objectPickers.TryGetValue(sprite, out var objectSelector))
            {
                objectSelector.Hidden = false;
                _currentSelector = objectSelector;
                _dungeon.Hidden = true;
                // Rebuilds the search field under the newly shown selector.
                MakeFilterOptions();
            }
            else if (_selectedPicker == _dungeonEditor)
            {
                _currentSelector = null;
                _dungeon.Hidden = false;
            }
            else
            {
                _currentSelector = null;
                _dungeon.Hidden = true;
            }
        }

        /// <summary>
        /// Removes any existing search field so only one is ever attached, then makes one as wide
        /// as the current selector, placed just under its bottom edge and right-aligned by the (1,
        /// 0) origin. It starts with the selector's current SearchFilter text and sends edits to
        /// FilterObjects; _currentSelector must not be null here.
        /// </summary>
        private void MakeFilterOptions()
        {
            _selectorSearch?.RemoveFromParent();
            _selectorSearch = TextFieldNode.CreateOption(_currentSelector.Size.X, 30f, _currentSelector.SearchFilter);
            _selectorSearch.ParentAnchor = _currentSelector.ParentAnchor;
            _selectorSearch.Position =
                _currentSelector.Position + new Vector3(0, _currentSelector.Size.Y, 0);
            _selectorSearch.Origin = new Vector2(1f, 0f);
            _selectorSearch.OnValueChanged = FilterObjects;
            UI.AddChild(_selectorSearch);
        }

        /// <summary>
        /// Cycles the selector's DungeonFilter through "All" followed by GameData.Dungeons,
        /// wrapping at the end. With dungeons A and B the list is All, A, B; from B the next index
        /// is 3, which wraps to 0 and gives All. A touch released outside does nothing, and a
        /// filter value not in the list is left unchanged.
        /// </summary>
        private void FilterDungeon(Node node, TouchLocation loc, bool inside)
        {
            if (!inside)
            {
                return;
            }

            var list = GameData.Dungeons.ToList();
            list.Insert(0, "All");
            var current = _currentSelector.DungeonFilter;
            for (var i = 0; i < list.Count; i++)
            {
                var filter = list[i];
                if (filter == current)
                {
                    var index = i + 1;
                    if (index >= list.Count)
                    {
                        index = 0;
                    }

                    _currentSelector.DungeonFilter = list[index];
                    return;
                }
            }
        }

        /// <summary>
        /// Search edits are ignored while no selector is shown.
        /// </summary>
        private void FilterObjects(string search)
        {
            if (_currentSelector == null)
            {
                return;
            }

            _currentSelector.SetFilter(search);
        }

        /// <summary>
        /// Fills a RoomInfo with the cropped map: every coordinate is relative to the corner of the
        /// bounding box from GetExportInfo. On an empty map it returns without touching room. Each
        /// object becomes one entry in Objects and adds its type to the list in its ObjectMap cell;
        /// regions go both to Regions and to RegionMap as a RegionType cast, and only tiles above
        /// zero are copied, so other cells stay 0.
        /// </summary>
        public void ExportTo(RoomInfo room)
        {
            GetExportInfo(out var startX, out var startY, out var width, out var height);
            if (startX == int.MaxValue)
            {
                return;
            }

            short[,] tiles = new short[width, height];
            List<MapElement> objs = new List<MapElement>();
            List<short>[,] objMap = new List<short>[width, height];
            List<MapElement> regions = new List<MapElement>();
            RegionType[,] regionMap = new RegionType[width, height];
            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    // Local cell plus crop corner gives the grid cell; with startX 2040, local x 0
                    // reads column 2040.
                    var worldX = startX + x;
                    var worldY = startY + y;
                    //objects
                    var objList = Objects[worldX, worldY];
                    if (objList != null)
                    {
                        for (int i = 0; i < objList.Count; i++)
                        {
                            GameObject obj = objList[i];
                            // X and Y fit in a short because the crop is at most 4096 wide.
                            objs.Add(new MapElement()
                            {
                                Type = obj.Data.Type,
                                X = (short)x,
                                Y = (short)y
                            });
                            if (objMap[x, y] == null)
                            {
                                objMap[x, y] = new List<short>();
                            }

                            objMap[x, y].Add(obj.Data.Type);
                        }
                    }

                    //Region
                    var region = Regions[worldX, worldY];
                    if (region != null)
                    {
                        regions.Add(new MapElement()
                        {
                            Type = region.Type,
                            X = (short)x,
                            Y = (short)y
                        });
                        regionMap[x, y] = (RegionType)region.Type;
                    }

                    //Tiles
                    var type = Tiles[worldX, worldY];
                    if (type > 0)
                    {
                        tiles[x, y] = type;
                    }
                }
            }

            room.Tiles = tiles;
            room.Objects = objs.ToArray();
            room.ObjectMap = objMap;
            room.Regions = regions.ToArray();
            room.RegionMap = regionMap;
            room.Width = width;
            room.Height = height;
        }

        /// <summary>
        /// Rebuilds the selector panels after a resize, then selects the previous button again so
        /// the matching panel and its search field are shown again.
        /// </summary>
        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
            var selected = _selectedPicker;
            MakePickers();
            SelectPicker(selected);
        }

        /// <summary>
        /// CheckMove runs before the focus test, but it checks focus itself. Keys 1 to 6 choose
        /// tools and 7 to 0 choose pickers, matching the labels drawn by CreateBottomTool; minus
        /// and plus zoom while held, Ctrl+Z undoes one stroke, Ctrl with the scroll wheel zooms
        /// faster, and mouse buttons 3 and 4 cycle tools or pickers.
        /// </summary>
        public override void Update(ClientTime time)
        {
            base.Update(time);
            CheckMove(time);

            //Let the text fields handle the key presses
            if (Scene.Focused)
            {
                return;
            }

            if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D1))
            {
                SelectTool(_draw);
            }
            else if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D2))
            {
                SelectTool(_erase);
            }
            else if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D3))
            {
                SelectTool(_sample);
            }
            else if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D4))
            {
                SelectTool(_fill);
            }
            else if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D5))
            {
                SelectTool(_line);
            }
            else if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D6))
            {
                SelectTool(_spray);
            }

            if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D0))
            {
                SelectPicker(_region);
            }
            else if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D9))
            {
                SelectPicker(_object);
            }
            else if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D8))
            {
                SelectPicker(_tile);
            }
            else if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.D7))
            {
                SelectPicker(_dungeonEditor);
            }

            if (Scene.GetKeyHeld(Microsoft.Xna.Framework.Input.Keys.OemMinus) ||
                Scene.GetKeyHeld(Microsoft.Xna.Framework.Input.Keys.Subtract))

            {
                // A positive change adds tiles to the view, which zooms out: at 100 tiles per
                // second, a 0.016 s frame adds 1.6 tiles.
                ChangeZoom(1, time.ElapsedSec);
            }
            else if (Scene.GetKeyHeld(Microsoft.Xna.Framework.Input.Keys.OemPlus) ||
                     Scene.GetKeyHeld(Microsoft.Xna.Framework.Input.Keys.Add))
            {
                ChangeZoom(-1, time.ElapsedSec);
            }

            if (Scene.GetKeyDown(Microsoft.Xna.Framework.Input.Keys.Z))
            {
                if (Scene.GetKeyHeld(Microsoft.Xna.Framework.Input.Keys.LeftControl) ||
                    Scene.GetKeyHeld(Microsoft.Xna.Framework.Input.Keys.RightControl))
                {
                    Undo();
                }
            }

            if (Scene.GetKeyHeld(Microsoft.Xna.Framework.Input.Keys.LeftControl))
            {
                if (Scene.ScrollDelta != 0)
                {
                    // Scrolling up removes 8 × 100 × dt tiles, 12.8 tiles for a 0.016 s frame,
                    // which zooms in.
                    ChangeZoom(Scene.ScrollDelta > 0 ? -8 : 8, time.ElapsedSec);
                }
            }

            // Button index 3 steps backward and index 4 steps forward.
            if (Scene.GetMouseDown(3))
            {
                ChangeTool(false);
            }
            else if (Scene.GetMouseDown(4))
            {
                ChangeTool(true);
            }
        }

        /// <summary>
        /// With LeftShift held this steps through pickers (forward: tile, object, region, dungeon,
        /// then back to tile); otherwise it steps through tools (forward: draw, erase, sample,
        /// fill, line, spray, then back to draw). Backward is the same cycle reversed, and if
        /// nothing in the cycle is selected nothing changes.
        /// </summary>
        private void ChangeTool(bool forward)
        {
            if (Scene.GetKeyHeld(Microsoft.Xna.Framework.Input.Keys.LeftShift))
            {
                if (forward)
                {
                    if (_selectedPicker == _region)
                    {
                        SelectPicker(_dungeonEditor);
                    }
                    else if (_selectedPicker == _object)
                    {
                        SelectPicker(_region);
                    }
                    else if (_selectedPicker == _tile)
                    {
                        SelectPicker(_object);
                    }
                    else if (_selectedPicker == _dungeonEditor)
                    {
                        SelectPicker(_tile);
                    }
                }
                else
                {
                    if (_selectedPicker == _region)
                    {
                        SelectPicker(_object);
                    }
                    else if (_selectedPicker == _object)
                    {
                        SelectPicker(_tile);
                    }
                    else if (_selectedPicker == _tile)
                    {
                        SelectPicker(_dungeonEditor);
                    }
                    else if (_selectedPicker == _dungeonEditor)
                    {
                        SelectPicker(_region);
                    }
                }
            }
            else
            {
                if (forward)
                {
                    if (_selectedTool == _draw)
                    {
                        SelectTool(_erase);
                    }
                    else if (_selectedTool == _erase)
                    {
                        SelectTool(_sample);
                    }
                    else if (_selectedTool == _sample)
                    {
                        SelectTool(_fill);
                    }
                    else if (_selectedTool == _fill)
                    {
                        SelectTool(_line);
                    }
                    else if (_selectedTool == _line)
                    {
                        SelectTool(_spray);
                    }
                    else if (_selectedTool == _spray)
                    {
                        SelectTool(_draw);
                    }
                }
                else
                {
                    if (_selectedTool == _draw)
                    {
                        SelectTool(_spray);
                    }
                    else if (_selectedTool == _erase)
                    {
                        SelectTool(_draw);
                    }
                    else if (_selectedTool == _sample)
                    {
                        SelectTool(_erase);
                    }
                    else if (_selectedTool == _fill)
                    {
                        SelectTool(_sample);
                    }
                    else if (_selectedTool == _line)
                    {
                        SelectTool(_fill);
                    }
                    else if (_selectedTool == _spray)
                    {
                        SelectTool(_line);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the whole editor. The input node is made slightly larger than the scene and
        /// routes touches to the tool handlers, while top labels are laid out left to right with 10
        /// units between them. The buttons must exist before MakePickers, which uses them as
        /// dictionary keys, and before the final SelectTool and SelectPicker calls.
        /// </summary>
        public override void Begin(DarzaWindow window)
        {
            base.Begin(window);
            _toolInputNode = new Node();
            _toolInputNode.Size = Size + new Vector2(4);
            _toolInputNode.OnTouchBegan = OnInputBegan;
            _toolInputNode.OnTouchMoved = OnInputMoved;
            _toolInputNode.OnTouchEnd = OnInputEnded;
            _toolInputNode.Touchable = true;
            UI.AddChild(_toolInputNode);

            var separatorWidth = 10;

            //Menu
            _menu = CreateTopLabel("Menu", separatorWidth);
            // Each label starts at the previous start plus the previous width plus the gap; if
            // "Menu" is 60 wide, Load starts at 10 + 60 + 10 = 80.
            var menuEnd = separatorWidth + _menu.ScaledSize.X + separatorWidth;

            //Load
            _load = CreateTopLabel("Load", menuEnd);
            var loadEnd = menuEnd + _load.ScaledSize.X + separatorWidth;

            //Save
            _save = CreateTopLabel("Save", loadEnd);
            var saveEnd = loadEnd + _save.ScaledSize.X + separatorWidth;

            //Toggle Objects
            _toggleObjects = CreateTopLabel("Toggle Objects", saveEnd);
            var texturesEnd = saveEnd + _toggleObjects.ScaledSize.X + separatorWidth;

            //Toggle Grid
            _toggleGrid = CreateTopLabel("Toggle Grid", texturesEnd);
            var gridEnd = texturesEnd + _toggleGrid.ScaledSize.X + separatorWidth;

            //Test
            _test = CreateTopLabel("Test", gridEnd);

            //Bottom Black Bar
            var bottomBar = TextureManager.LocalSprites.CreateSquare();
            bottomBar.SampleState = SampleStates.Point;
            bottomBar.ParentAnchor = new Vector2(0f);
            bottomBar.Origin = new Vector2(0);
            bottomBar.Color = Color.Black * 0.6f;
            bottomBar.Size = new Vector2(Size.X, Pan_Speed);
            bottomBar.Touchable = true;
            UI.AddChild(bottomBar);
            //Draw tool
            _draw = CreateBottomTool(TextureManager.GetMapEditorTool(0), 10, '1');
            // A numeric field starting at 1 whose edits rebuild the brush tables.
            _drawBrushSize = TextFieldNode.CreateOption(70f, 20, 1, TextInputFlags.Numbers);
            _drawBrushSize.ParentAnchor = _draw.ParentAnchor;
            _drawBrushSize.Position =
                _draw.Position + new Vector3(10, 30, 0f);
            _drawBrushSize.Origin = new Vector2(0.5f, 0f);
            _drawBrushSize.OnValueChanged = ChangeDrawBrushSize;
            UI.AddChild(_drawBrushSize);

            //Draw Bruch Shape
            _drawBrushShape =
                TextFieldNode.CreateEnumOption(typeof(BrushShape), BrushShape.Square, 20);
            _drawBrushShape.ParentAnchor = _draw.ParentAnchor;
            _drawBrushShape.Position =
                _draw.Position + new Vector3(10, 25 + _drawBrushShape.ScaledSize.Y, 0f);
            _drawBrushShape.Origin = new Vector2(0.5f, 0f);
            UI.AddChild(_drawBrushShape);
            // Builds the brush tables at once, because DrawTool and EraseTool index them on the
            // first stroke.
            ChangeDrawBrushSize("1");

            //erase tool
            _erase = CreateBottomTool(TextureManager.GetMapEditorTool(3),
                _draw.Position.X + _draw.ScaledSize.X + 20, '2');
            //sample tool
            _sample = CreateBottomTool(TextureManager.GetMapEditorTool(11),
                _erase.Position.X + _erase.ScaledSize.X + 20, '3');
            //Fill Tool
            _fill = CreateBottomTool(TextureManager.GetMapEditorTool(2),
                _sample.Position.X + _sample.ScaledSize.X + 20, '4');
            //Line Tool
            _line = CreateBottomTool(TextureManager.GetMapEditorTool(4),
                _fill.Position.X + _fill.ScaledSize.X + 20, '5');
            //Spray Tool
            _spray = CreateBottomTool(TextureManager.GetMapEditorTool(10),
                _line.Position.X + _line.ScaledSize.X + 20, '6');
            //Dungeon Editor Visualize
            _dungeonEditor = CreateBottomTool(TextureManager.GetMapEditorTool(12),
                _spray.Position.X + _spray.ScaledSize.X + 100, '7');
            //Tile Editor
            _tile = CreateBottomTool(TextureManager.GetMapEditorTool(6),
                _dungeonEditor.Position.X + _dungeonEditor.ScaledSize.X + 20, '8');
            //Object Editor
            _object = CreateBottomTool(TextureManager.GetMapEditorTool(7),
                _tile.Position.X + _tile.ScaledSize.X + 20, '9');
            //Region Editor
            _region = CreateBottomTool(TextureManager.GetMapEditorTool(8),
                _object.Position.X + _object.ScaledSize.X + 20, '0');

            // The world and all three grids share the same size, so the PointOnMap bounds from
            // _world.MapInfo also bound array access.
            _world = new World(this, Max_Map_Size, Max_Map_Size);
            _world.ForceAutoScale = true;
            Objects = new List<GameObject>[Max_Map_Size, Max_Map_Size];
            Regions = new Region[Max_Map_Size, Max_Map_Size];
            Tiles = new short[Max_Map_Size, Max_Map_Size];

            _regionLayer = new Node();
            _regionLayer.Layer = -12;
            _world.AddChild(_regionLayer);

            _world.AddChild(_grid = new Grid()
            {
                Alpha = 0.75f,
                Layer = int.MinValue
            });

            // Panning, rotating and camera reset use the player's saved walk, rotate and
            // reset-camera bindings.
            _moveUp = Prefs.LoadInputOption(InputOptions.WalkUp);
            _moveDown = Prefs.LoadInputOption(InputOptions.WalkDown);
            _moveLeft = Prefs.LoadInputOption(InputOptions.WalkLeft);
            _moveRight = Prefs.LoadInputOption(InputOptions.WalkRight);
            _rotateRight = Prefs.LoadInputOption(InputOptions.RotateRight);
            _rotateLeft = Prefs.LoadInputOption(InputOptions.RotateLeft);
            _resetCamera = Prefs.LoadInputOption(InputOptions.ResetCamera);

            //Create pickers
            MakePickers();
            _dungeon = new DungeonMenu(this);
            _dungeon.Origin = new Vector2(1, 0);
            _dungeon.ParentAnchor = new Vector2(1, 0);
            _dungeon.Position = new Vector3(-10, 80f, 0f);

            //Pickers start closed.
            _dungeon.Hidden = true;
            UI.AddChild(_dungeon);
            UI.AddChild(new MapMakerMouseInfo(this, _world));
            // Starts with the draw tool and the tile picker; ChangeZoom(0, 0) leaves heightTiles
            // at 8 and passes it to the world.
            SelectTool(_draw);
            SelectPicker(_tile);
            ChangeZoom(0, 0);
        }

        /// <summary>
        /// Detaches the existing selector panels and creates new tile, object and region selectors,
        /// keyed by their buttons; used by Begin and again on every resize.
        /// </summary>
        private void MakePickers()
        {
            foreach (var picker in _objectPickers.Values)
            {
                picker.RemoveFromParent();
            }

            _objectPickers.Clear();

            //Tile Picker
            AddPicker(new TileSelector(), _tile);

            //Object Picker
            AddPicker(new GameObjectSelector(), _object);

            //Region picker
            ObjectSelector regionPicker = new RegionSelector();
            AddPicker(regionPicker, _region);
        }

        /// <summary>
        /// Empty or non-numeric text keeps the previous brush, and the value is clamped to 1 to
        /// 1000. The square table holds offsets from -size/2: size 3 gives -1 to 1, and size 4
        /// gives -2 to 1 because of integer division, so even sizes reach one tile further toward
        /// negative coordinates.
        /// </summary>
        private void ChangeDrawBrushSize(string sizeString)
        {
            if (string.IsNullOrEmpty(sizeString))
            {
                return;
            }

            if (!int.TryParse(sizeString, out var size))
            {
                return;
            }

            if (size < 1)
            {
                size = 1;
            }

            if (size > 1000)
            {
                size = 1000;
            }

            //Draw bush square shape
            DrawBrushPointsSquare = new IntPoint[size, size];
            for (int y = 0; y < size; y++)
            {
                for (int x = 0; x < size; x++)
                {
                    DrawBrushPointsSquare[x, y] = new IntPoint(x - size / 2, y - size / 2);
                }
            }

            //Draw bush circular shape
            int radius = size / 2;
            DrawBrushPointsCircle = new IntPoint[size + 1, size + 1];
            for (int y = -radius; y <= radius; y++)
            {
                for (int x = -radius; x <= radius; x++)
                {
                    IntPoint point = new IntPoint(x, y);
                    if (point.Length <= radius)
                    {
                        DrawBrushPointsCircle[x + radius, y + radius] = new IntPoint(point.X, point.Y);
                    }
                }
            }

            _currentDrawBushSize = size;
        }

        /// <summary>
        /// Scales the selector panels and the dungeon menu by screen height over 800, so a
        /// 1200-unit-tall scene gives a scale of 1.5.
        /// </summary>
        private void UpdateScale()
        {
            //Fit the object selecotr windows onto the screen.
            var scale = Size.Y / 800f;
            var scaleV3 = new Vector3(scale);
            foreach (var picker in _objectPickers.Values)
            {
                picker.Scale = scaleV3;
            }

            _dungeon.Scale = scaleV3;
        }

        /// <summary>
        /// Anchors a selector panel to the top-right corner, 20 units in and 60 down, hides it
        /// until its button is selected, and registers it under that button.
        /// </summary>
        private void AddPicker(ObjectSelector picker, SpriteNode button)
        {
            picker.Origin = new Vector2(1, 0);
            picker.ParentAnchor = new Vector2(1, 0);
            picker.Position = new Vector3(-20, 60f, 0f);
            picker.Hidden = true;
            UI.AddChild(picker);
            _objectPickers[button] = picker;
        }

        /// <summary>
        /// Places a 30-unit-tall label in a holder anchored top-left, 35 units down at the given x;
        /// the touch handler tells buttons apart by reference, so the returned label must be kept
        /// in a field.
        /// </summary>
        private LabelNode CreateTopLabel(string text, float xOffset)
        {
            var startY = 35;
            var height = 30;
            GameObjectLayer holder = new GameObjectLayer();
            holder.ParentAnchor = new Vector2(0, 1);
            holder.Position = new Vector3(xOffset, -startY, 0);
            LabelNode label = new LabelNode();
            label.Font = GameFont.Jaunt;
            label.ScaleTo(height);
            label.Origin = new Vector2(0f, 1f);
            label.Text = text;
            label.Touchable = true;
            label.TouchColorShift = true;
            label.OnTouchEnd = OnButtonTouched;
            holder.AddChild(label);
            UI.AddChild(holder);
            return label;
        }

        /// <summary>
        /// Draws the key hint at xOffset and the tool icon just to its right, both 10 up from the
        /// bottom; Begin reads the returned icon's position and width to place the next button.
        /// </summary>
        private SpriteNode CreateBottomTool(Sprite sprite, float xOffset, char key)
        {
            var buttonHeight = 30;
            LabelNode label = new LabelNode();
            label.Font = GameFont.Jaunt32;
            label.ScaleTo(20);
            label.Origin = new Vector2(0f, 0f);
            label.ParentAnchor = new Vector2(0, 0);
            label.Text = key.ToString();
            label.Position = new Vector3(xOffset, 10f, 0f);
            UI.AddChild(label);
            SpriteNode tool = new SpriteNode(sprite);
            tool.Origin = new Vector2(0f, 0f);
            tool.ParentAnchor = new Vector2(0f, 0f);
            tool.Position = new Vector3(label.Position.X + label.ScaledSize.X, 10f, 0f);
            tool.ScaleAspectHeight(buttonHeight);
            tool.Touchable = true;
            tool.TouchColorShift = true;
            tool.OnTouchEnd = OnButtonTouched;
            UI.AddChild(tool);

            return tool;
        }

        /// <summary>
        /// Like CreateBottomTool but with the icon at xOffset and its key label placed to the left
        /// by the icon's width plus 4.
        /// </summary>
        private SpriteNode CreateBottomSelector(Sprite sprite, float xOffset, char key)
        {
            var buttonHeight = 30;
            SpriteNode selector = new SpriteNode(sprite);
            selector.Origin = new Vector2(0f, 0f);
            selector.ParentAnchor = new Vector2(0f, 0f);
            selector.Position = new Vector3(xOffset, 10f, 0f);
            selector.ScaleAspectHeight(buttonHeight);
            selector.Touchable = true;
            selector.TouchColorShift = true;
            selector.OnTouchEnd = OnButtonTouched;
            UI.AddChild(selector);

            LabelNode label = new LabelNode();
            label.Font = GameFont.Jaunt32;
            label.ScaleTo(20);
            label.Origin = new Vector2(0f, 0f);
            label.ParentAnchor = new Vector2(0, 0);
            label.Text = key.ToString();
            label.Position = new Vector3(xOffset - selector.ScaledSize.X - 4, 10f, 0f);
            UI.AddChild(label);

            return selector;
        }

        #region Input

        /// <summary>
        /// Math.Floor rather than an int cast, so -0.3 maps to tile -1 instead of 0 and negative
        /// positions are not merged into tile 0.
        /// </summary>
        private void OnInputBegan(Node n, TouchLocation t)
        {
            var worldPos = _world.ScreenToWorldPoint(new Vector3(t.Position, 0));
            _lastToolX = (int)Math.Floor(worldPos.X);
            _lastToolY = (int)Math.Floor(worldPos.Y);
            Tool(_lastToolX, _lastToolY, ToolState.Start);
        }

        private void OnInputMoved(Node n, TouchLocation t)
        {
            var worldPos = _world.ScreenToWorldPoint(new Vector3(t.Position, 0));
            int x = (int)Math.Floor(worldPos.X);
            int y = (int)Math.Floor(worldPos.Y);
            // Moved fires only when the pointer enters a new tile, so a drag inside one tile
            // stamps the brush once.
            if (_lastToolX != x || _lastToolY != y)
            {
                Tool(x, y, ToolState.Moved);
                _lastToolX = x;
                _lastToolY = y;
            }
        }

        /// <summary>
        /// End always fires, even on the same tile, because the line tool draws and every stroke
        /// tool flushes its undo group here.
        /// </summary>
        private void OnInputEnded(Node n, TouchLocation t, bool c)
        {
            var worldPos = _world.ScreenToWorldPoint(new Vector3(t.Position, 0));
            int x = (int)Math.Floor(worldPos.X);
            int y = (int)Math.Floor(worldPos.Y);
            Tool(x, y, ToolState.End);
        }

        /// <summary>
        /// Acts only when the flag is true (the flag FilterDungeon names inside), then compares the
        /// touched node by reference with each toolbar button.
        /// </summary>
        private void OnButtonTouched(Node n, TouchLocation t, bool c)
        {
            if (!c)
            {
                return;
            }

            if (n == _save)
            {
                Save();
            }
            else if (n == _load)
            {
                Load();
            }
            else if (n == _clear)
            {
                Clear();
            }
            else if (n == _menu)
            {
                Menu();
            }
            else if (n == _toggleObjects)
            {
                _world.GameObjectLayer.Hidden = !_world.GameObjectLayer.Hidden;
            }
            else if (n == _toggleGrid)
            {
                _grid.Hidden = !_grid.Hidden;
            }
            else if (n == _draw)
            {
                SelectTool(_draw);
            }
            else if (n == _erase)
            {
                SelectTool(_erase);
            }
            else if (n == _sample)
            {
                SelectTool(_sample);
            }
            else if (n == _fill)
            {
                SelectTool(_fill);
            }
            else if (n == _line)
            {
                SelectTool(_line);
            }
            else if (n == _spray)
            {
                SelectTool(_spray);
            }
            else if (n == _region)
            {
                SelectPicker(_region);
            }
            else if (n == _object)
            {
                SelectPicker(_object);
            }
            else if (n == _tile)
            {
                SelectPicker(_tile);
            }
            else if (n == _dungeonEditor)
            {
                SelectPicker(_dungeonEditor);
            }
        }

        #endregion

        #region Toolbar Actions

        /// <summary>
        /// Leaves the editor for the main menu.
        /// </summary>
        private void Menu()
        {
            DarzaWindow.SetScene(new MainMenuScene());
        }

        /// <summary>
        /// Static, so the hooks are shared by every instance; until this is called, Save and Load
        /// return immediately.
        /// </summary>
        public static void SetHooks(Action<Func<string, Action<Action<int, int, MapElement[], MapElement[],
            MapElement[]>>>> save, Func<IMapReader> load)
        {
            SaveAction = save;
            LoadAction = load;
        }

        /// <summary>
        /// Builds the export only when the hook calls the function: the crop from GetExportInfo,
        /// then object, region and tile elements with coordinates relative to the crop corner. An
        /// empty map delivers 0 by 0 and three empty arrays.
        /// </summary>
        private void Save()
        {
            if (SaveAction == null)
            {
                return;
            }

            SaveAction?.Invoke((string fileName) =>
            {
                GetExportInfo(out var startX, out var startY, out var width, out var height);
                if (startX == int.MaxValue)
                {
                    return (callback) => { callback(0, 0, new MapElement[0], new MapElement[0], new MapElement[0]); };
                }

                List<MapElement> tiles = new List<MapElement>();
                List<MapElement> objs = new List<MapElement>();
                List<MapElement> regions = new List<MapElement>();
                for (var y = 0; y < height; y++)
                {
                    for (var x = 0; x < width; x++)
                    {
                        var worldX = startX + x;
                        var worldY = startY + y;
                        //objects
                        var objList = Objects[worldX, worldY];
                        if (objList != null)
                        {
                            for (int i = 0; i < objList.Count; i++)
                            {
                                GameObject obj = objList[i];
                                objs.Add(new MapElement()
                                {
                                    Type = obj.Data.Type,
                                    X = (short)x,
                                    Y = (short)y
                                });
                            }
                        }

                        //Region
                        var region = Regions[worldX, worldY];
                        if (region != null)
                        {
                            regions.Add(new MapElement()
                            {
                                Type = region.Type,
                                X = (short)x,
                                Y = (short)y
                            });
                        }

                        //Tiles
                        var type = Tiles[worldX, worldY];
                        if (type > 0)
                        {
                            tiles.Add(new MapElement()
                            {
                                Type = type,
                                X = (short)x,
                                Y = (short)y
                            });
                        }
                    }
                }

                //We are exporting RMAP
                if (!fileName.EndsWith(".bmap"))
                {
                    var map = RmapConverter.Convert(width, height, tiles.ToArray(), objs.ToArray(), regions.ToArray()).GetTiles();
                    List<MapElement> rmapTiles = new List<MapElement>();
                    bool[,] got = new bool[width, height];
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            var rmapTile = map[x, y];
                            if (!got[rmapTile.X, rmapTile.Y] && rmapTile.Type != 0)
                            {
                                got[rmapTile.X, rmapTile.Y] = true;
                                rmapTiles.Add(rmapTile);
                            }
                        }
                    }

                    tiles = rmapTiles;
                }

                // The callback receives width, height, objects, tiles, regions in that order.
                return (callback) => { callback(width, height, objs.ToArray(), tiles.ToArray(), regions.ToArray()); };
            });
        }

        /// <summary>
        /// Scans every cell for a tile above zero, an object list or a region and returns the
        /// inclusive bounding box; cells (10,20) and (12,25) give start (10,20), width 3 and height
        /// 6. A cell whose object list exists but is empty still counts. On an empty map startX
        /// stays int.MaxValue, which every caller checks before using width or height.
        /// </summary>
        private void GetExportInfo(out int startX, out int startY, out int width, out int height)
        {
            startX = int.MaxValue;
            startY = int.MaxValue;
            int endX = int.MinValue, endY = int.MinValue;
            for (var y = 0; y < Max_Map_Size; y++)
            {
                for (var x = 0; x < Max_Map_Size; x++)
                {
                    if (Tiles[x, y] > 0 || Objects[x, y] != null || Regions[x, y] != null)
                    {
                        if (x < startX)
                        {
                            startX = x;
                        }

                        if (y < startY)
                        {
                            startY = y;
                        }

                        if (x > endX)
                        {
                            endX = x;
                        }

                        if (y > endY)
                        {
                            endY = y;
                        }
                    }
                }
            }

            width = endX + 1 - startX;
            height = endY + 1 - startY;
        }

        /// <summary>
        /// Asks the load hook for a reader and stops if the hook is missing or returns null.
        /// </summary>
        private void Load()
        {
            if (LoadAction == null)
            {
                return;
            }

            var reader = LoadAction?.Invoke();
            if (reader == null)
            {
                return;
            }

            Load(reader);
        }

        /// <summary>
        /// Clears the editor, then writes the reader's contents centred on cell 2048: with width
        /// 100, startX is 2048 - 50 = 1998. All writes pass undoable false, and the camera ends on
        /// the first region of type 1 if one exists, otherwise on the centre.
        /// </summary>
        public void Load(IMapReader rdr)
        {
            Clear();
            var width = rdr.GetWidth();
            var height = rdr.GetHeight();
            var tiles = rdr.GetTiles();
            bool[,] got = new bool[width, height];
            var objects = rdr.GetObjects();
            var regions = rdr.GetRegions();

            var focus = new GamePoint(2048, 2048);
            var startX = (int)focus.X - width / 2;
            var startY = (int)focus.Y - height / 2;
            // Clear leaves TypeToRegion alone, so it is emptied here before the regions are
            // redrawn.
            TypeToRegion.Clear();
            foreach (var region in regions)
            {
                if (region.Type == 1)
                {
                    focus = new GamePoint(startX + region.X, startY + region.Y);
                    break;
                }
            }

            // Each cell of the reader's grid names a tile with its own X, Y, Width and Height; the
            // got mask paints each tile once, filling its whole Width by Height block.
            for (var oy = 0; oy < height; oy++)
            {
                for (var ox = 0; ox < width; ox++)
                {
                    var tile = tiles[ox, oy];
                    if (got[tile.X, tile.Y])
                    {
                        continue;
                    }

                    got[tile.X, tile.Y] = true;
                    for (var y = 0; y < tile.Height; y++)
                    {
                        for (int x = 0; x < tile.Width; x++)
                        {
                            DrawTile(startX + tile.X + x, startY + tile.Y + y, tile.Type, false);
                        }
                    }
                }
            }

            foreach (var obj in objects)
            {
                DrawObject(startX + obj.X, startY + obj.Y, obj.Type, false);
            }

            foreach (var reg in regions)
            {
                DrawRegion(startX + reg.X, startY + reg.Y, reg.Type, false);
            }

            SetFocus(focus.X, focus.Y);
            // Leaves the loaded map with an empty undo history.
            ClearUndos();
        }

        /// <summary>
        /// Replaces the grids with empty ones, resets the world, removes all region sprites and
        /// drops the undo history.
        /// </summary>
        private void Clear()
        {
            _regionLayer.RemoveAllChildren();
            _world.ClearWorld();
            _world.NewWorld();
            Objects = new List<GameObject>[Max_Map_Size, Max_Map_Size];
            Regions = new Region[Max_Map_Size, Max_Map_Size];
            Tiles = new short[Max_Map_Size, Max_Map_Size];
            ClearUndos();
        }

        #endregion

        #region Undo Systems

        /// <summary>
        /// Reverses one whole stroke; because Actions is a stack, the newest change is undone
        /// first, so a tile changed 0 to 5 to 7 in one stroke goes back 7 to 5, then 5 to 0.
        /// </summary>
        private void Undo()
        {
            if (_undoList.Count <= 0)
            {
                return;
            }

            UndoGroup group = _undoList.Pop();
            while (group.Actions.Count > 0)
            {
                UndoAction(group.Actions.Pop());
            }
        }

        /// <summary>
        /// An object action with NewType 0 is an erase, so every recorded type is redrawn.
        /// Otherwise it was a placement: the first object of that type in the cell is removed and a
        /// blocking type it replaced is redrawn, while -1 means none was replaced. For regions and
        /// tiles an old type of zero or less means the cell was empty and is erased; otherwise the
        /// old type is drawn back.
        /// </summary>
        private void UndoAction(ToolAction action)
        {
            switch (action.ObjType)
            {
                case MapObjectType.Object:
                {
                    if (action.NewType == 0)
                    {
                        foreach (var old in action.OldTypes)
                        {
                            DrawObject(action.X, action.Y, old, false);
                        }
                    }
                    else
                    {
                        // The placement being undone created this list, so it is not null here.
                        var list = Objects[action.X, action.Y];
                        //Remove the object
                        for (var i = 0; i < list.Count; i++)
                        {
                            GameObject obj = list[i];
                            if (obj.Data.Type == action.NewType)
                            {
                                _world.RemoveObject(obj);
                                list.RemoveAt(i);
                                break;
                            }
                        }

                        //recreate old objects
                        foreach (var old in action.OldTypes)
                        {
                            if (old > 0)
                            {
                                DrawObject(action.X, action.Y, old, false);
                            }
                        }
                    }

                    break;
                }
                case MapObjectType.Region:
                    if (action.OldTypes[0] <= 0)
                    {
                        EraseRegion(action.X, action.Y, false);
                    }
                    else
                    {
                        DrawRegion(action.X, action.Y, action.OldTypes[0], false);
                    }

                    break;
                case MapObjectType.Tile:
                    if (action.OldTypes[0] <= 0)
                    {
                        EraseTile(action.X, action.Y, false);
                    }
                    else
                    {
                        DrawTile(action.X, action.Y, action.OldTypes[0], false);
                    }

                    break;
            }
        }

        /// <summary>
        /// Empty groups are not pushed, so Ctrl+Z never spends a step on a stroke that changed
        /// nothing.
        /// </summary>
        private void FlushUndo()
        {
            if (_currentUndo.Actions.Count == 0)
            {
                return;
            }

            //Push the undo
            _undoList.Push(_currentUndo);
            //Start the new undo
            _currentUndo = new UndoGroup();
        }

        private void ClearUndos()
        {
            _undoList = new Stack<UndoGroup>();
            _currentUndo = new UndoGroup();
        }

        #endregion

        /// <summary>
        /// Moves the cyan highlight to the chosen tool button; Tool routes input by comparing
        /// against _selectedTool.
        /// </summary>
        private void SelectTool(SpriteNode sprite)
        {
            if (_selectedTool != null)
            {
                _selectedTool.Color = Color.White;
            }

            _selectedTool = sprite;
            _selectedTool.Color = Color.Cyan;
        }

        /// <summary>
        /// Every draw, erase and sample path checks this before indexing the grids.
        /// </summary>
        private bool PointOnMap(int x, int y)
        {
            return x >= 0 && x < _world.MapInfo.Width && y >= 0 && y < _world.MapInfo.Height;
        }

        #region Tools

        /// <summary>
        /// Sends the tile and stroke phase to the selected tool; with no tool selected nothing
        /// happens.
        /// </summary>
        private void Tool(int x, int y, ToolState state)
        {
            //Are we doing draw?
            if (_selectedTool == _draw)
            {
                DrawTool(x, y, state);
            }
            else if (_selectedTool == _erase)
            {
                EraseTool(x, y, state);
            }
            else if (_selectedTool == _sample)
            {
                SampleTool(x, y, state);
            }
            else if (_selectedTool == _fill)
            {
                FillTool(x, y, state);
            }
            else if (_selectedTool == _line)
            {
                LineTool(x, y, state);
            }
            else if (_selectedTool == _spray)
            {
                SprayTool(x, y, state);
            }
        }

        /// <summary>
        /// Start and Moved stamp the brush centred on the tile, and End flushes, so one
        /// press-drag-release is one undo step. The shape is read for each point, so changing it
        /// mid-stroke takes effect at once.
        /// </summary>
        private void DrawTool(int x, int y, ToolState state)
        {
            if (_currentSelector == null)
            {
                return;
            }

            var type = _currentSelector.SelectedType;
            switch (state)
            {
                case ToolState.Start:
                {
                    for (int sizeY = 0; sizeY < _currentDrawBushSize; sizeY++)
                    {
                        for (int sizeX = 0; sizeX < _currentDrawBushSize; sizeX++)
                        {
                            IntPoint point;
                            if (_drawBrushShape.Value == BrushShape.Square)
                            {
                                point = DrawBrushPointsSquare[sizeX, sizeY];
                            }
                            else
                            {
                                point = DrawBrushPointsCircle[sizeX, sizeY];
                            }

                            Draw(point.X + x, point.Y + y, type);
                        }
                    }

                    break;
                }
                case ToolState.Moved:
                {
                    for (int sizeY = 0; sizeY < _currentDrawBushSize; sizeY++)
                    {
                        for (int sizeX = 0; sizeX < _currentDrawBushSize; sizeX++)
                        {
                            IntPoint point;
                            if (_drawBrushShape.Value == BrushShape.Square)
                            {
                                point = DrawBrushPointsSquare[sizeX, sizeY];
                            }
                            else
                            {
                                point = DrawBrushPointsCircle[sizeX, sizeY];
                            }

                            Draw(point.X + x, point.Y + y, type);
                        }
                    }

                    break;
                }
                case ToolState.End:
                {
                    FlushUndo();
                    break;
                }
            }
        }

        /// <summary>
        /// Tile (0,0) is never written by any tool; the selector's object type chooses which grid
        /// is edited.
        /// </summary>
        private void Draw(int x, int y, short type)
        {
            //Leave the origin untouched
            if (x == 0 && y == 0)
            {
                return;
            }

            switch (_currentSelector.ObjectType)
            {
                case MapObjectType.Object:
                    DrawObject(x, y, type, true);
                    break;
                case MapObjectType.Region:
                    DrawRegion(x, y, type, true);
                    break;
                case MapObjectType.Tile:
                    DrawTile(x, y, type, true);
                    break;
            }
        }

        /// <summary>
        /// Off-map cells and types missing from DataManager are ignored, and a type already present
        /// in the cell is not added again. Placing a path-blocking static object removes every
        /// blocking object already in the cell; foundType keeps the type of a removed one, or -1,
        /// for undo. The new object is centred in the tile, so tile (3,4) puts it at (3.5, 4.5).
        /// </summary>
        private void DrawObject(int x, int y, short type, bool undoable)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            if (!DataManager.Data.Objects.ContainsKey(type))
            {
                return;
            }

            var list = Objects[x, y];
            bool newBlockingObject = DataManager.Data.Objects[type] is StaticObjectData staticData &&
                                     staticData.BlocksPath;
            short foundType = -1;
            if (list == null)
            {
                list = new List<GameObject>();
                Objects[x, y] = list;
            }
            else
            {
                for (var index = 0; index < list.Count; index++)
                {
                    GameObject gameObject = list[index];
                    if (gameObject.Data.Type == type)
                    {
                        return;
                    }

                    if (newBlockingObject && gameObject.Data is StaticObjectData data && data.BlocksPath)
                    {
                        foundType = gameObject.Data.Type;
                        _world.RemoveObject(gameObject);
                        list.RemoveAt(index);
                        // Stepping back keeps the loop from skipping the object that shifts into
                        // the removed slot.
                        index--;
                    }
                }
            }

            GameObject obj = GameObject.Create(type);
            obj.FromEditor = true;
            obj.GameId = _nextObjId++;
            obj.UpdatePosition(new GamePoint(x + 0.5f, y + 0.5f), true, 1, 1);
            _world.AddSortObject(obj);
            list.Add(obj);
            if (undoable)
            {
                _currentUndo.AddAction(new ToolAction()
                {
                    ObjType = MapObjectType.Object,
                    NewType = type,
                    OldTypes = new[] { foundType },
                    X = (short)x,
                    Y = (short)y
                });
            }
        }

        /// <summary>
        /// A cell holds one region; drawing the same type does nothing. Replacing a region removes
        /// the old sprite and drops it from its TypeToRegion list before the new one is added, and
        /// undo records the old type, or -1 if the cell was empty.
        /// </summary>
        private void DrawRegion(int x, int y, short type, bool undoable)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            var old = Regions[x, y];
            if (old != null && old.Type == type)
            {
                return;
            }

            Region region = new Region(type, x, y, _regionLayer);
            Regions[x, y] = region;
            short oldType = -1;
            if (old != null)
            {
                oldType = old.Type;
                old.Sprite.RemoveFromParent();
                if (TypeToRegion.ContainsKey(old.Type))
                {
                    TypeToRegion[old.Type].Remove(old);
                }
            }

            var cur = Regions[x, y];
            if (!TypeToRegion.ContainsKey(cur.Type))
            {
                TypeToRegion[cur.Type] = new List<Region>();
            }

            TypeToRegion[cur.Type].Add(cur);
            if (undoable)
            {
                _currentUndo.AddAction(new ToolAction()
                {
                    ObjType = MapObjectType.Region,
                    NewType = type,
                    OldTypes = new[] { oldType },
                    X = (short)x,
                    Y = (short)y
                });
            }
        }

        /// <summary>
        /// Undo is recorded only when the type actually changes, but the grid and the tilemap are
        /// written either way.
        /// </summary>
        private void DrawTile(int x, int y, short type, bool undoable)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            var oldType = Tiles[x, y];
            if (oldType != type && undoable)
            {
                _currentUndo.AddAction(new ToolAction()
                {
                    ObjType = MapObjectType.Tile,
                    NewType = type,
                    OldTypes = new[] { oldType },
                    X = (short)x,
                    Y = (short)y
                });
            }

            Tiles[x, y] = type;
            _world.Tilemap.UpdateTile(x, y, type);
        }

        /// <summary>
        /// Same stroke handling as DrawTool, but each brush cell is erased in the selector's grid
        /// instead of drawn.
        /// </summary>
        private void EraseTool(int x, int y, ToolState state)
        {
            if (_currentSelector == null)
            {
                return;
            }

            switch (state)
            {
                case ToolState.Start:
                {
                    for (int sizeY = 0; sizeY < _currentDrawBushSize; sizeY++)
                    {
                        for (int sizeX = 0; sizeX < _currentDrawBushSize; sizeX++)
                        {
                            IntPoint point;
                            if (_drawBrushShape.Value == BrushShape.Square)
                            {
                                point = DrawBrushPointsSquare[sizeX, sizeY];
                            }
                            else
                            {
                                point = DrawBrushPointsCircle[sizeX, sizeY];
                            }

                            Erase(point.X + x, point.Y + y);
                        }
                    }

                    break;
                }
                case ToolState.Moved:
                {
                    for (int sizeY = 0; sizeY < _currentDrawBushSize; sizeY++)
                    {
                        for (int sizeX = 0; sizeX < _currentDrawBushSize; sizeX++)
                        {
                            IntPoint point;
                            if (_drawBrushShape.Value == BrushShape.Square)
                            {
                                point = DrawBrushPointsSquare[sizeX, sizeY];
                            }
                            else
                            {
                                point = DrawBrushPointsCircle[sizeX, sizeY];
                            }

                            Erase(point.X + x, point.Y + y);
                        }
                    }

                    break;
                }
                case ToolState.End:
                {
                    FlushUndo();
                    break;
                }
            }
        }

        /// <summary>
        /// Keeps tile (0,0), as Draw does, and picks the grid by selector type.
        /// </summary>
        private void Erase(int x, int y)
        {
            //Leave the origin untouched
            if (x == 0 && y == 0)
            {
                return;
            }

            switch (_currentSelector.ObjectType)
            {
                case MapObjectType.Object:
                    EraseObject(x, y, true);
                    break;
                case MapObjectType.Region:
                    EraseRegion(x, y, true);
                    break;
                case MapObjectType.Tile:
                    EraseTile(x, y, true);
                    break;
            }
        }

        /// <summary>
        /// Records every type in the cell, in list order, before removal so undo can recreate them
        /// all; an empty cell records nothing. The cell becomes null so GetExportInfo no longer
        /// counts it.
        /// </summary>
        private void EraseObject(int x, int y, bool undoable)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            var list = Objects[x, y];
            if (list == null)
            {
                return;
            }

            if (undoable)
            {
                _currentUndo.AddAction(new ToolAction()
                {
                    ObjType = MapObjectType.Object,
                    NewType = 0,
                    OldTypes = list.Select(a => a.Data.Type).ToArray(),
                    X = (short)x,
                    Y = (short)y,
                });
            }

            foreach (var gameObject in list)
            {
                _world.RemoveObject(gameObject);
            }

            Objects[x, y] = null;
        }

        /// <summary>
        /// Removes the region's sprite and clears the cell; undo records its type.
        /// </summary>
        private void EraseRegion(int x, int y, bool undoable)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            var old = Regions[x, y];
            if (old == null)
            {
                return;
            }

            old.Sprite.RemoveFromParent();
            Regions[x, y] = null;
            if (undoable)
            {
                _currentUndo.AddAction(new ToolAction()
                {
                    ObjType = MapObjectType.Region,
                    NewType = 0,
                    OldTypes = new[] { old.Type },
                    X = (short)x,
                    Y = (short)y,
                });
            }
        }

        /// <summary>
        /// Undo is recorded only when a tile was present; the cell and the tilemap are set to 0
        /// either way.
        /// </summary>
        private void EraseTile(int x, int y, bool undoable)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            var oldType = Tiles[x, y];
            if (oldType > 0 && undoable)
            {
                _currentUndo.AddAction(new ToolAction()
                {
                    ObjType = MapObjectType.Tile,
                    NewType = 0,
                    OldTypes = new[] { oldType },
                    X = (short)x,
                    Y = (short)y
                });
            }


            Tiles[x, y] = 0;
            _world.Tilemap.UpdateTile(x, y, 0);
        }

        /// <summary>
        /// Picks up the type under the pointer on press and on each new tile, recording no undo. A
        /// successful sample switches to the draw tool, so the rest of the same drag paints with
        /// the sampled type.
        /// </summary>
        private void SampleTool(int x, int y, ToolState state)
        {
            if (_currentSelector == null)
            {
                return;
            }

            switch (state)
            {
                case ToolState.Start:

                    Sample(x, y);
                    break;
                case ToolState.Moved:
                    Sample(x, y);
                    break;
                case ToolState.End:

                    break;
            }
        }

        private void Sample(int x, int y)
        {
            switch (_currentSelector.ObjectType)
            {
                case MapObjectType.Object:
                    SampleObject(x, y);
                    break;
                case MapObjectType.Region:
                    SampleRegion(x, y);
                    break;
                case MapObjectType.Tile:
                    SampleTile(x, y);
                    break;
            }
        }

        /// <summary>
        /// Takes the type of the first object in the cell; an empty or missing list, or type 0,
        /// leaves the selection unchanged.
        /// </summary>
        private void SampleObject(int x, int y)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            var objs = Objects[x, y];
            if (objs == null)
            {
                return;
            }

            if (objs.Count == 0)
            {
                return;
            }

            if (objs[0].Data.Type == 0)
            {
                return;
            }

            _currentSelector.SetSelectedType(objs[0].Data.Type);
            SelectTool(_draw);
        }

        /// <summary>
        /// Takes the type of the region in the cell, if any, and switches to drawing.
        /// </summary>
        private void SampleRegion(int x, int y)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            var region = Regions[x, y];
            if (region == null)
            {
                return;
            }

            _currentSelector.SetSelectedType(region.Type);
            SelectTool(_draw);
        }

        /// <summary>
        /// Empty cells (type 0 or below) leave the selection unchanged.
        /// </summary>
        private void SampleTile(int x, int y)
        {
            if (!PointOnMap(x, y))
            {
                return;
            }

            var type = Tiles[x, y];
            if (type <= 0)
            {
                return;
            }

            _currentSelector.SetSelectedType(type);
            SelectTool(_draw);
        }

        /// <summary>
        /// Flood-fills tiles only and only on press: the four-connected area of cells matching the
        /// clicked tile's type becomes the selected type, and the whole fill is one undo group.
        /// Clicking a tile that already has the target type does nothing, and the visited mask is a
        /// fresh 4096 by 4096 bool array on each fill.
        /// </summary>
        private void FillTool(int x, int y, ToolState state)
        {
            if (!PointOnMap(x, y) || _currentSelector == null)
            {
                return;
            }

            if (state != ToolState.Start)
            {
                return;
            }

            if (_currentSelector.ObjectType != MapObjectType.Tile)
            {
                return;
            }

            short tileAt = Tiles[x, y];
            short tileTo = _currentSelector.SelectedType;
            if (tileAt == tileTo)
            {
                return;
            }

            Queue<FillToolData> queue = new Queue<FillToolData>();
            queue.Enqueue(new FillToolData() { X = (short)x, Y = (short)y });
            bool[,] finished = new bool[Max_Map_Size, Max_Map_Size];
            while (queue.Count > 0)
            {
                var seek = queue.Dequeue();
                FillAddNeighborsToQueue(tileAt, tileTo, seek.X, seek.Y, queue, finished);
            }

            FlushUndo();
        }

        /// <summary>
        /// Paints the dequeued cell, then checks its four neighbours. A neighbour is marked
        /// finished when first checked, even if it does not match, so each cell is tested and
        /// queued at most once; a 1 by 3 strip of type 5 filled from its middle paints the middle,
        /// then queues and paints both ends.
        /// </summary>
        private void FillAddNeighborsToQueue(short seekType, short newType, int x, int y,
            Queue<FillToolData> queue, bool[,] finished)
        {
            //paint this one
            DrawTile(x, y, newType, true);
            finished[x, y] = true;

            //check the other 4 points
            //Up
            if (PointOnMap(x, y + 1) && !finished[x, y + 1])
            {
                finished[x, y + 1] = true;
                if (Tiles[x, y + 1] == seekType)
                {
                    queue.Enqueue(new FillToolData() { X = (short)x, Y = (short)(y + 1) });
                }
            }

            //Down
            if (PointOnMap(x, y - 1) && !finished[x, y - 1])
            {
                finished[x, y - 1] = true;
                if (Tiles[x, y - 1] == seekType)
                {
                    queue.Enqueue(new FillToolData() { X = (short)x, Y = (short)(y - 1) });
                }
            }

            //right
            if (PointOnMap(x + 1, y) && !finished[x + 1, y])
            {
                finished[x + 1, y] = true;
                if (Tiles[x + 1, y] == seekType)
                {
                    queue.Enqueue(new FillToolData() { X = (short)(x + 1), Y = (short)(y) });
                }
            }

            //Left
            if (PointOnMap(x - 1, y) && !finished[x - 1, y])
            {
                finished[x - 1, y] = true;
                if (Tiles[x - 1, y] == seekType)
                {
                    queue.Enqueue(new FillToolData() { X = (short)(x - 1), Y = (short)(y) });
                }
            }
        }

        /// <summary>
        /// Press records the anchor and draws it; moving draws nothing; release draws the line to
        /// the release tile and flushes, so the whole line is one undo step.
        /// </summary>
        private void LineTool(int x, int y, ToolState state)
        {
            if (_currentSelector == null)
            {
                return;
            }

            var type = _currentSelector.SelectedType;
            switch (state)
            {
                case ToolState.Start:
                    _lineToolStart = new IntPoint(x, y);
                    Draw(x, y, type);
                    break;
                case ToolState.Moved:
                    break;
                case ToolState.End:
                    DrawLineTool(x, y, type);
                    FlushUndo();
                    break;
            }
        }

        /// <summary>
        /// Steps i from 0 to the distance rounded up, drawing the release tile offset back by i
        /// along the angle; the int casts truncate toward zero. A horizontal 4-tile drag gives five
        /// steps, i = 0 to 4, and Draw skips any repeated cells that already hold the type.
        /// </summary>
        private void DrawLineTool(int x, int y, short type)
        {
            GamePoint start = _lineToolStart.ToPoint();
            GamePoint end = new GamePoint(x, y);
            Angle angle = new Angle(GamePoint.From(start, end));
            var max = (int)Math.Ceiling(start.Distance(end));
            for (int i = 0; i <= max; i++)
            {
                var dx = (int)(i * Math.Cos(angle.Radians));
                var dy = (int)(i * Math.Sin(angle.Radians));
                Draw(x - dx, y - dy, type);
            }
        }

        /// <summary>
        /// Sprays on press and on every new tile, flushing on release so the stroke is one undo
        /// step.
        /// </summary>
        private void SprayTool(int x, int y, ToolState state)
        {
            if (_currentSelector == null)
            {
                return;
            }

            var type = _currentSelector.SelectedType;
            switch (state)
            {
                case ToolState.Start:
                    DrawSpray(x, y, type);
                    break;
                case ToolState.Moved:
                    DrawSpray(x, y, type);
                    break;
                case ToolState.End:
                    FlushUndo();
                    break;
            }
        }

        /// <summary>
        /// Although the table holds offsets -2 to 2, the loops read only indices 0 to 2, so the
        /// sprayed cells are offsets -2 to 0 on each axis, a 3 by 3 block up to the pointer tile.
        /// Each of those cells is drawn only when dRandom.Next(21) returns 0.
        /// </summary>
        private void DrawSpray(int x, int y, short type)
        {
            if (SprayPoints == null)
            {
                SprayPoints = new IntPoint[5, 5];
                for (int ix = 0; ix < 5; ix++)
                {
                    for (int iy = 0; iy < 5; iy++)
                    {
                        SprayPoints[ix, iy] = new IntPoint(ix - 2, iy - 2);
                    }
                }
            }

            for (var ix = 0; ix < 3; ix++)
            {
                for (var iy = 0; iy < 3; iy++)
                {
                    var sprayPoint = SprayPoints[ix, iy];
                    if (dRandom.Next(21) == 0)
                    {
                        Draw(sprayPoint.X + x, sprayPoint.Y + y, type);
                    }
                }
            }
        }

        #endregion

        #region Camera

        /// <summary>
        /// Adds addTiles × dt × 100 and clamps to 8 to 2048; addTiles 1 with dt 0.02 adds 2 tiles.
        /// </summary>
        public void ChangeZoom(int addTiles, float dt)
        {
            heightTiles += addTiles * dt * 100;
            heightTiles = Math.Min(2048, Math.Max(8, heightTiles));
            _world.SetHeightTiles(heightTiles);
        }

        /// <summary>
        /// Runs only while no text field has focus. Opposing rotate keys cancel, held direction
        /// keys add to a vector (up and right give (1,1)), and that vector becomes an angle turned
        /// by minus the world rotation so panning follows screen directions. The offset is scaled
        /// by elapsed seconds and Pan_Speed, and the reset key zeroes rotation only, not position
        /// or zoom.
        /// </summary>
        private void CheckMove(ClientTime time)
        {
            if (!Scene.Focused)
            {
                //Check rotate
                bool rotateLeft = _rotateLeft.Held(Scene);
                bool rotateRgiht = _rotateRight.Held(Scene);
                if (rotateLeft && !rotateRgiht)
                {
                    _world.SetWorldRotation(World.WorldRotation - Rotation_Speed * time.ElapsedSec);
                }
                else if (rotateRgiht && !rotateLeft)
                {
                    _world.SetWorldRotation(World.WorldRotation + Rotation_Speed * time.ElapsedSec);
                }

                //Check up, down, left, right.
                IntPoint staticDir = new IntPoint(0, 0);
                if (_moveUp.Held(Scene))
                {
                    staticDir.Y++;
                }

                if (_moveDown.Held(Scene))
                {
                    staticDir.Y--;
                }

                if (_moveLeft.Held(Scene))
                {
                    staticDir.X--;
                }

                if (_moveRight.Held(Scene))
                {
                    staticDir.X++;
                }

                GamePoint offset;
                float speed = 1;
                if (staticDir.X != 0 || staticDir.Y != 0)
                {
                    Angle angle = new Angle((GamePoint)staticDir);
                    angle = angle.AddRadians(-World.WorldRotation);
                    offset = angle.Position * time.ElapsedSec * Pan_Speed * speed;
                    AddFocus(offset.X, offset.Y);
                }

                //Reset Camera
                if (_resetCamera.Down(Scene))
                {
                    _world.SetWorldRotation(0);
                }
            }
        }

        /// <summary>
        /// The world moves opposite to the focus shift, and the tilemap focus is set from the
        /// negated position so it tracks the view centre; a position of -2048 gives a focus of
        /// 2048.
        /// </summary>
        private void AddFocus(float x, float y)
        {
            _world.Position -= new Vector3(x, y, 0);
            _world.Tilemap.FocusX = (int)-_world.Position.X;
            _world.Tilemap.FocusY = (int)-_world.Position.Y;
        }

        /// <summary>
        /// Sets an absolute focus: SetFocus(2048, 2048) puts the world at (-2048, -2048) and the
        /// tilemap focus at 2048.
        /// </summary>
        private void SetFocus(float x, float y)
        {
            _world.Position = new Vector3(-x, -y, 0);
            _world.Tilemap.FocusX = (int)(x);
            _world.Tilemap.FocusY = (int)(y);
        }

        #endregion

        #region Undo Classes

        /// <summary>
        /// One stroke's recorded actions; pushing them onto a stack is what makes Undo reverse them
        /// newest-first.
        /// </summary>
        private class UndoGroup
        {
            public readonly Stack<ToolAction> Actions = new Stack<ToolAction>();

            public void AddAction(ToolAction action)
            {
                Actions.Push(action);
            }
        }

        #endregion

        #region Data Classes

        /// <summary>
        /// One placed region cell: a 1 by 1 half-transparent square at the cell's corner, coloured
        /// from the region data, added to the given layer and updated every frame through
        /// UpdateColor.
        /// </summary>
        public class Region
        {
            public readonly SpriteNode Sprite;
            public readonly short Type;
            public readonly GamePoint Position;
            public Color OriginalColor;

            public Region(short type, int x, int y, Node layer)
            {
                Type = type;
                RegionData regionData = DataManager.Data.Regions[(RegionType)type];
                Sprite = TextureManager.LocalSprites.CreateSquare();
                Sprite.Size = new Vector2(1, 1);
                Sprite.Origin = new Vector2(0, 0);
                Sprite.SampleState = SampleStates.Point;
                Sprite.Position = new Vector3(x, y, 0);
                Sprite.Color = GameFormats.ConvertColor(regionData.Color);
                Sprite.Alpha = 0.5f;
                Sprite.OnUpdateAction = UpdateColor;
                layer.AddChild(Sprite);
                Position = new GamePoint(x, y);
                OriginalColor = Sprite.Color;
            }

            /// <summary>
            /// While the region picker has this type selected, the colour follows LerpColors with
            /// fade = (Total / 1000 mod 2) / 2, so a Total of 3500 gives 1.5 / 2 = 0.75. Another
            /// region type restores the original colour, and with no region picker shown the last
            /// colour set is kept.
            /// </summary>
            public void UpdateColor(ClientTime time)
            {
                if (CurrentSelect == null)
                {
                    return;
                }

                if (CurrentSelect.ObjectType != MapObjectType.Region)
                {
                    return;
                }

                if (CurrentSelect.SelectedType != Type)
                {
                    //Restore the original region color
                    Sprite.Color = OriginalColor;
                    Sprite.Alpha = 0.5f;
                    return;
                }

                var ms = (time.Total / 1000f) % 2;
                var fade = ms / 2f;
                Sprite.Color = ColorUtils.LerpColors(fade);
                Sprite.Alpha = 0.7f;
            }
        }

        /// <summary>
        /// Short coordinates hold any cell, since the largest index is 4095.
        /// </summary>
        private struct FillToolData
        {
            public short X;
            public short Y;
        }

        /// <summary>
        /// Start is the press, Moved a move into a new tile, and End the release.
        /// </summary>
        private enum ToolState
        {
            Start,
            Moved,
            End
        }

        #endregion

        /// <summary>
        /// NewType 0 marks an erase; OldTypes holds the replaced type or types, with -1 (regions,
        /// objects) or 0 (tiles) meaning the cell had nothing.
        /// </summary>
        private struct ToolAction
        {
            public MapObjectType ObjType;
            public short NewType;
            public short[] OldTypes;
            public short X, Y;
        }
    }
}
