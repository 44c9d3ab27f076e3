/*
 * Builds a scrolling side panel for editing dungeon generation settings and a list of room cells,
 * each cell wrapping one RoomInfo. Selecting a cell first writes the map maker scene's current
 * contents back into the previously selected room's info, then loads the new room into the scene,
 * so only one room is edited at a time. GetFile gathers the panel fields and every cell's info
 * into a DgenFile. Save, Generate and Load all go through that file: Save passes it to a static
 * hook, Generate runs DungeonGenerator and shows the result, and Load rebuilds the panel from a
 * hooked file. Save and Load do nothing until SetHooks has been called.
 */
using JalbeVia.Maps;
using JalbeVia.Maps.Dungeon;
using JalbeVia.Tools;
using FensaLia.Data;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Darza.MapMaker.Dungeon
{
    /// <summary>
    /// The panel's height grows as children are added, and Update keeps its scroll position within
    /// limits derived from that height.
    /// </summary>
    public class DungeonMenu : MapMakerMenu
    {
        /// <summary>
        /// The hooks are static, so one pair serves every DungeonMenu instance. Calling this again
        /// replaces both hooks.
        /// </summary>
        public static void SetHooks(Action<DgenFile> save, Func<DgenFile> load)
        {
            SaveAction = save;
            LoadAction = load;
        }

        private DgenFile GetFile()
        {
            if(_selectedRoom != null)
            {
                // The open room's editor edits are written into its info first, so the file holds
                // the latest tiles and not the state from when the room was selected.
                _mapMaker.ExportTo(_selectedRoom.Info);
            }

            // One snapshot of the list fixes the order, so each room's position in Rooms matches
            // the indices written to Halls below.
            var rooms = _rooms.ToArray();

            DgenFile file = new DgenFile
            {
                MapName = _name.Text,
                Centered = _centered.Value,

                DungeonLength = _dungeonLength.NumericValue,

                BossRoomCount = _bossRoomCount.NumericValue,
                DispersionFactor = Math.Min(100, Math.Max(0, _dispersion.NumericValue)),
                HallHeight_Min = _hallMin.NumericValue,
                HallHeight_Max = _hallMax.NumericValue,
                TileFillStyle = _tileFillStyle.Value,

                Rooms = rooms
                    .Select(a => a.GetInfo())
                    .ToArray(),
            };

            // Halls holds positions in Rooms, not copies of rooms: with four rooms where the
            // second and fourth are halls, Halls is [1, 3].
            var halls = new List<int>();
            for(int i = 0; i < rooms.Length; ++i)
            {
                if (rooms[i].Hall)
                {
                    halls.Add(i);
                }
            }
            file.Halls = halls.ToArray();

            return file;
        }

        /// <summary>
        /// One row in the room list. Boss and Starting are stored both on the cell and in Info,
        /// while Hall lives only on the cell and reaches the file through DgenFile.Halls.
        /// </summary>
        private class RoomCell : Sprite9SliceNode
        {
            public readonly RoomInfo Info;
            private readonly DungeonMenu _menu;

            private readonly TextFieldNode _name;

            /// <summary>
            /// Write-only. It tints the cell grey when selected and resets it to white otherwise.
            /// </summary>
            public bool Selected
            {
                set => Color = value ? ColorUtils.GetColor("#828486", 1f) : Color.White;
            }

            private bool _isStarting;
            public bool Starting
            {
                get => _isStarting;
                set
                {
                    _isStarting = value;
                    Info.Starting = value;

                    // Green marks the flag as on. The dark colour is the same one CreateBoolOption
                    // gives each button at creation, so turning the flag off restores the
                    // untouched look.
                    _starting.Color = value ? new Color(0.0f, 0.8f, 0.4f) : ColorUtils.GetColor("#31353f", 1.0f);
                }
            }

            private bool _isBoss;
            public bool Boss
            {
                get => _isBoss;
                set
                {
                    _isBoss = value;
                    Info.Boss = value;

                    _boss.Color = value ? new Color(0.6f, 0.1f, 0.1f) : ColorUtils.GetColor("#31353f", 1.0f);
                }
            }

            private bool _isHall;
            public bool Hall
            {
                get => _isHall;
                set
                {
                    // Unlike Starting and Boss, this does not touch Info.
                    _isHall = value;

                    _hall.Color = value ? new Color(0.1f, 0.3f, 0.8f) : ColorUtils.GetColor("#31353f", 1.0f);
                }
            }

            public int Weight
            {
                get => Info.Weight;
                set
                {
                    Info.Weight = value;
                }
            }

            /// <summary>
            /// All six are flag or action buttons from CreateBoolOption, and ButtonTouched tells
            /// them apart by reference.
            /// </summary>
            private readonly Node _boss, _starting, _hall, _edit, _delete, _duplicate;

            private readonly TextFieldNode _weight;

            public RoomCell(Vector2 size, DungeonMenu menu, RoomInfo info) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background, new Rectangle(16, 16, 5, 5))
            {
                Size = size;
                _menu = menu;

                Info = info;

                Touchable = true;
                TouchColorShift = true;

                // The name field spans the cell width minus 12 units of margin on each side.
                _name = TextureManager.LocalSprites.CreateTextField(new Vector2(size.X - 24f, size.Y * 0.24f), Size.Y * 0.16f);
                _name.ParentAnchor = new Vector2(0, 1);
                _name.Origin = new Vector2(0, 1);
                _name.Position = new Vector3(12f, -12f, 0f);
                _name.Text = info.Name;
                AddChild(_name);

                // Button height is 20 percent of the cell height: for a 300 by 140 cell that is
                // 28, which puts the Boss, Starting, Hall and Settings row at y = 24 + 28 = 52.
                const float m = 0.2f;
                _boss = CreateBoolOption("Boss", Size.Y * m);
                _boss.Position = new Vector3(12f, 24f + Size.Y * m, 0);    

                _starting = CreateBoolOption("Starting", Size.Y * m);
                // Each button after Boss is placed 12 units past the previous button's right edge,
                // so the row spacing follows the label widths.
                _starting.Position = new Vector3(_boss.Position.X + _boss.ScaledSize.X + 12f, _boss.Position.Y, 0);

                _hall = CreateBoolOption("Hall", Size.Y * m);
                _hall.Position = new Vector3(_starting.Position.X + _starting.ScaledSize.X + 12f, _boss.Position.Y, 0);

                _edit = CreateBoolOption("Settings", Size.Y * m);
                // Settings is aligned to the right of the same row, 12 units in from the cell's
                // edge.
                _edit.Position = new Vector3(Size.X - 12f - _edit.ScaledSize.X, _boss.Position.Y, 0);

                _delete = CreateBoolOption("Delete", Size.Y * m);
                // Delete and Duplicate form a second row at y = 12, starting at the same x as
                // Boss.
                _delete.Position = new Vector3(_boss.Position.X, 12f, 0);

                _duplicate = CreateBoolOption("Duplicate", Size.Y * m);
                _duplicate.Position = new Vector3(_delete.Position.X + _delete.ScaledSize.X + 12f, 12f, 0);

                // The weight field is created for every room, so a room toggled to Boss or
                // Starting later can still have its weight set.
                _weight = CreateTextOption("Weight", 82f, Size.Y * 0.18f, 170f, 16f, info.Weight.ToString(), TextInputFlags.Numbers);
                AddChild(_weight);
            }

            /// <summary>
            /// Weight is kept only for starting or boss rooms and is forced to 0 otherwise. Its
            /// field is read only while the room is starting or boss.
            /// </summary>
            public RoomInfo GetInfo()
            {
                // The name is read from the text field only here, so Info.Name lags behind the
                // field until this is called.
                Info.Name = _name.Text;

                if(Starting || Boss)
                {
                    if(_weight == null)
                    {
                        Info.Weight = 0;
                    } else
                    {
                        // The field accepts digits only. Text that does not parse keeps the
                        // current weight.
                        if (int.TryParse(_weight.Text, out var weight))
                        {
                            // An empty field fails to parse, so the weight keeps its current
                            // value.
                            Info.Weight = weight;
                        }
                    }
                } else
                {
                    Info.Weight = 0;
                }

                return Info;
            }

            private void ButtonTouched(Node n, TouchLocation l, bool c)
            {
                // c is false when the touch ended outside the button, which counts as a cancelled
                // tap.
                if (!c)
                    return;

                // Each branch hands the cell to the owning menu, which does the toggling, editing,
                // deleting or copying.
                if (n == _boss)
                {
                    _menu.SetBossRoom(this);
                } else if (n == _starting)
                {
                    _menu.SetStartingRoom(this);
                } else if (n == _hall)
                {
                    _menu.SetHallRoom(this);
                } else if (n == _edit)
                {
                    _menu.OpenRoomMenu(this);
                } else if (n == _delete)
                {
                    _menu.DeleteRoom(this);
                } else if(n == _duplicate)
                {
                    _menu.DuplicateRoom(this);
                }
            }

            private Node CreateBoolOption(string text, float height)
            {
                // The square is tinted with the same dark colour the flag setters use for "off".
                var button = TextureManager.LocalSprites
                    .CreateSquare();
                button.Color = ColorUtils.GetColor("#31353f", 1f);
                button.SampleState = SampleStates.Point;

                button.ParentAnchor = new Vector2(0f, 0);
                button.Origin = new Vector2(0, 0);
                button.Touchable = true;
                button.TouchColorShift = true;
                // All buttons share one handler, which sorts them by reference.
                button.OnTouchEnd = ButtonTouched;

                AddChild(button);

                var label = new LabelNode()
                {
                    Font = GameFont.Jaunt32,
                    Outlined = true,
                    Text = text,
                    Position = new Vector3(0, -2f, 0)
                };
                // The label is scaled before the button is sized, because the button width is
                // derived from the label's scaled width.
                label.ScaleTo(height * 0.6f);
                button.AddChild(label);

                // For a height of 28 the label is scaled to 16.8, and the button is 11.2 units
                // wider than the label and 25.2 units tall.
                button.Size = new Vector2(label.ScaledSize.X + height * 0.4f, height * 0.9f);

                return button;
            }

            private TextFieldNode CreateTextOption(string labelText, float width, float height, float xOffset, float yOffset, object value, TextInputFlags flags = TextInputFlags.All)
            {
                var label = new LabelNode()
                {
                    Font = GameFont.Jaunt32,
                    Bold = true,
                    Outlined = true,
                    Text = labelText,
                    ParentAnchor = new Vector2(0f, 0f),
                    Origin = new Vector2(0, 0),
                    Position = new Vector3(xOffset, yOffset, 0f),
                    Color = Color.White
                };
                label.ScaleTo(height * 0.6f);
                AddChild(label);

                // The field is 1.6 times the row height tall, with text at 0.64 of it: for a
                // height of 25.2 that is about 40.3 tall with text about 16.1.
                TextFieldNode text = TextureManager.LocalSprites.CreateTextField(new Vector2(width, height * 1.6f), height * 0.64f);
                text.ParentAnchor = new Vector2(0f, 0f);
                text.Origin = new Vector2(0f, 0f);
                // The field starts right where the label ends on the same row.
                text.Position = new Vector3(label.Position.X + label.ScaledSize.X, yOffset, 0);
                text.Text = value.ToString();
                text.InputFlags = flags;

                text.SetGlowColor(Color.Transparent);

                AddChild(text);

                // Recomputed after AddChild, once the field's scaled size is known, so the field's
                // centre lines up with the label's centre, plus 2 units.
                text.Position.Y = label.Position.Y + label.ScaledSize.Y * 0.5f - text.ScaledSize.Y * 0.5f + 2f;
                return text;
            }

            public override void TouchEnded(TouchLocation touch, bool contains)
            {
                // The base call runs first so the base touch handling still happens when the touch
                // ends outside the cell.
                base.TouchEnded(touch, contains);

                if (!contains)
                    return;

                // A tap that ends inside the cell selects it, which swaps the map maker scene over
                // to this room.
                _menu.SelectRoom(this);
            }
        }

        /// <summary>
        /// Both hooks are set through SetHooks. Until then they stay null, and the null-conditional
        /// calls in Save and Load skip them.
        /// </summary>
        private static Action<DgenFile> SaveAction;
        private static Func<DgenFile> LoadAction;

        /// <summary>
        /// Created in OnAddToScene, so it is null until the panel is added to a scene.
        /// </summary>
        private RoomMenu _roomMenu;
        /// <summary>
        /// The room whose tiles are in the map maker scene right now. Every path that changes it
        /// goes through SelectRoom or Load.
        /// </summary>
        private RoomCell _selectedRoom;

        private readonly LabelNode _addRoomButton;
        /// <summary>
        /// Display order, which is also the index order used for DgenFile.Rooms and Halls.
        /// </summary>
        private readonly List<RoomCell> _rooms = new List<RoomCell>();

        private readonly MapMakerScene _mapMaker;

        private readonly TextFieldNode _name;
        private readonly BoolOption _centered;
        private readonly TextFieldNode _dungeonLength;

        private readonly TextFieldNode _bossRoomCount;
        private readonly TextFieldNode _dispersion;
        private readonly TextFieldNode _hallMin, _hallMax;

        private readonly EnumOption<TileFillStyle> _tileFillStyle;

        public DungeonMenu(MapMakerScene mapMaker) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background, new Rectangle(16, 16, 5, 5))
        {
            _mapMaker = mapMaker;

            // Width is fixed at 340. Height starts at 0 and grows through AddChild as children are
            // added.
            Size = new Vector2(340, 0);

            LabelNode save = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Touchable = true,
                TouchColorShift = true,

                ParentAnchor = new Vector2(1, 0),
                Origin = new Vector2(1, 0),
                Position = new Vector3(-14, 14, 0),

                Text = "Save",
                Color = Color.White,

                OnTouchEnd = delegate (Node n, TouchLocation t, bool c)
                {
                    // Ignores touches that end outside the label. The Load, Add Room and Generate
                    // labels below use the same check.
                    if (!c)
                        return;

                    Save();
                }
            };
            save.ScaleTo(24);
            AddChild(save);

            LabelNode load = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Touchable = true,
                TouchColorShift = true,

                ParentAnchor = new Vector2(0, 0),
                Origin = new Vector2(0, 0),
                Position = new Vector3(14f, 14f, 0),

                Text = "Load",
                Color = Color.White,

                OnTouchEnd = delegate (Node n, TouchLocation t, bool c)
                {
                    if (!c)
                        return;

                    Load();
                }
            };
            load.ScaleTo(24);
            AddChild(load);

            _addRoomButton = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Touchable = true,
                TouchColorShift = true,

                ParentAnchor = new Vector2(0, 0),
                Origin = new Vector2(0, 0),
                Position = new Vector3(14, 28 + load.ScaledSize.Y, 0),

                Text = "Add Room",
                Color = Color.White,

                OnTouchEnd = delegate (Node n, TouchLocation t, bool c)
                {
                    if (!c)
                        return;

                    // A new room is selected at once, which writes back the previous room and
                    // loads this empty one into the scene.
                    AddRoom(select:true);
                }
            };
            _addRoomButton.ScaleTo(24);
            AddChild(_addRoomButton);

            LabelNode generate = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Touchable = true,
                TouchColorShift = true,

                ParentAnchor = new Vector2(1, 0),
                Origin = new Vector2(1, 0),
                Position = new Vector3(-14, 28 + save.ScaledSize.Y, 0),

                Text = "Generate",
                Color = Color.White,

                OnTouchEnd = delegate (Node n, TouchLocation t, bool c)
                {
                    if (!c)
                        return;

                    Generate();
                }
            };
            generate.ScaleTo(24);
            AddChild(generate);

            _name = CreateOption("Map Name", 160f, 22f, 14f, -16, "");
            // Each option is placed 14 units past the bottom of the one above it, so moving or
            // resizing one option shifts all those laid out after it.
            _centered = CreateBoolOption("Centered", true, 20f, 14f, _name.Position.Y - _name.ScaledSize.Y - 14f);

            _dungeonLength = CreateOption("Length", 70f, 20f, _centered.Position.X + _centered.ScaledSize.X + 20f, _name.Position.Y - _name.ScaledSize.Y - 14f, 5, TextInputFlags.Numbers);
            _bossRoomCount = CreateOption("Boss Count", 70f, 20f, 14f, _dungeonLength.Position.Y - _dungeonLength.ScaledSize.Y - 14f, 1, TextInputFlags.Numbers);
            _dispersion = CreateOption("Dispersion", 70f, 20f, 14f, _bossRoomCount.Position.Y - _bossRoomCount.ScaledSize.Y - 14f, 50, TextInputFlags.Numbers);

            _hallMin = CreateOption("Hall Min:", 70f, 20f, 14f, _dispersion.Position.Y - _dispersion.ScaledSize.Y - 14f, 6, TextInputFlags.Numbers);
            // Max sits on the same row as Hall Min, 14 units to its right.
            _hallMax = CreateOption("Max:", 70f, 20f, _hallMin.Position.X + _hallMin.ScaledSize.X + 14f, _dispersion.Position.Y - _dispersion.ScaledSize.Y - 14f, 8, TextInputFlags.Numbers);

            _tileFillStyle = CreateEnumOption<TileFillStyle>("Tile Fill Style:", typeof(TileFillStyle), default, 20f, 14f, _hallMin.Position.Y - _hallMin.ScaledSize.Y - 14);
        }

        private void Load()
        {
            // A null hook or a null result leaves the panel unchanged.
            var file = LoadAction?.Invoke();

            if (file != null)
            {
                Load(file);
            }
        }

        private void Load(DgenFile file)
        {
            // Numbers are written back as text, because the option fields hold strings and GetFile
            // reads them again through NumericValue.
            _name.Text = file.MapName;
            _centered.Value = file.Centered;
            _dungeonLength.Text = file.DungeonLength.ToString();
            _bossRoomCount.Text = file.BossRoomCount.ToString();
            _dispersion.Text = file.DispersionFactor.ToString();
            _hallMin.Text = file.HallHeight_Min.ToString();
            _hallMax.Text = file.HallHeight_Max.ToString();
            _tileFillStyle.Value = file.TileFillStyle;

            // Cells already added as children are removed along with the list, and the selection
            // is cleared.
            foreach (var oldRoom in _rooms)
            {
                oldRoom.RemoveFromParent();
            }
            // The selection is cleared without ExportTo, so whatever is in the scene is not
            // written into any of the discarded rooms.
            _selectedRoom = null;
            _rooms.Clear();
            for(int i = 0; i < file.Rooms.Length; ++i)
            {
                var info = file.Rooms[i];
                // Rooms are added in file order with select false, so index i here matches the
                // indices stored in Halls.
                var room = AddRoom(info, select: false);
                room.Boss = info.Boss;
                room.Starting = info.Starting;
                room.Weight = info.Weight;
                // Halls is an index array, and Contains is the Linq search over it.
                room.Hall = file.Halls.Contains(i);
            }
        }

        /// <summary>
        /// Saves the map, calls the set function. Handles complete exportation.
        /// </summary>
        private void Save()
        {
            SaveAction?.Invoke(GetFile());
        }

        private void Generate()
        {
            // Clearing the selection writes the open room back before the file is built. It also
            // means that, once the generated map replaces the scene's contents, the next selection
            // does not export that generated map into a room's info.
            SelectRoom(null);

            var file = GetFile();

            try
            {
                // If generation or loading throws, the exception is logged and swallowed, and the
                // scene keeps whatever it showed before.
                var reader = DungeonGenerator.Generate(file, null);
                _mapMaker.Load(reader);
            } catch(Exception e)
            {
                Logger.Log(this, e);
                return;
            }
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            // The room settings panel is a sibling in the same parent. It is shifted left by this
            // panel's width plus 14, starts hidden, and is shown only by OpenRoomMenu.
            _roomMenu = new RoomMenu();
            _roomMenu.ParentAnchor = ParentAnchor;
            _roomMenu.Origin = new Vector2(1, 0);
            _roomMenu.Position = Position;
            _roomMenu.Position.X -= Size.X + 14;
            _roomMenu.Hidden = true;

            // This requires the panel to already have a parent when it is added to the scene.
            Parent.AddChild(_roomMenu);
        }

        private RoomCell AddRoom(RoomInfo info = null, bool select = false)
        {
            var size = new Vector2(300, 140);

            // The initializer runs only when info is null, so a new blank room always gets
            // Starting and Boss false and Weight 1. A supplied info is used as it is.
            RoomCell cell = new RoomCell(size, this, info ?? new RoomInfo(5)
            {
                Name = "",
                Shape = RoomShape.Rectangle,
                WrapMode = SampleWrapMode.None,
                EnemyGroups = new List<EnemyGroup>(),
                Width = 0,
                Height = 0,
                Tiles = new short[0, 0],
                Objects = new MapElement[0],
                Regions = new MapElement[0],

                Starting = info != null ? info.Starting : false,
                Boss = info != null ? info.Boss : false,
                Weight = info != null ? info.Weight : 1,
            });
            cell.ParentAnchor = new Vector2(0.5f, 1);
            cell.Origin = new Vector2(.5f, 1);
            // The offset leaves room for the Add Room button's height twice plus a 28 unit gap.
            cell.Position.Y = -Size.Y + _addRoomButton.ScaledSize.Y * 2 + 28;

            AddChild(cell);
            _rooms.Add(cell);

            if (select)
            {
                SelectRoom(cell);
            }

            return cell;
        }

        private void DeleteRoom(RoomCell cell)
        {
            // The cell is removed from the list before the node tree, so GetFile and the Halls
            // indices no longer count it.
            _rooms.Remove(cell);
            cell.RemoveFromParent();

            FixRoomYs();
        }

        private void FixRoomYs()
        {
        }

        private void DuplicateRoom(RoomCell cell)
        {
            // The open room's editor edits are written back before it is copied.
            if (cell == _selectedRoom)
            {
                _mapMaker.ExportTo(cell.Info);
            }

            // Tiles and the element arrays go into new arrays, so resizing or editing one room's
            // arrays does not change the other's. EnemyGroups starts empty, and Shape and WrapMode
            // are reset rather than copied.
            var info = new RoomInfo(5)
            {
                Name = cell.Info.Name,
                Width = cell.Info.Width,
                Height = cell.Info.Height,

                EnemyGroups = new List<EnemyGroup>(),

                WrapMode = SampleWrapMode.None,

                Shape = RoomShape.Rectangle,
                Tiles = Copy(cell.Info.Tiles),
                Regions = Copy(cell.Info.Regions),
                Objects = Copy(cell.Info.Objects),

                Starting = cell.Starting,
                Boss = cell.Boss,
                Weight = cell.Weight,
            };

            // The copy is appended at the end of the list with Hall off and is selected right
            // away.
            AddRoom(info, true);
        }

        /// <summary>
        /// Returns an array of the same dimensions with each cell assigned in turn. A 0 by 0 input
        /// gives an empty 0 by 0 array.
        /// </summary>
        private T[,] Copy<T>(T[,] elements)
        {
            int width = elements.GetLength(0);
            int height = elements.GetLength(1);
            var array = new T[width, height];

            for(int y = 0; y < height; ++y)
            {
                for(int x = 0; x < width; ++x)
                {
                    array[x, y] = elements[x, y];
                }
            }
            return array;
        }

        /// <summary>
        /// When no copy function is given, each element is assigned as it is. Otherwise every
        /// element goes through the function.
        /// </summary>
        private T[] Copy<T>(T[] elements, Func<T, T> copy = null)
        {
            var array = new T[elements.Length];
            for(int i = 0; i < elements.Length; ++i)
            {
                if (copy == null)
                {
                    array[i] = elements[i];
                } else
                {
                    array[i] = copy(elements[i]);
                }
            }

            return array;
        }

        private void SelectRoom(RoomCell cell)
        {
            // Reselecting the current room returns early, so the scene is not exported and
            // reloaded for no reason.
            if (_selectedRoom == cell)
                return;

            if(_selectedRoom != null)
            {
                _selectedRoom.Selected = false;
                // The outgoing room is written back before the field changes, because ExportTo
                // always writes into the room that was last loaded.
                _mapMaker.ExportTo(_selectedRoom.Info);
            }

            _selectedRoom = cell;

            if(cell == null)
            {
                // With null there is nothing left to load: the scene keeps its contents, but no
                // room owns them any more.
                return;
            }

            cell.Selected = true;
            _mapMaker.Load(cell.Info);
        }

        private void SetBossRoom(RoomCell cell)
        {
            // Only this cell's flag is toggled, and other rooms are not checked, so several rooms
            // can be boss or starting at once. The same holds for the starting and hall toggles
            // below.
            cell.Boss = !cell.Boss;
        }

        private void SetStartingRoom(RoomCell cell)
        {
            cell.Starting = !cell.Starting;
        }

        private void SetHallRoom(RoomCell cell)
        {
            cell.Hall = !cell.Hall;
        }

        private void OpenRoomMenu(RoomCell room)
        {
            _roomMenu.Hidden = false;
            // The panel receives the room's own RoomInfo instance.
            _roomMenu.ProcessInfo(room.Info);
        }

        public override void AddChild(Node child)
        {
            base.AddChild(child);

            // Height only grows here: it is raised to cover the child's lower edge plus 42 units
            // plus twice the Add Room button height.
            Size.Y = Math.Max(Size.Y, -child.Position.Y + child.ScaledSize.Y + 42f + _addRoomButton.ScaledSize.Y * 2f);
        }

        public override void RemoveChild(Node child)
        {
            base.RemoveChild(child);

            // Shrinks the panel by the removed child's height plus a 15 unit gap.
            Size.Y -= child.ScaledSize.Y + 15f;
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            if(Hidden)
            {
                // The room settings panel is hidden whenever this panel is hidden.
                _roomMenu.Hidden = true;
            }

            if (Scene == null)
                return;

            var mousePosition = Scene.GetMousePosition();

            // Scrolling applies only while the panel is visible and the mouse, converted through
            // FromSceneParent, is over it. The offset is scroll delta times elapsed seconds times
            // 200.
            if (!Hidden && Contains(FromSceneParent(new Vector3(mousePosition, 0))))
            {
                Position.Y -= Scene.ScrollDelta * time.ElapsedSec * 200;
            }

            // Keeps Y between 380 - Size.Y and 80. For a height of 1000 the range is -620 to 80.
            // For a height of 200 the lower bound of 180 is above 80, so Math.Max wins and Y stays
            // at 180.
            Position.Y = Math.Max(80f - Size.Y + 300, Math.Min(80f, Position.Y));
        }
    }
}
