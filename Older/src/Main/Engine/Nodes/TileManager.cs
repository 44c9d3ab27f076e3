using System;
using System.Collections.Generic;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Settings = FensaLia.Main.Src.Menus.Settings.Settings;

namespace FensaLia.Main.Engine.Nodes
{
    /// <summary>
    /// The map's tiles in a width x height grid. Tile y counts up from the bottom row, as the
    /// server sends it, so tile (x, y) is drawn from (x, -(y + 1)) tiles. Only the tiles of the
    /// window last loaded around the player are children, and so drawn, with their blends over
    /// them. A tile is blended against its neighbours by manage, off the game loop, once it comes
    /// within that window of the player.
    /// </summary>
    public class TileManager : Node
    {
        private const int TILE_SIZE = 8;
        private const int MANAGE_WIDTH = 30;
        private const int MANAGE_HEIGHT = 22;

        public int width;
        public int height;
        public bool stopManage;

        private TileNode[,] tiles;
        private List<Point> unblended = new List<Point>();
        private Rectangle loaded = Rectangle.Empty;

        public TileManager(int width, int height)
        {
            this.width = width;
            this.height = height;
            tiles = new TileNode[width, height];
        }

        /// <summary>
        /// Null outside the map and where no tile has come yet.
        /// </summary>
        public TileNode at(int x, int y)
        {
            if (x < 0 || y < 0 || x >= width || y >= height)
                return null;
            return tiles[x, y];
        }

        /// <summary>
        /// Puts the tile at pos (in tiles), in place of any tile there before.
        /// </summary>
        public void add(TileNode tile, Vector2 pos)
        {
            int x = (int)pos.X;
            int y = (int)pos.Y;
            if (x < 0 || y < 0 || x >= width || y >= height)
                return;
            TileNode old = tiles[x, y];
            if (old != null)
                old.removeFromParent();
            tile.position = new Vector2(x, -(y + 1)) * TILE_SIZE;
            tiles[x, y] = tile;
            lock (unblended)
                unblended.Add(new Point(x, y));
            if (loaded.Contains(x, y))
                addChild(tile);
        }

        /// <summary>
        /// Blends the waiting tiles that lie within the window around the player (position in
        /// tiles, Y negative as in the scene) against their eight neighbours.
        /// </summary>
        public void manage(Vector2 player)
        {
            Rectangle window = around((int)player.X, (int)-player.Y, MANAGE_WIDTH, MANAGE_HEIGHT);
            List<Point> near = new List<Point>();
            lock (unblended)
            {
                near.AddRange(unblended.FindAll(p => window.Contains(p)));
                unblended.RemoveAll(p => window.Contains(p));
            }
            foreach (Point p in near)
            {
                if (stopManage)
                    return;
                TileNode tile = tiles[p.X, p.Y];
                for (int i = 0; i < 9; i++)
                {
                    TileDirection dir = (TileDirection)i;
                    if (dir == TileDirection.MidCenter)
                        continue;
                    Vector2 v = BlendedTile.directionVector(dir);
                    // Screen Y runs down while tile y runs up.
                    tile.compareTo(at(p.X + (int)v.X, p.Y - (int)v.Y), dir);
                }
            }
        }

        /// <summary>
        /// Makes the w x h tiles around (x, y) the children, so only they are drawn.
        /// </summary>
        public void loadFromData(int x, int y, int w, int h)
        {
            loaded = around(x, y, w, h);
            foreach (Node n in children.Array)
            {
                TileNode t = (TileNode)n;
                int tx = (int)(t.position.X / TILE_SIZE);
                int ty = -(int)(t.position.Y / TILE_SIZE) - 1;
                if (!loaded.Contains(tx, ty))
                    removeChild(t);
            }
            for (int i = Math.Max(loaded.Left, 0); i < Math.Min(loaded.Right, width); i++)
                for (int j = Math.Max(loaded.Top, 0); j < Math.Min(loaded.Bottom, height); j++)
                    if (tiles[i, j] != null && tiles[i, j].parent == null)
                        addChild(tiles[i, j]);
        }

        private static Rectangle around(int x, int y, int w, int h)
        {
            return new Rectangle(x - w / 2, y - h / 2, w, h);
        }

        /// <summary>
        /// The tiles first, then their blends over them: the blend effect takes its parameters per
        /// tile, so the blends are drawn in an immediate batch of their own.
        /// </summary>
        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
            if (hidden)
                return;
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
            if (!Settings.draw_blend || MainGame.tileBlendEffect == null)
                return;

            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, MainGame.rasterizerState, MainGame.tileBlendEffect);
            var pos = currentPosition + rotatePos(currentRotation, position) * currentScale;
            var c = children.Array;
            Array.Sort(c, (a, b) => a.layer != b.layer ? a.layer.CompareTo(b.layer) : a.addOrder.CompareTo(b.addOrder));
            foreach (Node n in c)
                ((TileNode)n).drawBlend(spriteBatch, pos, currentRotation + rotation, currentScale * scale, currentAlpha * alpha);
            spriteBatch.End();
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, MainGame.rasterizerState, null);
        }
    }
}
