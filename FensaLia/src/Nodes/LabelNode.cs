/*
 * Lays out and draws a text label from a bitmap font. Assigning Text stores the raw string and
 * calls TextUpdated. TextUpdated uses GetColors to strip colour tags (opened with c# or r, closed
 * with c/ or r/, in angle or square brackets) into _text plus a list of colour spans. It then
 * places one BitmapGlyph per character, with wrapping at ParagraphWidth, a MaxLines cut-off,
 * kerning and per-line alignment offsets. Draw replays the cached _glyphs array, and
 * PositionOfIndex, PositionOfIndexWidth and IndexOf map between text indices and glyph positions
 * using that same array. LateUpdate cycles the whole label's Color once EnableRainbow is called.
 */
using MonoGame.Extended.BitmapFonts;
using FensaLia.Graphics;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.UI;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.Text;
using JalbeVia.Tools;

namespace FensaLia.Nodes
{
    public class LabelNode : Node
    {
        /// <summary>
        /// One laid-out character. Position is its corner in unscaled label space, with Y negative
        /// and falling by LineHeight per line. LineOffset is the width left unused on its line,
        /// which Draw scales by the alignment factor. StringIndex is its index in the stripped
        /// _text, which the caret queries rely on.
        /// </summary>
        private struct BitmapGlyph
        {
            public int Character;
            public Vector3 Position;
            public BitmapFontRegion Region;
            public Color Color;
            public int LineOffset;
            public int Line;
            public int StringIndex;
            public bool Rainbow;
        }
        /// <summary>
        /// A colour span over the stripped text. StartIndex is inclusive and EndIndex exclusive,
        /// both counted only in characters that survive markup removal. Rainbow spans draw with
        /// currentRainbow instead of Color.
        /// </summary>
        private struct ColorDec
        {
            public int StartIndex;
            public int EndIndex;
            public Color Color;
            public bool Rainbow;
        }

        /// <summary>
        /// When true, glyphs go through the renderer's game-object path with GlowColor, even if the
        /// parent is not one of the types Draw checks.
        /// </summary>
        public bool ForceGameObjectDraw = false;
        public Color GlowColor = Color.Black;
        public bool UseKernings = true;

        public bool AllowNewLineCharacter = true;
        public bool AllowFormatting = true;
        /// <summary>
        /// ParagraphWidth is the wrap width in unscaled units, and zero or negative disables
        /// wrapping. MaxLines limits lines only when positive. Each layout pass recomputes Lines.
        /// </summary>
        public float ParagraphWidth = -1;
        public int MaxLines = -1;
        public int Lines = 1;

        public float SpaceSize => _spaceSize;
        private float _spaceSize = 0f;

        private GameFont _font;

        public bool Outlined = false;
        public bool Bold = false;
        public bool Italic = false;
        public Alignment Alignment = Alignment.Left;

        /// <summary>
        /// When set, layout measures and draws '*' for every character, while StringIndex still
        /// counts positions in the real text.
        /// </summary>
        public bool SecureText;

        /// <summary>
        /// A non-zero value hides glyphs whose unscaled X lies left of it.
        /// </summary>
        public float CropX = 0;

        public bool CombineColor = false;

        /// <summary>
        /// _preformattedText keeps the string as assigned, markup included. _text holds it after
        /// GetColors removes the markup and after any MaxLines truncation.
        /// </summary>
        private string _preformattedText = null;
        private string _text;
        public string Text
        {
            get => _text;
            set
            {
                // Comparing with the raw string rather than _text means reassigning identical
                // markup skips the layout pass.
                if (string.Equals(_preformattedText, value))
                    return;

                _preformattedText = value;
                _text = value;
                TextUpdated();
            }
        }

        /// <summary>
        /// Whole-label rainbow state: over each period of rainbowTime, labelColor fades towards
        /// labelLerpColor, the next entry of Rainbow_Colors.
        /// </summary>
        Color labelColor, labelLerpColor;
        float rainbowTime = 1.0f;
        bool rainbow = false;
        int rainbowIndex = 0;
        bool rainbowGlow = false;

        /// <summary>
        /// Ensures the repeating action that drives currentRainbow starts only once per node,
        /// however many layouts contain rainbow spans.
        /// </summary>
        bool hasRainbowNode = false;

        Color currentRainbow;
        static Color[] Rainbow_Colors = { Color.Red, Color.Magenta, Color.Blue, Color.Turquoise, Color.Green, Color.Yellow };

        BitmapGlyph[] _glyphs = null;

        /// <summary>
        /// For example, with Scale.X 2, assigning 300 stores a ParagraphWidth of 150.
        /// </summary>
        public float ScaledParagraphWidth
        {
            get => ParagraphWidth * Scale.X;
            set
            {
                ParagraphWidth = value / Scale.X;
            }
        }

        private BitmapFont BFont => Font.GetFont();
        public GameFont Font
        {
            get => _font;
            set
            {
                _font = value;
                // Space width is 18% of the line height: a LineHeight of 20 gives 3.6, or 3.96 for
                // the two Jaunt fonts. Setting the font does not re-run layout, so call
                // UpdateLabel afterwards.
                _spaceSize = _font.LineHeight * 0.18f;
                _textureId = GameFont.FontTexture.Id;

                if (_font == GameFont.Jaunt || _font == GameFont.Jaunt32)
                    _spaceSize *= 1.1f;
            }
        }

        public LabelNode() : base()
        {
        }

        /// <summary>
        /// The label fades from labelColor towards labelLerpColor. With randomStart, it begins at a
        /// random pair of adjacent colours and rainbowIndex is set to match, so LateUpdate
        /// continues from there.
        /// </summary>
        public void EnableRainbow(bool randomStart = false, bool rainbowGlow = false)
        {
            labelColor = Rainbow_Colors[0];
            labelLerpColor = Rainbow_Colors[1];
            rainbow = true;
            this.rainbowGlow = rainbowGlow;
            if (randomStart)
            {
                int ind = dRandom.Next(Rainbow_Colors.Length);
                labelColor = Rainbow_Colors[ind];
                labelLerpColor = Rainbow_Colors[(ind + 1) % Rainbow_Colors.Length];
                rainbowIndex = ind;
            }
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            // Alpha is combined with the parent's alpha and passed on, so children fade with the
            // label.
            float combinedAlpha = alpha * Alpha;
            if (Hidden)
                return;

            if (_glyphs == null || _glyphs.Length == 0)
            {
                DrawChildren(renderer, combinedAlpha);
                return;
            }

            // orig is the node's top-left corner relative to its origin point, shifted down by
            // Size.Y because glyph Y values are negative. For example, Size (100,40) with Origin
            // (0.5,0.5) gives orig (-50, 20).
            Vector2 pos = Size * Origin * new Vector2(-1, -1);
            Vector3 orig = new Vector3(pos.X, pos.Y + Size.Y, 0);

            for (int i = 0; i < _glyphs.Length; i++)
            {
                BitmapGlyph t = _glyphs[i];

                if (CropX != 0 && t.Position.X < CropX)
                    continue;

                // Alignment's integer value, halved, scales the line's leftover width. A value of
                // 0 adds nothing, 1 adds half and 2 adds all of it, so a leftover of 32 with value
                // 1 moves the glyph 16 to the right.
                Vector3 line = t.Position + new Vector3(t.LineOffset * ((int)Alignment / 2f), 0, 0);
                Vector2 size = new Vector2(
                    (t.Region.Width * _exactScale.X),
                    (t.Region.Height * _exactScale.Y)
                );
                Color c = t.Rainbow ? currentRainbow : t.Color;
                // Labels under these parent types, or with ForceGameObjectDraw, use the
                // game-object draw call, which also takes the glow colour.
                if (ForceGameObjectDraw ||
                    Parent is GameObjectLayer || Parent is ObjectMessage || Parent is EssenceNode)
                {
                    renderer.DrawGameObject(t.Region.Texture, t.Region.Coords, ExactPosition, Vec2((orig + line) * _exactScale), size, _sin, _cos, c * combinedAlpha, GlowColor * combinedAlpha, false, 0f, -1, -1,
                        sampleState: SampleState
                    );
                }
                else
                {
                    renderer.Draw(t.Region.Texture, t.Region.Coords, ExactPosition, Vec2((orig + line) * _exactScale), size, _sin, _cos, c * combinedAlpha, false, 0f,
                        sampleState: SampleState
                    );
                }
            }

            DrawChildren(renderer, combinedAlpha);
        }

        public void ScaleTo(float height)
        {
            // Makes one line of the current font exactly height tall. For example, a height of 32
            // with a LineHeight of 16 gives a uniform scale of 2.
            float diff = height / (this.Font.LineHeight);
            Scale = new Vector3(diff, diff, diff);
        }

        Vector2 Vec2(Vector3 vec)
        {
            return new Vector2(vec.X, vec.Y);
        }

        /// <summary>
        /// Scans the raw string once, copying every character that is not part of a recognised tag
        /// into a builder. It records a span for each opening tag that gets a matching close, then
        /// replaces _text with the stripped result.
        /// </summary>
        List<ColorDec> GetColors()
        {
            List<ColorDec> colors = new List<ColorDec>();

            if (!AllowFormatting)
                return colors;

            ColorDec? current = null;
            StringBuilder _newTxt = new StringBuilder();
            int trueIndex = 0;
            // trueIndex counts only the characters kept, so span indices line up with _text rather
            // than with the raw string.
            for (int i = 0; i < _preformattedText.Length; i++)
            {
                char c = _preformattedText[i];
                if (c == '<' || (c == '[' && i < _preformattedText.Length - 2))
                {
                    char next = _preformattedText[i + 1];
                    bool applied = false;
                    switch (next)
                    {
                        case 'c':
                            if (i < _preformattedText.Length - 3 && _preformattedText[i + 2] == '#')
                            {
                                string hex = "";
                                for (int j = i + 3; j < _preformattedText.Length; j++)
                                {
                                    char ch = _preformattedText[j];
                                    if (ch == '>' || ch == ']')
                                    {
                                        if (!string.IsNullOrWhiteSpace(hex))
                                        {
                                            // The tag text is RRGGBB order. Its bytes are swapped
                                            // so red lands in the lowest byte, the order the
                                            // packed Color constructor reads. For example, FF8000
                                            // gives r 0xFF, g 0x80, b 0x00. Alpha is then forced
                                            // to 255 because the packed value's top byte is zero.
                                            uint num = Convert.ToUInt32(hex, 16);

                                            uint b = (num & 0xFF),
                                            g = (num >> 8) & 0xFF,
                                            r = (num >> 16) & 0xFF;

                                            num = (b << 16) | (g << 8) | r;

                                            Color col = new Color(num);
                                            col.A = 255;
                                            current = new ColorDec
                                            {
                                                StartIndex = trueIndex,
                                                Color = col
                                            };
                                        }
                                        // Moving i to the closing bracket makes scanning resume
                                        // after the tag. A tag with empty hex is consumed without
                                        // starting a span.
                                        i = j;
                                        break;
                                    }
                                    hex += ch;
                                }
                            }
                            else if (_preformattedText[i + 2] == '/')
                            {
                                // A closing tag ends at the first > or ] or at the last character
                                // of the string. It closes whatever span is open, colour or
                                // rainbow alike. Opening a tag while a span is open overwrites
                                // current, so spans do not nest.
                                for (int j = i + 3; j < _preformattedText.Length; j++)
                                {
                                    char ch = _preformattedText[j];
                                    if (ch == '>' || ch == ']' || j == _preformattedText.Length - 1)
                                    {
                                        if (current != null)
                                        {
                                            ColorDec temp = current.Value;
                                            temp.EndIndex = trueIndex;
                                            colors.Add(temp);
                                            current = null;
                                        }
                                        i = j;
                                        break;
                                    }
                                }
                            }

                            if (!applied)
                                applied = true;
                            break;
                        case 'r':
                            // A rainbow tag starts a span at the next kept character. Its red
                            // Color only applies to non-rainbow drawing, because Rainbow glyphs
                            // take currentRainbow.
                            if (i < _preformattedText.Length - 4 && _preformattedText[i + 2] != '/')
                            {
                                for (int j = i + 2; j < _preformattedText.Length; j++)
                                {
                                    char ch = _preformattedText[j];
                                    if (ch == '>' || ch == ']')
                                    {
                                        current = new ColorDec
                                        {
                                            StartIndex = trueIndex,
                                            Color = Color.Red,
                                            Rainbow = true
                                        };
                                        i = j;
                                        break;
                                    }
                                }
                            }
                            else if (_preformattedText[i + 2] == '/')
                            {
                                for (int j = i + 3; j < _preformattedText.Length; j++)
                                {
                                    char ch = _preformattedText[j];
                                    if (ch == '>' || ch == ']' || j == _preformattedText.Length - 1)
                                    {
                                        if (current != null)
                                        {
                                            ColorDec temp = current.Value;
                                            temp.EndIndex = trueIndex;
                                            colors.Add(temp);
                                            current = null;
                                        }
                                        i = j;
                                        break;
                                    }
                                }
                            }

                            if (!applied)
                                applied = true;
                            break;
                    }

                    // Any c or r tag is dropped from the output. Any other character after < or [
                    // falls through, so the bracket is kept as text.
                    if (applied)
                        continue;
                }
                _newTxt.Append(c);
                trueIndex++;
            }
            // A span still open at the end of the string is never added, so its text keeps the
            // node colour.
            _text = _newTxt.ToString();
            return colors;
        }

        public void UpdateLabel()
        {
            TextUpdated();
        }

        /// <summary>
        /// Rebuilds _glyphs, Lines and Size from _preformattedText. It places characters pen-style
        /// at pos, wraps and truncates, assigns colours, then runs two passes to find the widest
        /// line and each line's leftover width.
        /// </summary>
        private void TextUpdated()
        {
            if (string.IsNullOrEmpty(_preformattedText))
            {
                _glyphs = new BitmapGlyph[0];
                return;
            }


            BitmapFont font = this.BFont;
            int prevKerningCodePoint = 0;
            int colorIndex = 0;
            List<ColorDec> colors;
            // A markup error drops all colouring, for example non-hex digits after c# making
            // Convert.ToUInt32 throw. _text then keeps its previous contents, which after the Text
            // setter is the raw string with its markup.
            try
            {
                colors = GetColors();
            }
            catch
            {
                colors = new List<ColorDec>();
            }

            // The pen starts one line height below zero, and each line break lowers it by another
            // LineHeight.
            Vector3 pos = new Vector3(0, -Font.LineHeight, 0);
            BitmapFontRegion previousCharacterRegion = null;

            List<BitmapGlyph> glyphs = new List<BitmapGlyph>();
            int glyphIndex = 0;
            // lastBlank is the 1-based glyph count at the latest space, which is the space's own
            // glyph. lastBlankEndMarker is the text index after that space. lastBlankAtLine is the
            // value at the most recent wrap, so equality means no space has been seen on the
            // current line.
            int lastBlank = 0;
            int lastBlankEndMarker = 0;
            int lastBlankAtLine = 0;
            int currentLine = 0;
            Lines = 1;
            float paragraphWidth = 0;
            for (int i = 0; i < this._text.Length; i++)
            {
                int n = 0;
                // In SecureText mode a throwaway index is passed, so i is never advanced past a
                // surrogate pair.
                int codepoint = SecureText ? GetUnicodeCodePoint("*", ref n) : GetUnicodeCodePoint(this._text, ref i);

                if (codepoint == '\n')
                {
                    if (AllowNewLineCharacter)
                    {
                        currentLine++;
                        Lines = currentLine + 1;
                        // Reaching MaxLines cuts _text at this character and stops. Later
                        // characters get no glyphs, and the caret queries see the shortened text.
                        if (MaxLines > 0 && currentLine >= MaxLines)
                        {
                            _text = _text.Substring(0, i);
                            break;
                        }
                        pos.X = 0;
                        pos.Y -= Font.LineHeight;
                        previousCharacterRegion = null;
                    }
                    continue;
                }

                if (codepoint == ' ')
                {
                    lastBlank = glyphIndex + 1;
                    lastBlankEndMarker = i + 1;
                }

                // Characters the font lacks get no glyph, no advance and no wrap check.
                BitmapFontRegion characterRegion = font.GetCharacterRegion(codepoint);

                if (characterRegion != null)
                {
                    glyphIndex++;
                    float endPosX = (pos.X + characterRegion.XOffset) + characterRegion.Width;
                    if (ParagraphWidth > 0 && endPosX >= ParagraphWidth)
                    {
                        // Wrapping back to the last space removes that space and every glyph after
                        // it. It then rewinds i so the loop resumes at the character after the
                        // space, now on the new line. For "ab cd" overflowing at d, the ' ' and
                        // 'c' glyphs are removed and layout restarts at 'c'.
                        if (lastBlank != lastBlankAtLine)
                        {
                            currentLine++;
                            Lines = currentLine + 1;
                            if (MaxLines > 0 && currentLine >= MaxLines)
                            {
                                _text = _text.Substring(0, i);
                                break;
                            }
                            pos.X = 0;
                            pos.Y -= Font.LineHeight;
                            previousCharacterRegion = null;
                            lastBlankAtLine = lastBlank;

                            int remPos = glyphs.Count - (lastBlank - 1);
                            glyphs.RemoveRange(lastBlank - 1, remPos);

                            i = lastBlankEndMarker - 1;
                            glyphIndex = lastBlank - 1;
                            continue;
                        }
                        else if (glyphIndex != lastBlankAtLine)
                        {
                            currentLine++;
                            Lines = currentLine + 1;
                            if (MaxLines > 0 && currentLine >= MaxLines)
                            {
                                _text = _text.Substring(0, i);
                                break;
                            }
                            pos.X = 0;
                            pos.Y -= Font.LineHeight;
                            previousCharacterRegion = null;
                            lastBlankAtLine = glyphIndex;
                            lastBlank = glyphIndex;

                            i--;
                            glyphIndex--;
                            continue;
                        }
                    }

                    if (UseKernings && previousCharacterRegion != null)
                    {
                        if (previousCharacterRegion.Kernings.TryGetValue(codepoint, out int amount))
                            pos.X += (float)amount;
                    }

                    Color c = this.Color;
                    bool rain = false;
                    // Spans are walked in order with colorIndex, comparing their stripped-text
                    // indices against i. At most one span is advanced per glyph.
                    if (colorIndex < colors.Count)
                    {
                        ColorDec temp = colors[colorIndex];

                        // The first rainbow span seen starts a forever-repeating 6-second lerp
                        // from red through the listed colours back to red. That lerp writes
                        // currentRainbow, which Draw uses.
                        if (temp.Rainbow && !hasRainbowNode)
                        {
                            hasRainbowNode = true;
                            RunAction(NodeAction.RepeatForever(NodeAction.LerpTo(6f, StepModifier.NONE, Color.Red, new Color[] { Color.Magenta, Color.Blue, Color.Turquoise, Color.Green, Color.Yellow, Color.Red }, (col) =>
                            {
                                currentRainbow = col;
                            })));
                        }

                        if (i >= temp.EndIndex)
                        {
                            colorIndex++;
                            if (colorIndex < colors.Count)
                            {
                                temp = colors[colorIndex];
                                if (i >= temp.StartIndex)
                                {
                                    c = temp.Color;
                                    rain = temp.Rainbow;
                                }
                            }
                        }
                        else if (i >= temp.StartIndex)
                        {
                            c = temp.Color;
                            rain = temp.Rainbow;
                        }
                    }

                    if (CombineColor)
                        c = ColorUtils.CombineColor(c, Color);

                    // Y puts the glyph's top edge at the line's top minus the region's YOffset,
                    // counting down from pos.Y. X adds the region's XOffset to the pen.
                    glyphs.Add(
                        new BitmapGlyph
                        {
                            Character = codepoint,
                            Region = characterRegion,
                            Position = new Vector3(
                                pos.X + characterRegion.XOffset,
                                pos.Y + (Font.LineHeight - characterRegion.Height) - characterRegion.YOffset,
                                0
                            ),
                            Color = c,
                            Line = currentLine,
                            StringIndex = i,
                            Rainbow = rain
                        }
                    );

                    // For the two Jaunt fonts, every glyph advances one extra unit beyond
                    // XAdvance.
                    if (Font == GameFont.Jaunt || Font == GameFont.Jaunt32)
                    {
                        font.LetterSpacing = 1;
                    }

                    pos.X += characterRegion.XAdvance + font.LetterSpacing;

                    previousCharacterRegion = characterRegion;
                }
            }

            // paragraphWidth becomes the rightmost glyph edge over all lines, which the alignment
            // offsets and Size both use.
            for (int i = 0; i < glyphs.Count; i++)
            {
                BitmapGlyph g = glyphs[i];
                float val = g.Position.X + g.Region.Width;
                if (val > paragraphWidth)
                    paragraphWidth = val;
            }

            // A drop in X between consecutive glyphs marks a new line. The finished line's glyphs
            // get paragraphWidth minus that line's right edge. For example, paragraphWidth 100 and
            // a last glyph at X 60 with XOffset 2 and Width 10 gives 100 - (60 - 2 + 10) = 32.
            int lastOffset = 0;
            int currentLength = Int32.MinValue;
            for (int i = 0; i < glyphs.Count; i++)
            {
                BitmapGlyph c = glyphs[i];
                if (c.Position.X < currentLength)
                {
                    BitmapGlyph last = glyphs[i - 1];
                    int val = (int)paragraphWidth - (currentLength - last.Region.XOffset + last.Region.Width);
                    for (int ii = i - 1; ii >= lastOffset; ii--)
                    {
                        BitmapGlyph g = glyphs[ii];
                        g.LineOffset = val;
                        glyphs[ii] = g;
                    }
                    lastOffset = i;
                }
                currentLength = (int)c.Position.X;
            }

            // The last line has no following drop in X, so its offset is set here from the final
            // glyph.
            if (glyphs.Count > 0)
            {
                int ii = glyphs.Count - 1;
                BitmapGlyph last = glyphs[ii];
                int val = (int)paragraphWidth - (currentLength - last.Region.XOffset + last.Region.Width);
                for (int jj = ii; jj >= lastOffset; jj--)
                {
                    BitmapGlyph g = glyphs[jj];
                    g.LineOffset = val;
                    glyphs[jj] = g;
                }
            }

            // Height follows the line count. Three lines at LineHeight 20 leave pos.Y at -60, so
            // Size.Y is 60, and never less than one line.
            Size = new Vector2(paragraphWidth, Math.Max(-pos.Y, Font.LineHeight));
            _glyphs = glyphs.ToArray();
        }

        /// <summary>
        /// Combines a surrogate pair into one code point and leaves index on the low surrogate, so
        /// the caller's loop increment skips it. A lone high surrogate at the end is returned as it
        /// stands.
        /// </summary>
        static int GetUnicodeCodePoint(string text, ref int index)
        {
            if (Char.IsHighSurrogate(text[index]))
            {
                index++;
                if (index < text.Length)
                    return Char.ConvertToUtf32(text[index - 1], text[index]);
                index--;
            }
            return text[index];
        }

        /// <summary>
        /// Returns the unscaled left edge and line top of the glyph whose StringIndex is at or
        /// before index and before the next glyph's. Indices past the last glyph map to that last
        /// glyph. Alignment offsets are not added.
        /// </summary>
        public Vector2 PositionOfIndex(int index)
        {
            Vector2 offset = new Vector2(0, 0);
            int lineOffset = 0;

            if (index >= 0 && _glyphs != null && _glyphs.Length != 0)
            {
                for (int i = 0; i < _glyphs.Length; i++)
                {
                    BitmapGlyph g = _glyphs[i];
                    lineOffset = g.LineOffset;
                    if (i + 1 == _glyphs.Length)
                    {
                        return new Vector2(g.Position.X, (-g.Line * Font.LineHeight));
                    }
                    else
                    {
                        BitmapGlyph gg = _glyphs[i + 1];
                        if (index >= g.StringIndex && index < gg.StringIndex)
                        {
                            return new Vector2(g.Position.X, (-g.Line * Font.LineHeight));
                        }
                    }
                }
            }

            // This is reached only for a negative index or with no glyphs. There lineOffset and
            // offset are both 0, so the result is the node's top-left relative to its origin.
            Vector2 pos = Size * Origin * new Vector2(-1, -1);
            return new Vector2(pos.X, pos.Y + Size.Y) + offset + new Vector2(lineOffset * ((int)Alignment / 2f), 0);
        }

        public bool CanDisplayCharacter(char character)
        {
            return BFont.GetCharacterRegion(character) != null;
        }

        /// <summary>
        /// Like PositionOfIndex but returns the glyph's right edge. Its width is adjusted by
        /// Scale.X, except for the last glyph, which uses its full width.
        /// </summary>
        public Vector2 PositionOfIndexWidth(int index)
        {
            Vector2 offset = new Vector2(0, 0);
            int lineOffset = 0;

            if (index >= 0 && _glyphs != null && _glyphs.Length != 0)
            {
                for (int i = 0; i < _glyphs.Length; i++)
                {
                    BitmapGlyph g = _glyphs[i];
                    lineOffset = g.LineOffset;
                    if (i + 1 == _glyphs.Length)
                    {
                        return new Vector2((g.Position.X + g.Region.Width), ((-g.Line * Font.LineHeight)));
                    }
                    else
                    {
                        BitmapGlyph gg = _glyphs[i + 1];
                        if (index >= g.StringIndex && index < gg.StringIndex)
                        {
                            // The width is divided by scales above 1 and multiplied by the rest. A
                            // width of 10 becomes 5 both at scale 2 and at scale 0.5.
                            float scaleX = Scale.X;
                            if (scaleX > 1)
                            {
                                return new Vector2((g.Position.X + (g.Region.Width) / scaleX), ((-g.Line * Font.LineHeight)));
                            }
                            else
                            {
                                return new Vector2((g.Position.X + (g.Region.Width) * scaleX), ((-g.Line * Font.LineHeight)));
                            }
                        }
                    }
                }
            }

            Vector2 pos = Size * Origin * new Vector2(-1, -1);
            return new Vector2(pos.X, pos.Y + Size.Y) + offset + new Vector2(lineOffset * ((int)Alignment / 2f), 0);
        }

        /// <summary>
        /// Maps a point to a caret index. The line comes from Y, and the column is found by
        /// comparing X against glyph midpoints. The result ranges from a glyph's StringIndex to one
        /// past it, or _text.Length when the line has no glyphs.
        /// </summary>
        public int IndexOf(Vector3 pos)
        {
            int line = MathHelper.Max(0, MathHelper.Min(Lines - 1, (int)(pos.Y / Font.LineHeight)));
            bool startOfLine = true;

            for (int i = 0; i < _glyphs.Length; i++)
            {
                BitmapGlyph g = _glyphs[i];
                if (g.Line == line)
                {
                    if (startOfLine && pos.X < g.Position.X)
                    {
                        return g.StringIndex;
                    }
                    else if (i == _glyphs.Length - 1)
                    {
                        return g.StringIndex + 1;
                    }
                    else if (i == 0 && pos.X / Scale.X <= g.Position.X + (g.Region.Width * 0.5f))
                    {
                        return g.StringIndex;
                    }

                    // The next glyph on the same line bounds this glyph's half-way zone. A next
                    // glyph on another line means this one ends the line, so the caret goes after
                    // it.
                    BitmapGlyph gg = _glyphs[i + 1];
                    if (gg.Line == line)
                    {
                        if (pos.X / Scale.X >= g.Position.X + (g.Region.Width * 0.5f) && pos.X / Scale.X < gg.Position.X + (g.Region.Width * 0.5f))
                        {
                            return g.StringIndex + 1;
                        }
                    }
                    else
                    {
                        return g.StringIndex + 1;
                    }

                    startOfLine = false;
                }
            }

            return _text.Length;
        }

        /// <summary>
        /// Runs after the base update. In rainbow mode it steps to the next colour pair each time
        /// rainbowTime runs out, then sets the node's Color, and optionally GlowColor, to a blend
        /// within the current pair.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // The countdown also runs while rainbow is off. If it has passed zero, the first
            // update after EnableRainbow steps straight to the next pair.
            rainbowTime -= time.ElapsedSec;
            if (rainbow)
            {
                if (rainbowTime <= 0)
                {
                    rainbowTime = 0.99f;
                    rainbowIndex++;
                    if (rainbowIndex == Rainbow_Colors.Length)
                        rainbowIndex = 0;
                    labelColor = Rainbow_Colors[rainbowIndex];
                    if (rainbowIndex + 1 == Rainbow_Colors.Length)
                        labelLerpColor = Rainbow_Colors[0];
                    else
                        labelLerpColor = Rainbow_Colors[rainbowIndex + 1];
                }

                Color newValue;
                // The blend weight grows as the period runs down. With rainbowTime 0.99 it is 0.01
                // and near 0 it approaches 1, so each colour fades fully into the next in about a
                // second.
                float differ = Math.Abs(rainbowTime % 1f);
                if (rainbow)
                {
                    newValue = LerpColor(labelColor, labelLerpColor, 1f - differ);
                }
                else
                {
                    if (differ > 0.5f)
                        newValue = LerpColor(labelColor, labelLerpColor, (differ - 0.5f) * 2);
                    else
                        newValue = LerpColor(labelLerpColor, labelColor, (differ) * 2);
                }
                Color = newValue;
                if (rainbowGlow)
                {
                    // The glow follows the current colour, darkened by 0.3.
                    GlowColor = ColorUtils.DarkenColor(newValue, 0.3f);
                }
            }
        }
    }
}
