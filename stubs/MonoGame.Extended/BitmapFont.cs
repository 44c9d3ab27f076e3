using System.Collections.Generic;
using FensaLia.Graphics;

// Stand-in for MonoGame.Extended's BitmapFont, not the library: MonoGame.Extended is not served
// here, so this holds only the members the client uses (the client lays text out itself from the
// glyph regions).
namespace MonoGame.Extended.BitmapFonts
{
    /// <summary>
    /// A bitmap font: its glyph regions by code point, its line height and the extra spacing put
    /// between letters. Loaded through the ContentManager (see BitmapFontReader).
    /// </summary>
    public class BitmapFont
    {
        private readonly Dictionary<int, BitmapFontRegion> _characterMap;

        public BitmapFont(string name, IEnumerable<BitmapFontRegion> regions, int lineHeight)
        {
            Name = name;
            LineHeight = lineHeight;
            _characterMap = new Dictionary<int, BitmapFontRegion>();
            foreach (var region in regions)
                _characterMap[region.Character] = region;
        }

        public string Name { get; }

        /// <summary>
        /// Distance between two lines' baselines, in pixels.
        /// </summary>
        public int LineHeight { get; }

        /// <summary>
        /// Extra pixels added after each glyph's advance.
        /// </summary>
        public int LetterSpacing { get; set; }

        public IEnumerable<BitmapFontRegion> Regions => _characterMap.Values;

        /// <summary>
        /// The glyph for a code point, or null when the font has none.
        /// </summary>
        public BitmapFontRegion GetCharacterRegion(int character)
        {
            return _characterMap.TryGetValue(character, out var region) ? region : null;
        }

        /// <summary>
        /// Draws every glyph from the given texture from now on (the glyph rectangles are kept).
        /// </summary>
        public void SetTexture(GameTexture texture)
        {
            foreach (var region in _characterMap.Values)
                region.Texture = texture;
        }
    }
}
