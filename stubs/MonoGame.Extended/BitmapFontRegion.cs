using System.Collections.Generic;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

// Stand-in for MonoGame.Extended's BitmapFontRegion, not the library: MonoGame.Extended is not
// served here, so this holds only the members the client uses. As in the client's own copy of the
// library, a glyph is drawn from a GameTexture.
namespace MonoGame.Extended.BitmapFonts
{
    /// <summary>
    /// One glyph of a bitmap font: where it sits on the font texture, how it is offset from the pen
    /// position, how far it moves the pen, and the kerning against each following character.
    /// </summary>
    public class BitmapFontRegion
    {
        public BitmapFontRegion(GameTexture texture, int character, Rectangle coords, int xOffset, int yOffset, int xAdvance)
        {
            Texture = texture;
            Character = character;
            Coords = coords;
            XOffset = xOffset;
            YOffset = yOffset;
            XAdvance = xAdvance;
            Kernings = new Dictionary<int, int>();
        }

        /// <summary>
        /// The Unicode code point drawn by this glyph.
        /// </summary>
        public int Character { get; }

        /// <summary>
        /// The texture the glyph is drawn from; BitmapFont.SetTexture rebinds it.
        /// </summary>
        public GameTexture Texture { get; set; }

        /// <summary>
        /// The glyph's rectangle on the texture, in pixels.
        /// </summary>
        public Rectangle Coords { get; }

        public int XOffset { get; }
        public int YOffset { get; }
        public int XAdvance { get; }

        public int Width => Coords.Width;
        public int Height => Coords.Height;

        /// <summary>
        /// Extra pen movement (in pixels) when the keyed character follows this one.
        /// </summary>
        public Dictionary<int, int> Kernings { get; }

        public override string ToString()
        {
            return $"{char.ConvertFromUtf32(Character)} {Coords}";
        }
    }
}
