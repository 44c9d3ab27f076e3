using System.Collections.Generic;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Data {
	/// <summary>
	/// Holds a region of a texture along with that region's pixel colours.
	/// </summary>
	public class Sprite {
        public Color[] Colors;
        public Rectangle Coords;
        public bool Large;

		/// <summary>
		/// Keyed by rectangle only, so two textures with the same coords share the colours of
		/// whichever was read first.
		/// </summary>
		private static readonly Dictionary<Rectangle, Color[]> ColorsCache = new Dictionary<Rectangle, Color[]>();
        public GameTexture Texture;

        public Sprite(Rectangle coords, GameTexture texture, bool large = false) {
            Coords = coords;
            Texture = texture;
            Large = large;
			if (!ColorsCache.ContainsKey(coords)) {
	            var colors = texture.GetColors(coords);
				ColorsCache[coords] = colors;
            }
            Colors = ColorsCache[coords];
        }

        /// <summary>
        /// A region of the UI sheet, as TextureManager.LocalSprites names them.
        /// </summary>
        public static explicit operator Sprite(Rectangle coords) => new Sprite(coords, TextureManager.LocalTextures.UI);

        public static implicit operator Rectangle(Sprite sprite) => sprite.Coords;
    }
}
