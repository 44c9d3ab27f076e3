/*
 * Builds one RGBA atlas texture and the bitmap-font XNBs that point into it. Callers add white
 * rectangles and fonts first. AddFont rasterizes every character of the fixed set into its own
 * coverage buffer and measures kerning, but places nothing. Write must come last: it packs the
 * glyphs of all fonts, in the order they were added, into rows under the sprite area, then paints
 * the rectangles and glyphs and writes the texture. Only after that does it write each font,
 * because the glyph rectangles a font records are the ones packing has just assigned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using StbTrueTypeSharp;

namespace ContentGen
{
    /// <summary>
    /// The UI atlas placeholder and the bitmap fonts drawn from it. The client binds both fonts to
    /// the UI texture (GameFont), so their glyphs are rasterized from a TrueType font into the
    /// atlas, below the sprite area, and each font XNB holds the glyph rectangles in the layout
    /// that MonoGame.Extended's bitmap font reader reads. Glyphs are white; the code tints them.
    /// </summary>
    public class FontAtlas
    {
        /// <summary>
        /// Gap in pixels kept to the right of each packed glyph and under each row of glyphs.
        /// </summary>
        private const int Padding = 2;

        /// <summary>
        /// Printable ASCII and Latin-1.
        /// </summary>
        private static readonly int[] Characters = BuildCharacters();

        /// <summary>
        /// One rasterized character. X and Y are its place in the atlas, set by Write. Width and
        /// Height come from the bitmap box. XOffset is relative to the pen position and YOffset to
        /// the top of the line. Coverage holds Width×Height alpha bytes, row by row.
        /// </summary>
        private class Glyph
        {
            public int Character, X, Y, Width, Height, XOffset, YOffset, XAdvance;
            public byte[] Coverage;
        }

        private class Font
        {
            /// <summary>
            /// Asset path of the font's XNB under the output folder, without extension; its folder
            /// decides the relative texture name written in WriteFont.
            /// </summary>
            public string Asset;
            public int LineHeight;
            public List<Glyph> Glyphs = new List<Glyph>();
            /// <summary>
            /// Only pairs whose scaled and rounded adjustment is non-zero are kept.
            /// </summary>
            public List<(int First, int Second, int Amount)> Kernings = new List<(int, int, int)>();
        }

        private readonly string _asset;
        private readonly int _width;
        /// <summary>
        /// Glyph packing starts at this y, leaving the rows above it to the sprites.
        /// </summary>
        private readonly int _spriteHeight;
        /// <summary>
        /// Rectangles painted opaque white (all four bytes 255) in Write; they must lie inside the
        /// atlas width and its final height.
        /// </summary>
        private readonly List<(int X, int Y, int Width, int Height)> _white = new List<(int, int, int, int)>();
        private readonly List<Font> _fonts = new List<Font>();

        public FontAtlas(string asset, int width, int spriteHeight)
        {
            _asset = asset;
            _width = width;
            _spriteHeight = spriteHeight;
        }

        public void AddWhite(int x, int y, int width, int height)
        {
            _white.Add((x, y, width, height));
        }

        public void AddFont(string asset, string fontFile, int pixelHeight)
        {
            // Reads the first font in the file; a file stb cannot parse yields null, which becomes
            // an InvalidDataException.
            var info = StbTrueType.CreateFont(File.ReadAllBytes(fontFile), 0)
                       ?? throw new InvalidDataException($"{fontFile} is not a TrueType font.");
            var font = new Font { Asset = asset };

            unsafe
            {
                // Scale from font units to pixels, so that ascent minus descent spans pixelHeight.
                var scale = StbTrueType.stbtt_ScaleForPixelHeight(info, pixelHeight);
                int ascent, descent, lineGap;
                StbTrueType.stbtt_GetFontVMetrics(info, &ascent, &descent, &lineGap);
                // The baseline is the ascent in pixels, measured from the top of a line; for
                // example, an ascent of 1900 units at scale 0.01 gives 19. Descent is negative, so
                // the line height adds it as a positive span together with the line gap.
                var baseline = (int)Math.Round(ascent * scale);
                font.LineHeight = (int)Math.Round((ascent - descent + lineGap) * scale);

                foreach (var c in Characters)
                {
                    int advance, bearing, x0, y0, x1, y1;
                    StbTrueType.stbtt_GetCodepointHMetrics(info, c, &advance, &bearing);
                    StbTrueType.stbtt_GetCodepointBitmapBox(info, c, scale, scale, &x0, &y0, &x1, &y1);
                    // y0 is negative above the baseline, so baseline + y0 is the distance from the
                    // top of the line to the top of the bitmap: baseline 19 and y0 -14 put the
                    // glyph 5 pixels down. Empty boxes, as for the space, are clamped to 0 by 0.
                    var glyph = new Glyph
                    {
                        Character = c,
                        Width = Math.Max(0, x1 - x0),
                        Height = Math.Max(0, y1 - y0),
                        XOffset = x0,
                        YOffset = baseline + y0,
                        XAdvance = (int)Math.Round(advance * scale)
                    };
                    glyph.Coverage = new byte[glyph.Width * glyph.Height];
                    // Blank glyphs skip rasterizing; fixing an empty array would give a null
                    // pointer.
                    if (glyph.Coverage.Length > 0)
                    {
                        // The stride argument equals Width, so stb writes rows exactly in the
                        // Coverage layout.
                        fixed (byte* output = glyph.Coverage)
                            StbTrueType.stbtt_MakeCodepointBitmap(info, output, glyph.Width, glyph.Height, glyph.Width, scale, scale, c);
                    }
                    font.Glyphs.Add(glyph);
                }

                // All 191×191 ordered pairs are queried, which is 36,481 calls per font.
                foreach (var first in Characters)
                {
                    foreach (var second in Characters)
                    {
                        var amount = (int)Math.Round(StbTrueType.stbtt_GetCodepointKernAdvance(info, first, second) * scale);
                        if (amount != 0)
                            font.Kernings.Add((first, second, amount));
                    }
                }
            }

            // The stb font data is released once metrics, bitmaps and kernings have been copied
            // into the Font.
            info.Dispose();
            _fonts.Add(font);
        }

        /// <summary>
        /// Packs the glyphs in rows below the sprite area, then writes the atlas texture and one
        /// XNB per font.
        /// </summary>
        public void Write(string outputDir)
        {
            // Glyphs of all fonts are packed in turn. A glyph that would pass the right edge,
            // padding included, starts a new row, placed Padding below the tallest glyph of the
            // current row. With width 256, a glyph 10 wide at x 246 would need 258, so it moves to
            // x 0 of the next row.
            int x = 0, y = _spriteHeight, rowHeight = 0;
            foreach (var font in _fonts)
            {
                foreach (var glyph in font.Glyphs)
                {
                    if (x + glyph.Width + Padding > _width)
                    {
                        x = 0;
                        y += rowHeight + Padding;
                        rowHeight = 0;
                    }
                    glyph.X = x;
                    glyph.Y = y;
                    x += glyph.Width + Padding;
                    rowHeight = Math.Max(rowHeight, glyph.Height);
                }
            }

            // Rounded up to a multiple of 16 rows.
            var height = (y + rowHeight + Padding + 15) / 16 * 16;
            // The height covers the last row plus padding; a last row at y 300 with rowHeight 17
            // gives 319, which rounds up to 320. The buffer starts fully transparent black.
            var rgba = new byte[_width * height * 4];

            foreach (var (wx, wy, ww, wh) in _white)
            {
                for (var py = wy; py < wy + wh; py++)
                for (var px = wx; px < wx + ww; px++)
                    Array.Fill(rgba, (byte)255, (py * _width + px) * 4, 4);
            }

            // Glyphs are painted after the white rectangles, so where the two overlap the glyph's
            // pixels win.
            foreach (var font in _fonts)
            {
                foreach (var glyph in font.Glyphs)
                {
                    for (var gy = 0; gy < glyph.Height; gy++)
                    {
                        for (var gx = 0; gx < glyph.Width; gx++)
                        {
                            // Byte offset of pixel (X+gx, Y+gy) in the top-down RGBA rows.
                            var i = ((glyph.Y + gy) * _width + glyph.X + gx) * 4;
                            rgba[i] = 255;
                            rgba[i + 1] = 255;
                            rgba[i + 2] = 255;
                            rgba[i + 3] = glyph.Coverage[gy * glyph.Width + gx];
                        }
                    }
                }
            }

            // The atlas goes to outputDir under its asset path, before any font that names it.
            Xnb.WriteTexture(Path.Combine(outputDir, _asset + ".xnb"), _width, height, rgba);

            foreach (var font in _fonts)
                WriteFont(font, outputDir);
        }

        /// <summary>
        /// Texture names (relative to the font's folder), line height, glyph regions and kernings,
        /// every number an Int32.
        /// </summary>
        private void WriteFont(Font font, string outputDir)
        {
            // For example, font asset Fonts/Small with atlas UI/Atlas gives ../UI/Atlas, and a
            // font at the top level gets the atlas name unchanged. Backslashes from Windows paths
            // become slashes.
            var fontDir = Path.GetDirectoryName(font.Asset) ?? "";
            var texture = Path.GetRelativePath(fontDir.Length == 0 ? "." : fontDir, _asset).Replace('\\', '/');

            Xnb.Write(Path.Combine(outputDir, font.Asset + ".xnb"), new[] { Xnb.BitmapFontReader }, w =>
            {
                // There is one texture name; the 0 written for each glyph is its index in that
                // list.
                w.Write(1);
                w.Write(texture);
                w.Write(font.LineHeight);
                w.Write(font.Glyphs.Count);
                foreach (var glyph in font.Glyphs)
                {
                    w.Write(glyph.Character);
                    w.Write(0);
                    w.Write(glyph.X);
                    w.Write(glyph.Y);
                    w.Write(glyph.Width);
                    w.Write(glyph.Height);
                    w.Write(glyph.XOffset);
                    w.Write(glyph.YOffset);
                    w.Write(glyph.XAdvance);
                }
                w.Write(font.Kernings.Count);
                foreach (var (first, second, amount) in font.Kernings)
                {
                    w.Write(first);
                    w.Write(second);
                    w.Write(amount);
                }
            });
        }

        /// <summary>
        /// The set is 95 printable ASCII codes plus the 96 Latin-1 codes from the no-break space
        /// up, 191 in all, in code order.
        /// </summary>
        private static int[] BuildCharacters()
        {
            var list = new List<int>();
            for (var c = 32; c <= 126; c++)
                list.Add(c);
            for (var c = 160; c <= 255; c++)
                list.Add(c);
            return list.ToArray();
        }
    }
}
