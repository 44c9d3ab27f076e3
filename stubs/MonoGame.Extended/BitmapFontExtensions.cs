using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

// Stand-in for MonoGame.Extended's BitmapFontExtensions, not the library: MonoGame.Extended is not
// served here, so this holds only the members the client uses.
namespace MonoGame.Extended.BitmapFonts
{
    public static class BitmapFontExtensions
    {
        /// <summary>
        /// Draws each glyph of the text from its font texture, laid out as BitmapFont.MeasureString
        /// lays it out; origin, rotation and scale apply to the text as a whole.
        /// </summary>
        public static void DrawString(this SpriteBatch spriteBatch, BitmapFont font, string text, Vector2 position, Color color,
            float rotation, Vector2 origin, Vector2 scale, SpriteEffects effect, float layerDepth)
        {
            font.Layout(text, (region, offset) =>
                spriteBatch.Draw(region.Texture.Point, position, region.Coords, color, rotation, origin - offset, scale, effect, layerDepth));
        }
    }
}
