using System;
using System.Collections.Generic;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

// Stand-in for MonoGame.Extended's BitmapFont, not the library: MonoGame.Extended is not served
// here, so this holds only the members the client uses (the program lays text out itself from the
// glyph regions; the older version measures text with MeasureString and draws it with
// BitmapFontExtensions.DrawString).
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
        /// The size of the text: its widest line to the right edge of the last glyph, and one line
        /// height per line.
        /// </summary>
        public Size2 MeasureString(string text)
        {
            float width = 0;
            float height = LineHeight;
            foreach (var c in text)
                if (c == '\n')
                    height += LineHeight;
            Layout(text, (region, offset) =>
            {
                if (offset.X + region.Width > width)
                    width = offset.X + region.Width;
            });
            return new Size2(width, height);
        }

        /// <summary>
        /// Walks the text's glyphs, giving each with its top-left offset from the text's origin: the
        /// pen moves by each glyph's advance, kerning and LetterSpacing, and down a line at '\n'.
        /// </summary>
        internal void Layout(string text, Action<BitmapFontRegion, Vector2> glyph)
        {
            var pen = Vector2.Zero;
            BitmapFontRegion previous = null;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\n')
                {
                    pen = new Vector2(0, pen.Y + LineHeight);
                    previous = null;
                    continue;
                }
                var character = char.IsSurrogatePair(text, i) ? char.ConvertToUtf32(text[i], text[++i]) : text[i];
                var region = GetCharacterRegion(character);
                if (region == null)
                    continue;
                if (previous != null && previous.Kernings.TryGetValue(character, out var amount))
                    pen.X += amount;
                glyph(region, pen + new Vector2(region.XOffset, region.YOffset));
                pen.X += region.XAdvance + LetterSpacing;
                previous = region;
            }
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
