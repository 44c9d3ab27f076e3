/*
 * Treats the 8×8 tile texture as a sprite grid and keeps that texture as root, along with its
 * size. posInRoot uses the size to scale a tile rectangle into coordinates relative to the
 * texture. getTile copies one grid cell out of a pixel array into a new 8×8 texture.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main.Engine.Textures
{
	public class TileSheet : SpriteSheet
	{
		public Texture2D root;
		public int rootWidth, rootHeight;
		public Vector2 rootSize;
		public TileSheet(Texture2D texture) : base(texture, 8, 8)
		{
			root = texture;
			// processTexture hands back the same texture, so root stays the loaded image; Setup
			// later disposes it through this field.
			root = processTexture (root);

			rootWidth = root.Width;
			rootHeight = root.Height;
			rootSize = new Vector2 (rootWidth, rootHeight);
		}

		public Vector2 posInRoot (Rectangle src)
		{
			return new Vector2 ((float)src.X / rootWidth, (float)src.Y / rootHeight);
		}

		private Texture2D processTexture(Texture2D t)
		{
			return t;
		}

		public Rectangle tile(int index, TileDirection direction)
		{			
			return new Rectangle (
				(index % x_length) * width,
				(index / x_length) * height,
				width,
				height
			);
		}

		/// <summary>
		/// data must be the root's pixels in row-major order; the cell at column xL and row yL
		/// starts at pixel (xL·8, yL·8).
		/// </summary>
		Texture2D getTile (int xL, int yL, Color[] data) {
			Texture2D t = new Texture2D (MainGame.graphicsDevice, 8, 8);
			Color[] _data = new Color[64];
			
			int y_raw = yL * height;
			int x_raw = xL * width;

			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					Color c = data [(y_raw + y) * root.Width + x_raw + x];
					
					_data [y * width + x] = c;
					
				}
			}
			
			t.SetData (_data);
			return t;
		}
	}
}
