/*
 * Holds one placed glyph: its character code, its drawing position and its font region.
 */
namespace FensaLia.BitmapFonts;

using Microsoft.Xna.Framework;
using MonoGame.Extended.BitmapFonts;

public struct BitmapFontGlyph
{
    public int Character;
    public Vector2 Position;
    public BitmapFontRegion FontRegion;
}
