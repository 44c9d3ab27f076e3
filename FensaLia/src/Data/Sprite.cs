/*
 * Pairs a texture region with that region's pixel colours. The colours are fetched once per
 * texture and rectangle and shared by every sprite made for the same region. Conversions let a
 * UI-sheet rectangle become a sprite and let a sprite stand in for its rectangle.
 */
using System.Collections.Generic;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Data {
	public class Sprite {
        public Color[] Colors;
        public Rectangle Coords;
        public bool Large;

		/// <summary>
		/// Pixel colours per texture, then per rectangle within that texture.
		/// </summary>
		private static readonly Dictionary<GameTexture, Dictionary<Rectangle, Color[]>> TextureColorsCache = new Dictionary<GameTexture, Dictionary<Rectangle, Color[]>>();
        public GameTexture Texture;

        public Sprite(Rectangle coords, GameTexture texture, bool large = false) {
            Coords = coords;
            Texture = texture;
            Large = large;
			Dictionary<Rectangle, Color[]> cache;
			if (!TextureColorsCache.TryGetValue(texture, out cache)) {
				cache = new Dictionary<Rectangle, Color[]>();
				TextureColorsCache[texture] = cache;
			}
			// Only the first sprite for a region reads pixels; later sprites reuse the same array,
			// so changing Colors affects all of them.
			if (!cache.ContainsKey(coords)) {
	            var colors = texture.GetColors(coords);
				cache[coords] = colors;
            }
            Colors = cache[coords];
        }

        /// <summary>
        /// A region of the UI sheet, as TextureManager.LocalSprites names them.
        /// </summary>
        public static explicit operator Sprite(Rectangle coords) => new Sprite(coords, TextureManager.LocalTextures.UI);

        public static implicit operator Rectangle(Sprite sprite) => sprite.Coords;
    }
}
