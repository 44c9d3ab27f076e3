/*
 * Holds the client's tile grid for one map and draws the tiles around a focus cell. Incoming tile
 * changes go through UpdateTiles and UpdateTile, which store a Tile per cell, register one shared
 * animation per animation hash and tile type, and paint the minimap with a cached average colour.
 * The private sight is a precomputed list of cell offsets covered by the rotated, scaled screen
 * rectangle. It is rebuilt when rotation, scale or window size changes. Draw walks those offsets
 * from GetFocus, drawing base tiles and, when the option is on, blended edges from neighbouring
 * tiles. After StartVoidTiles, a timed effect progressively swaps cells to the void tile according
 * to a 32-bit mask.
 */
#region Using

using System;
using System.Collections.Generic;
using JalbeVia.Data;
using JalbeVia.Data.Map;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Animation = FensaLia.Darza.Game.Objects.Animation;

#endregion

namespace FensaLia.Darza.Game.Objects
{
    public class Tilemap : Node
    {
        /// <summary>
        /// Seconds between void-mask bits being switched on; all 32 bits are on after about 32 ×
        /// 0.09375 = 3 seconds.
        /// </summary>
        private const float Void_Tile_Delay = 0.09375f;
        private const short Void_Tile_Type = 1040;
        /// <summary>
        /// Length of the per-row offset table; IsVoidTile indexes it with y % 6, so it must stay at
        /// least 6.
        /// </summary>
        private const int Void_Effect_Offset_Count = 6;

        /// <summary>
        /// Shared by all instances: mask index → neighbour direction → normalized coordinates of an
        /// 8×8 mask square, filled lazily by MaskCoords.
        /// </summary>
        private static readonly Dictionary<int, Dictionary<IntPoint, Vector4>> MaskCoordsCache =
            new Dictionary<int, Dictionary<IntPoint, Vector4>>();

        /// <summary>
        /// Extents of the bounding box from the most recent CreateRotatedSight call, whichever
        /// sight it was building.
        /// </summary>
        public static int BoundingWidth;
        public static int BoundingHeight;
        /// <summary>
        /// Larger view set for other code to query; built only by CreateSight(true), so it stays
        /// null until the first rotation, scale or resize change.
        /// </summary>
        public static HashSet<IntPoint> Sight;
        /// <summary>
        /// Checked by UpdateTile before painting the minimap and by UpdateWalls to decide between a
        /// tile colour and clearing the point.
        /// </summary>
        private readonly bool[,] _discovered;
        private readonly Option _drawBlendOption;
        private readonly HashedAnimations _hashedAnimations;

        private readonly Tile[,] _tiles;
        private readonly TileData _voidTile;
        private readonly World _world;

        public int FocusX;
        public int FocusY;
        public int Height;
        private float _currentVoidDelay;
        /// <summary>
        /// Bit n set means every cell whose IsVoidTile slot is n draws as the void tile.
        /// </summary>
        private int _currentVoidTiles;
        private float _lastRotation;
        private float _lastScale = 1f;
        /// <summary>
        /// Shimmer offset in texture units, ranging from 0 to |sin| × 4/512, at most about 0.0078.
        /// </summary>
        private Vector2 _offset;
        /// <summary>
        /// Offsets relative to the focus that Draw and DrawBlend visit, built without the extra
        /// margin of the public Sight.
        /// </summary>
        private IntPoint[] _sight;
        private float _time;
        /// <summary>
        /// One random value 0–31 per row class, added to Width in IsVoidTile so the void pattern
        /// does not line up row to row.
        /// </summary>
        private byte[] _voidEffectOffset;
        private List<byte> _voidTilesRemaining = new List<byte>();
        private bool _voidTileActivated;
        public int Width;

        public Tilemap(World world, int width, int height)
        {
            _world = world;
            Width = width;
            Height = height;
            _tiles = new Tile[width, height];
            _discovered = new bool[width, height];
            _hashedAnimations = new HashedAnimations();
            _drawBlendOption = Prefs.LoadOption(Options.DrawTileBlend);

            _voidTile = DataManager.Data.Tiles[Void_Tile_Type];
            // Builds only the private offsets; the public Sight needs a later CreateSight(true).
            CreateSight(false);
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            _time += time.ElapsedSec;

            var pixel = new Vector2(1 / 512f, 1 / 512f);
            // Both components are equal, so the shimmer moves diagonally; Math.Abs keeps it on one
            // side, giving two pulses every 2π seconds.
            _offset = new Vector2((float)Math.Abs(Math.Sin(_time) / 2 * pixel.X * 8),
                (float)Math.Abs(Math.Sin(_time) / 2 * pixel.Y * 8));

            UpdateVoidTiles(time);

            // Rebuilds only on a real rotation change rather than every frame.
            if (Math.Abs(World.WorldRotation - _lastRotation) > Float_Tolerance)
            {
                _lastRotation = World.WorldRotation;
                CreateSight(true);
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // Advances each shared tile animation once per frame, so all cells using the same
            // animation show the same frame.
            _hashedAnimations.Update(time.ElapsedSec);
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);

            CreateSight(true);
        }

        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos,
            Vector3 scale)
        {
            base.SetPosition(position, rotation, rotateSin, rotateCos, scale);

            // Compared after base.SetPosition has run; a new scale changes how many cells fit on
            // screen.
            if (!Utils.Equals(_exactScale.X, _lastScale))
            {
                _lastScale = _exactScale.X;
                CreateSight(true);
            }
        }

        /// <summary>
        /// View size in cells is window size divided by tile scale, rounded, plus a margin of 3×4,
        /// or 4×5 on desktop. For example, a non-desktop 1024×768 window at scale 32 gives 32+3 by
        /// 24+4 = 35×28. The public set adds a further 3 and 6. The rectangle is rotated by the
        /// negated world rotation.
        /// </summary>
        private void CreateSight(bool setPublic)
        {
            var a = 3;
            var b = 4;

            if (DarzaWindow.Desktop)
            {
                a = 4;
                b = 5;
            }

            _sight = CreateRotatedSight((int)(DarzaWindow.Width / _exactScale.X + 0.5f) + a,
                (int)(DarzaWindow.Height / _exactScale.Y + 0.5f) + b, -_lastRotation);

            if (setPublic)
            {
                // The old set is emptied before being replaced, so anyone still holding the
                // previous reference sees it empty.
                Sight?.Clear();
                Sight = new HashSet<IntPoint>(CreateRotatedSight(
                    (int)(DarzaWindow.Width / _exactScale.X + 0.5f) + 3 + a,
                    (int)(DarzaWindow.Height / _exactScale.Y + 0.5f) + 6 + b, -_lastRotation));
            }
        }

        /// <summary>
        /// 2D rotation with +0.5 before truncation; e.g. (2,0) with sin 1, cos 0 gives (0.5, 2.5) →
        /// (0,2).
        /// </summary>
        private static IntPoint RotatePoint(IntPoint point, float sin, float cos)
        {
            return new IntPoint((int)(point.X * cos - point.Y * sin + 0.5f), (int)(point.X * sin + point.Y * cos + 0.5f));
        }

        /// <summary>
        /// Collects offsets in the square from -radius to radius whose Length is at most radius.
        /// </summary>
        public static HashSet<IntPoint> CreateSight(int radius)
        {
            var sight = new HashSet<IntPoint>();

            for (var y = -radius; y <= radius; y++)
            {
                for (var x = -radius; x <= radius; x++)
                {
                    var p = new IntPoint(x, y);

                    if (p.Length <= radius)
                    {
                        sight.Add(p);
                    }
                }
            }

            return sight;
        }

        /// <summary>
        /// Rotates the rectangle's corners, traces the four edges as Bresenham lines, rasterises
        /// them into a mask over the bounding box, then fills each row between its outline runs.
        /// The result holds outline plus interior points, and corner points appear twice because
        /// each belongs to two edges.
        /// </summary>
        private static IntPoint[] CreateRotatedSight(int width, int height, float rotation)
        {
            var sin = (float)Math.Sin(rotation);
            var cos = (float)Math.Cos(rotation);

            var corners = new[]
            {
                RotatePoint(new IntPoint(-width / 2, -height / 2), sin, cos),
                RotatePoint(new IntPoint(width / 2, -height / 2), sin, cos),
                RotatePoint(new IntPoint(width / 2, height / 2), sin, cos),
                RotatePoint(new IntPoint(-width / 2, height / 2), sin, cos)
            };

            var lines = new[]
            {
                new IntLine(corners[0], corners[1]),
                new IntLine(corners[1], corners[2]),
                new IntLine(corners[2], corners[3]),
                new IntLine(corners[3], corners[0])
            };

            var minPoint = new IntPoint(int.MaxValue, int.MaxValue);
            var maxPoint = new IntPoint(int.MinValue, int.MinValue);

            foreach (var point in corners)
            {
                if (point.X < minPoint.X)
                {
                    minPoint.X = point.X;
                }

                if (point.Y < minPoint.Y)
                {
                    minPoint.Y = point.Y;
                }

                if (point.X > maxPoint.X)
                {
                    maxPoint.X = point.X;
                }

                if (point.Y > maxPoint.Y)
                {
                    maxPoint.Y = point.Y;
                }
            }

            // Width and height are extents, so the mask below is one larger in each direction to
            // include the maximum corner.
            var bounding = new Rectangle(minPoint.X, minPoint.Y, maxPoint.X - minPoint.X, maxPoint.Y - minPoint.Y);
            var sight = new List<IntPoint>();

            foreach (var line in lines)
            {
                sight.AddRange(GetLinePoints(line));
            }

            var bitMask = new bool[bounding.Width + 1, bounding.Height + 1];

            BoundingWidth = bounding.Width;
            BoundingHeight = bounding.Height;

            foreach (var p in sight)
            {
                // Shifting by the box origin maps negative offsets to non-negative mask indices.
                bitMask[p.X - bounding.X, p.Y - bounding.Y] = true;
            }

            // First pass per row: stop becomes true only when a set cell follows a gap after an
            // earlier run. startOffset ends on the last cell of the first run. Rows with a single
            // run, such as corner rows, get no fill.
            for (var y = 0; y <= bounding.Height; y++)
            {
                var start = false;
                var wait = false;
                var stop = false;
                var startOffset = 0;

                for (var x = 0; x <= bounding.Width; x++)
                {
                    if (bitMask[x, y])
                    {
                        if (start && !wait)
                        {
                            stop = true;
                            break;
                        }

                        start = true;
                        wait = true;
                        startOffset = x;
                    }
                    else
                    {
                        wait = false;
                    }
                }

                // Second pass adds each empty cell after the first run until the next outline
                // cell; e.g. row .##...#. gives startOffset 2 and adds cells 3, 4 and 5.
                if (stop)
                {
                    start = false;
                    wait = false;

                    for (var x = startOffset; x <= bounding.Width; x++)
                    {
                        if (bitMask[x, y])
                        {
                            if (start && !wait)
                            {
                                break;
                            }

                            start = true;
                            wait = true;
                        }
                        else
                        {
                            wait = false;

                            if (start)
                            {
                                sight.Add(new IntPoint(x + bounding.X, y + bounding.Y));
                            }
                        }
                    }
                }
            }

            return sight.ToArray();
        }

        /// <summary>
        /// Picks the variant by dominant axis and swaps endpoints so the loop always counts upward
        /// along that axis.
        /// </summary>
        private static IEnumerable<IntPoint> GetLinePoints(IntLine line)
        {
            var points = new List<IntPoint>();

            if (Math.Abs(line.B.Y - line.A.Y) < Math.Abs(line.B.X - line.A.X))
            {
                if (line.A.X > line.B.X)
                {
                    PlotLineLow(line.B.X, line.B.Y, line.A.X, line.A.Y, points);
                }
                else
                {
                    PlotLineLow(line.A.X, line.A.Y, line.B.X, line.B.Y, points);
                }
            }
            else
            {
                if (line.A.Y > line.B.Y)
                {
                    PlotLineHigh(line.B.X, line.B.Y, line.A.X, line.A.Y, points);
                }
                else
                {
                    PlotLineHigh(line.A.X, line.A.Y, line.B.X, line.B.Y, points);
                }
            }

            return points;
        }

        /// <summary>
        /// Bresenham for steep lines: y steps once per point and x moves by ±1 when d turns
        /// positive; needs y0 ≤ y1. For (0,0)→(1,3), d starts at -1 and the points are (0,0),
        /// (0,1), (1,2), (1,3).
        /// </summary>
        private static void PlotLineHigh(int x0, int y0, int x1, int y1, List<IntPoint> points)
        {
            var dx = x1 - x0;
            var dy = y1 - y0;
            var xi = 1;

            if (dx < 0)
            {
                xi = -1;
                dx = -dx;
            }

            var d = 2 * dx - dy;
            var x = x0;

            for (var y = y0; y <= y1; y++)
            {
                points.Add(new IntPoint(x, y));

                if (d > 0)
                {
                    x += xi;
                    d += 2 * (dx - dy);
                }
                else
                {
                    d += 2 * dx;
                }
            }
        }

        /// <summary>
        /// Mirror of PlotLineHigh for shallow lines: x steps and y moves by ±1; needs x0 ≤ x1.
        /// </summary>
        private static void PlotLineLow(int x0, int y0, int x1, int y1, List<IntPoint> points)
        {
            var dx = x1 - x0;
            var dy = y1 - y0;
            var yi = 1;

            if (dy < 0)
            {
                yi = -1;
                dy = -dy;
            }

            var d = 2 * dy - dx;
            var y = y0;

            for (var x = x0; x <= x1; x++)
            {
                points.Add(new IntPoint(x, y));

                if (d > 0)
                {
                    y += yi;
                    d += 2 * (dy - dx);
                }
                else
                {
                    d += 2 * dy;
                }
            }
        }

        /// <summary>
        /// Unknown types are ignored for the whole block; cells outside the map are skipped one at
        /// a time inside UpdateTile.
        /// </summary>
        public void UpdateTiles(int sx, int sy, int width, int height, short type)
        {
            if (!DataManager.Data.Tiles.ContainsKey(type))
                return;

            var tile = DataManager.Data.Tiles[type];

            for (var y = 0; y < height; y++)
            {
                for (var x = 0; x < width; x++)
                {
                    UpdateTile(sx + x, sy + y, type, tile);
                }
            }
        }

        public void UpdateTile(int x, int y, short type, TileData data = null)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                return;

            // Type 0 is an empty cell with null data, which GetTile reports as null and CanWalk as
            // not walkable.
            if (type == 0)
            {
                _tiles[x, y] = new Tile
                {
                    Type = 0,
                    Data = null,
                    Index = 0
                };

                _discovered[x, y] = false;

                return;
            }

            if (data == null)
            {
                data = GameData.Shared.Tiles[type];
            }

            // One animation per (animation hash, tile type) pair; later tiles with the same pair
            // reuse it and show its current frame.
            if (data != null && data.Textures.Length > 0 && !_hashedAnimations.ContainsAnimation(data.AnimationHash, data.Type))
            {
                var animation = new Animation(data.File, data.Textures[0], data, true);

                animation.SetState(AnimationState.Attack, false);

                _hashedAnimations.AddAnimation(data.AnimationHash, type, animation);
            }

            // Each tile type's average colour is computed once and cached in TextureManager. No
            // minimap point is drawn for black colours on mobile, for a packed value of 0
            // elsewhere, or where a wall stands.
            if (!_discovered[x, y] && data != null)
            {
                Color color;

                if (data.Type != 0)
                {
                    if (!TextureManager.TryGetTileColor(data.Type, out color))
                    {
                        color = GetAverageTileColor(data.Index);

                        TextureManager.StoreTileColor(data.Type, color);
                    }

                    if (DarzaWindow.IsMobile && color != Color.Black || !DarzaWindow.IsMobile && color.PackedValue != 0)
                    {
                        if (!_world.WallExists(x, y))
                        {
                            _world.Minimap.UpdatePoint(x, y, color);
                        }
                    }
                }
                else
                {
                    // Tile data whose Type is 0 clears the minimap point instead.
                    _world.Minimap.ClearPoint(x, y);
                }

                _discovered[x, y] = true;
            }

            if (data == null)
            {
                // Second lookup, in DataManager.Data, when neither the caller nor GameData.Shared
                // supplied data.
                data = DataManager.Data.Tiles[type];
            }

            var index = data.Index;
            var randomTile = data.RandomTile;

            // With variants present, one texture index is picked per placement, fixed until the
            // cell is updated again.
            if (randomTile != null && randomTile.Length > 0)
            {
                index = data.RandomTile[dRandom.Next(data.RandomTile.Length)];
            }

            var tile = new Tile
            {
                Type = type,
                Data = data,
                Index = (short)index
            };
            _tiles[x, y] = tile;

            _discovered[x, y] = false;
        }

        /// <summary>
        /// Mean RGB of the tile's sprite pixels from TextureManager.TileColors, read row-major with
        /// the atlas width as stride, and returned with full alpha. For example, pixels (10,20,30)
        /// and (30,40,50) average to (20,30,40).
        /// </summary>
        private static Color GetAverageTileColor(int index)
        {
            var sprite = TextureManager.GetTile(index);
            var width = TextureManager.Tiles.Point.Width;

            var r = 0;
            var g = 0;
            var b = 0;

            var count = 0;

            for (var y = sprite.Y; y < sprite.Y + sprite.Height; y++)
            {
                for (var x = sprite.X; x < sprite.X + sprite.Width; x++)
                {
                    count++;

                    var index1 = width * y + x;
                    var color = TextureManager.TileColors[index1];

                    r += color.R;
                    g += color.G;
                    b += color.B;
                }
            }

            return new Color((byte)(r / count), (byte)(g / count), (byte)(b / count));
        }

        /// <summary>
        /// A wall's own cached colour wins on the minimap. When the wall goes (type 0), a
        /// discovered cell shows its tile colour and any other cell is cleared. With type 0, x and
        /// y index _tiles directly, so they must lie inside the map.
        /// </summary>
        public void UpdateWalls(int x, int y, short type)
        {
            if (type != 0)
            {
                if (!TextureManager.TryGetWallColor(type, out var color))
                {
                    color = GetAverageWallColor(type);
                    TextureManager.StoreWallColor(type, color);
                }

                _world.Minimap.UpdatePoint(x, y, color);

                return;
            }

            if (_discovered[x, y])
            {
                var color = GetAverageTileColor(_tiles[x, y].Data.Index);

                _world.Minimap.UpdatePoint(x, y, color);

                return;
            }

            _world.Minimap.ClearPoint(x, y);
        }

        /// <summary>
        /// Averages the sprite of the first model face whose Index is 0, or face 0 if none has it.
        /// Colors is read row-major with the sprite width as stride. The inner loop stops at the
        /// first index past the end of Colors.
        /// </summary>
        public static Color GetAverageWallColor(short type)
        {
            var data = (Object3dData)GameData.Shared.Objects[type];
            var model = TextureManager.GetModel(data.Model);
            var top = 0;

            for (var i = 0; i < model.Faces.Count; i++)
            {
                if (model.Faces[i].Index != 0)
                    continue;

                top = i;
                break;
            }

            var sprite = TextureManager.GetObject3DSprites(data, model)[top];
            var sprite2 = sprite.Coords;
            var width = sprite2.Width;

            var r = 0;
            var g = 0;
            var b = 0;

            var count = 0;

            for (var y = 0; y < sprite2.Height; y++)
            {
                for (var x = 0; x < sprite2.Width; x++)
                {
                    count++;

                    var index1 = width * y + x;

                    if (index1 >= sprite.Colors.Length)
                        break;

                    var color = sprite.Colors[index1];

                    r += color.R;
                    g += color.G;
                    b += color.B;
                }
            }

            return new Color((byte)(r / count), (byte)(g / count), (byte)(b / count));
        }

        public bool CanWalk(int x, int y)
        {
            var tile = _tiles[x, y];
            // No bounds check, unlike GetTile; x and y must be inside the map.
            return tile.Type != 0 && !tile.Data.NoWalk;
        }

        public TileData GetTile(GamePoint point)
        {
            return GetTile((int)point.X, (int)point.Y);
        }

        public TileData GetTile(int x, int y)
        {
            if (x < 0 || x >= Width || y < 0 || y >= Height)
                return null;

            var tile = _tiles[x, y];

            // Null both outside the map and for empty cells.
            return tile.Type == 0 ? null : tile.Data;
        }

        public IntPoint GetFocus()
        {
            var focus = new IntPoint(FocusX, FocusY);

            if (_world == null)
                return focus;

            if (!_world.CameraOffset)
                return focus;

            // Moves the focus by Camera_Offset_Amount along the angle -WorldRotation + π/2, then
            // rounds back to whole cells.
            var offset =
                (new Angle(-World.WorldRotation + Angle.Float_PI_Half, true).Position * World.Camera_Offset_Amount);

            return (focus.ToPoint() + offset).ToInt();
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            if (Hidden)
                return;

            if (_world == null)
                return;

            // Closes the caller's batch to draw tiles opaque; renderer.Begin at the end reopens
            // it, so the two must stay paired.
            renderer.End();
            renderer.BeginTiles();

            DarzaWindow.Graphics.GraphicsDevice.BlendState = BlendState.Opaque;

            var focus = GetFocus();
            var o = new Vector2(0, 0);
            var s = new Vector2(_exactScale.X, _exactScale.Y);

            foreach (var offset in _sight)
            {
                var point = offset + focus;

                if (point.X >= 0 && point.Y >= 0 && point.X < Width && point.Y < Height)
                {
                    var tile = _tiles[point.X, point.Y];

                    if (tile.Type != 0)
                    {
                        // Only these three types take the shimmer offset here.
                        var useOffset = tile.Type == 1028 || tile.Type == 1044 || tile.Type == 1382;

                        var offset2 = useOffset ? _offset : Vector2.Zero;

                        // Cell position is scaled by tile size and rotated about the node origin
                        // using its cached sin and cos.
                        var pos = ExactPosition +
                                  RotateXYOrigin(
                                      new Vector3(point.X * _exactScale.X, point.Y * _exactScale.Y, 0), _sin,
                                      _cos);

                        // Cells whose void slot is active draw the void tile in place of their own
                        // texture or animation.
                        if (_voidTileActivated && IsVoidTile(point.X, point.Y))
                        {
                            renderer.DrawTile(TextureManager.GetTile(_voidTile.Index), pos, o, s, _sin, _cos,
                                offset2);
                        }
                        else
                        {
                            var index = tile.Index;

                            if (_hashedAnimations.ContainsAnimation(tile.Data.AnimationHash, tile.Data.Type))
                            {
                                var animation = _hashedAnimations.GetAnimation(tile.Data.AnimationHash, tile.Data.Type);

                                var frame = animation.Current;

                                renderer.DrawTile(frame.Coords, pos, o, s, _sin, _cos,
                                    offset2);
                            }
                            else
                            {
                                renderer.DrawTile(TextureManager.GetTile(index), pos, o, s, _sin, _cos,
                                    offset2);
                            }
                        }
                    }
                }
            }

            renderer.EndTiles();

            DarzaWindow.Graphics.GraphicsDevice.BlendState = DarzaWindow.MainBlendState;

            // Blends are drawn after the tile batch has ended and the main blend state is back.
            if (_drawBlendOption.GetValue<bool>())
            {
                DrawBlend(renderer, o, s, focus);
            }

            renderer.Begin();
        }

        /// <summary>
        /// For each visible, non-void cell with a nonzero Blend, overlays every in-map neighbour
        /// that has a higher Blend and no wall. The overlay is that neighbour's texture, masked by
        /// an 8×8 square of its first blend mask. Higher Blend values spread onto lower ones; equal
        /// values never blend.
        /// </summary>
        private void DrawBlend(GameRenderer renderer, Vector2 o, Vector2 s, IntPoint focus)
        {
            IntPoint point;

            renderer.BeginTileBlend();

            foreach (var offset in _sight)
            {
                point = offset + focus;

                if (point.X >= 0 && point.Y >= 0 && point.X < Width && point.Y < Height)
                {
                    if (_voidTileActivated && IsVoidTile(point.X, point.Y))
                        continue;

                    var tile = _tiles[point.X, point.Y];

                    if (tile.Type != 0)
                    {
                        var currentBlend = tile.Data.Blend;

                        if (currentBlend == 0)
                            continue;

                        var pos = ExactPosition +
                                  RotateXYOrigin(new Vector3(point.X * _exactScale.X, point.Y * _exactScale.Y, 0),
                                      _sin, _cos);

                        // Bottom tile
                        Tile tile2;
                        var point2 = new IntPoint(point.X, point.Y + 1);

                        if (point2.X >= 0 && point2.Y >= 0 && point2.X < Width && point2.Y < Height)
                        {
                            tile2 = _tiles[point2.X, point2.Y];

                            // An empty neighbour in a game scene is filled with type 1059. tile2
                            // still holds the value read before the fill, so no overlay is drawn
                            // from it this frame.
                            if (tile2.Type == 0 && Scene is GameScene)
                            {
                                UpdateTile(point2.X, point2.Y, 1059, DataManager.Data.Tiles[1059]);
                            }

                            if (tile2.Type != 0 && tile2.Data.Blend > currentBlend)
                            {
                                if (!_world.WallExists(point2.X, point2.Y))
                                {
                                    var offset2 = tile2.Type == 1028 || tile2.Type == 1044 ? _offset : Vector2.Zero;

                                    // The neighbour's texture is drawn at this cell's position;
                                    // the IntPoint given to MaskCoords picks which 8×8 square of
                                    // the mask cell is used.
                                    renderer.DrawTileBlend(TextureManager.GetTile(tile2.Index), pos, o, s, _sin, _cos,
                                        MaskCoords(tile2.Data.BlendIndex[0], new IntPoint(0, 1)), offset2);
                                }
                            }
                        }

                        // Top tile
                        point2 = new IntPoint(point.X, point.Y - 1);

                        if (point2.X >= 0 && point2.Y >= 0 && point2.X < Width && point2.Y < Height)
                        {
                            tile2 = _tiles[point2.X, point2.Y];

                            if (tile2.Type == 0 && Scene is GameScene)
                            {
                                UpdateTile(point2.X, point2.Y, 1059, DataManager.Data.Tiles[1059]);
                            }

                            if (tile2.Type != 0 && tile2.Data.Blend > currentBlend)
                            {
                                if (!_world.WallExists(point2.X, point2.Y))
                                {
                                    var offset2 = tile2.Type == 1028 || tile2.Type == 1044 ? _offset : Vector2.Zero;

                                    renderer.DrawTileBlend(TextureManager.GetTile(tile2.Index), pos, o, s, _sin, _cos,
                                        MaskCoords(tile2.Data.BlendIndex[0], new IntPoint(0, -1)), offset2);
                                }
                            }
                        }

                        // Left tile
                        point2 = new IntPoint(point.X - 1, point.Y);

                        if (point2.X >= 0 && point2.Y >= 0 && point2.X < Width && point2.Y < Height)
                        {
                            tile2 = _tiles[point2.X, point2.Y];

                            if (tile2.Type == 0 && Scene is GameScene)
                            {
                                UpdateTile(point2.X, point2.Y, 1059, DataManager.Data.Tiles[1059]);
                            }

                            if (tile2.Type != 0 && tile2.Data.Blend > currentBlend)
                            {
                                if (!_world.WallExists(point2.X, point2.Y))
                                {
                                    var offset2 = tile2.Type == 1028 || tile2.Type == 1044 ? _offset : Vector2.Zero;

                                    renderer.DrawTileBlend(TextureManager.GetTile(tile2.Index), pos, o, s, _sin, _cos,
                                        MaskCoords(tile2.Data.BlendIndex[0], new IntPoint(1, 0)), offset2);
                                }
                            }
                        }

                        // Right tile
                        point2 = new IntPoint(point.X + 1, point.Y);

                        if (point2.X >= 0 && point2.Y >= 0 && point2.X < Width && point2.Y < Height)
                        {
                            tile2 = _tiles[point2.X, point2.Y];

                            if (tile2.Type == 0 && Scene is GameScene)
                            {
                                UpdateTile(point2.X, point2.Y, 1059, DataManager.Data.Tiles[1059]);
                            }

                            if (tile2.Type != 0 && tile2.Data.Blend > currentBlend)
                            {
                                if (!_world.WallExists(point2.X, point2.Y))
                                {
                                    var offset2 = tile2.Type == 1028 || tile2.Type == 1044 ? _offset : Vector2.Zero;

                                    renderer.DrawTileBlend(TextureManager.GetTile(tile2.Index), pos, o, s, _sin, _cos,
                                        MaskCoords(tile2.Data.BlendIndex[0], new IntPoint(-1, 0)), offset2);
                                }
                            }
                        }
                    }
                }
            }

            renderer.EndTileBlends();
        }

        /// <summary>
        /// Treats TileMasks as 9 cells per row, 26 px apart, with the centre square 9 px in and
        /// each offset unit moving it 8 px. For example, mask 10 with offset (0,1) gives column 1,
        /// row 1 → rectangle (35, 43, 8, 8).
        /// </summary>
        private Vector4 MaskCoords(int mask, IntPoint offset)
        {
            var localQ = mask % 9;
            var localR = mask / 9;

            // Cached per mask and offset, so ConvertCoords runs once per pair for as long as the
            // process lives.
            if (!MaskCoordsCache.ContainsKey(mask))
            {
                MaskCoordsCache[mask] = new Dictionary<IntPoint, Vector4>();
            }

            var dictionary = MaskCoordsCache[mask];

            if (!dictionary.ContainsKey(offset))
            {
                dictionary[offset] = GameRenderer.ConvertCoords(TextureManager.TileMasks,
                    new Rectangle(localQ * 26 + 9 + offset.X * 8, localR * 26 + 9 + offset.Y * 8, 8, 8));
            }

            return dictionary[offset];
        }

        /// <summary>
        /// Restarts the effect with all 32 slots pending, none active and six fresh row offsets;
        /// calling it again discards progress.
        /// </summary>
        public void StartVoidTiles()
        {
            _voidTileActivated = true;
            _currentVoidTiles = 0;
            _currentVoidDelay = 0;
            _voidTilesRemaining = new List<byte>(32);

            for (byte i = 0; i < 32; i++)
            {
                _voidTilesRemaining.Add(i);
            }

            _voidEffectOffset = new byte[Void_Effect_Offset_Count];

            for (var i = 0; i < Void_Effect_Offset_Count; i++)
            {
                _voidEffectOffset[i] = (byte)dRandom.Next(32);
            }
        }

        private void UpdateVoidTiles(ClientTime time)
        {
            // One random pending slot turns on per Void_Tile_Delay; time beyond the delay is
            // dropped because the counter resets to 0.
            if (_voidTileActivated && _voidTilesRemaining.Count > 0)
            {
                _currentVoidDelay += time.ElapsedSec;

                if (_currentVoidDelay >= Void_Tile_Delay)
                {
                    _currentVoidDelay = 0;

                    var index = dRandom.Next(_voidTilesRemaining.Count);
                    var value = _voidTilesRemaining[index];

                    _voidTilesRemaining.RemoveAt(index);

                    // Setting bit 31 makes the int negative; IsVoidTile's equality test still
                    // works on that bit.
                    _currentVoidTiles = _currentVoidTiles | (1 << value);
                }
            }
        }

        private bool IsVoidTile(int x, int y)
        {
            // Slot is (y × (Width + rowOffset) + x) mod 32. For example, Width 100, y 2, offset 5,
            // x 3 gives 213 % 32 = 21. This needs _voidEffectOffset from StartVoidTiles, which the
            // callers' _voidTileActivated check guards.
            var effectPos = (y * (Width + _voidEffectOffset[y % 6]) + x) % 32;
            var effectPos2 = 1 << effectPos;

            return (_currentVoidTiles & effectPos2) == effectPos2;
        }

        public bool Sinks(int x, int y)
        {
            var tile = GetTile(x, y);

            // Out-of-map and empty cells never sink; otherwise a positive Sink value is required.
            return tile != null && tile.Sink > 0;
        }
    }
}
