/*
 * Renders a block of word-wrapped bitmap-font text. Setting text, textSize or paragraphWidth
 * re-runs calculateSize, which breaks the text into lines no wider than paragraphWidth and
 * hyphenates words too wide to fit. It stores those lines in _texts along with the block's size.
 * draw places each line according to hAlign and vAlign, and contains hit-tests the same aligned
 * box. Text scale is tied to textSize, with 40 being the size that draws the font at scale 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MonoGame.Extended.BitmapFonts;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Engine.Nodes
{
	public class ParagraphNode : Node
	{
		public VerticalAlignment vAlign = VerticalAlignment.Center;
		public HorizontalAlignment hAlign = HorizontalAlignment.Center;

		string _text = "";
		float _textSize = 40;
		float _paragraphWidth = 300;
		bool _bold;
		bool _outlined;

		public string text
		{ 
			get { return _text; }
            set { _text = value; calculateSize(); }
		}
		public float textSize
		{
			get { return _textSize; }
            set { _textSize = value; calculateSize(); }
		}
		public float paragraphWidth
		{
            get { return _paragraphWidth; }
            set { _paragraphWidth = value; calculateSize(); }
		}
		public bool bold
		{
			get { return _bold; }
			// Swapping the font here does not re-run calculateSize, so size and line breaks
			// reflect whatever font was current at the last text, size or width change.
			set { _bold = value; font = MainGame.font(outlined, bold); }
		}
		public bool outlined
		{
			get { return _outlined; }
			set { _outlined = value; font = MainGame.font(outlined, bold); }
		}

		public BitmapFont font;

		public bool allowNextLineCharacter = true;

		public ParagraphNode()
		{
			font = MainGame.font(outlined, bold);
		}

		public string[] _texts = new string[]{""};

		public Vector2 size = Vector2.One;
		/// <summary>
		/// Measures at the text scale textSize/40, so widths are in the same units as
		/// paragraphWidth.
		/// </summary>
		Vector2 measure(string text)
		{
			return (Vector2)font.MeasureString(text) * scale;
		}

		public void calculateSize()
		{
            // Newlines become a standalone "|" token that acts as a line-break marker when
            // allowNextLineCharacter is set; runs of spaces yield empty words, which are removed.
            List<string> words = text.Replace("\n", " | ").Split(' ').ToList();
            for(int i = 0; i < words.Count; i++)
            {
                if(words[i] == "")
                {
                    words.RemoveAt(i);
                    i--;
                }
            }
			List<string> lines = new List<string>();
            string currentLine = "";
            while(words.Count > 0)
            {
                string word = words[0];
                words.RemoveAt(0);
                if(word == "") continue;

                // The candidate is measured with a leading space even when the line is empty, so
                // the first word on a line must fit with one space to spare.
                if(measure(currentLine + " " + word).X <= paragraphWidth && (word != "|" || !allowNextLineCharacter))
                    currentLine += (currentLine == "" ? "" : " ") + word;
				else
                {
                    // A break token closes the current line and also adds an empty line, so "a\nb"
                    // becomes the three lines "a", "", "b".
                    if(word == "|" && allowNextLineCharacter)
                    {
                        lines.Add(currentLine);
                        lines.Add("");
                        currentLine = "";
                    }
                    else
                    {
	                    if(currentLine != "")
	                        lines.Add(currentLine);
	                    currentLine = word;

	                    // A single word wider than the paragraph is split: the prefix shrinks
	                    // until it fits (or reaches one character), then loses one more character
	                    // to make room for the hyphen. The remainder goes back to the front of the
	                    // queue. For example, if "abcde" fits but "abcdef" does not, "abcd-"
	                    // becomes a line and the rest is re-queued.
	                    if(measure(word).X > paragraphWidth)
	                    {
		                    int splitIndex = currentLine.Length;
		                    string lineEnd = currentLine;
		                    while(splitIndex > 1 && measure(lineEnd).X > paragraphWidth)
		                    {
			                    splitIndex--;
			                    lineEnd = currentLine.Substring(0, splitIndex);
		                    }
		                    splitIndex = Math.Max(1, splitIndex - 1);
		                    words.Insert(0, currentLine.Substring(splitIndex));
		                    lines.Add(currentLine.Substring(0, splitIndex) + "-");
		                    currentLine = "";
	                    }
	                }
                }
            }
            if(currentLine != "")
                lines.Add(currentLine);
            if(lines.Count == 0)
                lines.Add("");
            _texts = lines.ToArray();

            float width = 1;
            for(int i = 0; i < lines.Count; i++)
            {
                float nextWidth = measure(lines[i]).X;
                if(nextWidth > width)
                    width = nextWidth;
            }

			// Width is the widest line, at least 1; height allows 1.2 × textSize per line.
			size = new Vector2(width, textSize * 1.2f * _texts.Length);
		}
        /// <summary>
        /// Hides Node.scale rather than overriding it, so base Node code such as child drawing and
        /// touch lookup still uses Node's own scale. Setting it changes textSize from the X
        /// component only.
        /// </summary>
        public new Vector2 scale
        {
            get { return new Vector2(textSize / 40); }
            set
            {
                textSize = 40 * value.X;
                calculateSize();
            }
        }

        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
        {
			if(hidden)
				return;

			Vector2 origin = Vector2.Zero;
			origin.Y = vAlign == VerticalAlignment.Top ? 0 : 
			vAlign == VerticalAlignment.Center ? size.Y / 2 : size.Y;

			for(int i = 0; i < _texts.Length; i++)
			{
				var str = _texts[i];
				float w = font.MeasureString(str).Width * scale.X;
                float h = textSize * 1.2f;
				// Left keeps the line at position, Center shifts it left by half its width, and
				// Right shifts it left by its full width.
				float posX = -(hAlign == HorizontalAlignment.Left ? 0 : 
				hAlign == HorizontalAlignment.Center ? -w / 2 : -w);
				// Lines stack downward h apart; with Top alignment, line i starts i × h below
				// position, while Center and Bottom first lift the block using size.Y.
				float posY = vAlign == VerticalAlignment.Top ? -i * h : 
				vAlign == VerticalAlignment.Center ? 
				-i * h + origin.Y + h / 2 : 
				-i * h + origin.Y + h;


				spriteBatch.DrawString(font, str, currentPosition + rotatePos(currentRotation, (position - new Vector2(posX, posY)) * currentScale), color * (currentAlpha * alpha), currentRotation + rotation, Vector2.Zero, currentScale * scale, SpriteEffects.None, 0);
			}
            base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
        }

        /// <summary>
        /// Tests an axis-aligned box of size, shifted by the alignment, against a point in the
        /// parent's coordinates; edges are excluded and rotation is ignored.
        /// </summary>
        public override bool contains(Vector2 point)
        {
            float xOffset = hAlign == HorizontalAlignment.Left ? 0 :
               hAlign == HorizontalAlignment.Center ? size.X / 2 : size.X;
            float yOffset = vAlign == VerticalAlignment.Top ? 0 :
                vAlign == VerticalAlignment.Center ? size.Y / 2 : size.Y;

            if(point.X > position.X - xOffset && point.X < position.X - xOffset + size.X &&
               point.Y > position.Y - yOffset && point.Y < position.Y - yOffset + size.Y)
                return true;
            return false;
        }

	}
}
