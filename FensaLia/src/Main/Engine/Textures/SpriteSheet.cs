/*
 * Splits a texture into a grid of equal cells and returns the rectangle for a cell index, counted
 * row-major.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main.Engine.Textures
{
	public class SpriteSheet
	{
		public Texture2D texture;
		public int width, height;
		public int x_length, y_length;
		public SpriteSheet(Texture2D texture, int width, int height)
		{
			this.texture = texture;
			this.width = width;
			this.height = height;
			// Uses integer division, so partial cells at the right and bottom edges are dropped.
			this.x_length = texture.Width / width;
			this.y_length = texture.Height / height;
		}

		/// <summary>
		/// For example, 8-pixel cells on a 64-wide texture give 8 columns, so index 10 maps to (16,
		/// 8).
		/// </summary>
		public Rectangle areaForIndex(int index)
		{			
			return new Rectangle (
				(index % x_length) * width,
				(index / x_length) * height,
				width,
				height
			);
		}
	}
}
