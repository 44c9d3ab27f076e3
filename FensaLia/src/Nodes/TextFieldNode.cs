/*
 * A nine-slice text box: a child layer holds a label showing either the typed text or the
 * placeholder, plus a thin sprite as the caret. Every change goes through the Text setter, which
 * picks colour and masking, scrolls an overflowing single line left and repositions the caret.
 * CharInput, pasting in Update and TextUpdated feed it and raise OnValueChanged only when the text
 * changed. While focused, Update blinks the caret and moves it with the arrow keys; touches move
 * it to the touched character.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System;
using System.Linq;

namespace FensaLia.Nodes
{
    public class TextFieldNode : Sprite9SliceNode, IFocusable
    {
        /// <summary>
        /// Zero accepts every character the label can display; otherwise a character must be in a
        /// set whose flag bits are all present.
        /// </summary>
        public TextInputFlags InputFlags;
        /// <summary>
        /// Zero or less means no length limit.
        /// </summary>
        public int MaxLength;
        public Action OnEnter;
        /// <summary>
        /// Raised with the new text only when an edit really changes it.
        /// </summary>
        public Action<string> OnValueChanged;

        private float _caretBlinkTime = Caret_Blink_Time;
        private readonly ItemObject _caret;
        private readonly LabelNode _label;
        private readonly float _lineHeight;
        private readonly bool _multiline;
        private Color _placeholderColor = Color.LightGray;
        /// <summary>
        /// Text as the label kept it after assignment; empty means the placeholder is showing.
        /// </summary>
        private string _text = "";
        private Color _textColor = Color.White;
        private const float Caret_Blink_Time = 0.4f;
        private static readonly char[] _numeric = "0123456789".ToCharArray();
        private static readonly char[] _letters = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
        private bool _focused;
        private string _placeholder;
        private bool _secureText;

        /// <summary>
        /// coords is the whole sprite and centerRect its stretchable middle, so insets come from
        /// their difference: sprite width 20 with the centre at x 6, width 8, leaves a right inset
        /// of 6, and a 200-wide multiline field wraps at 200 − 6 − 6 = 188.
        /// </summary>
        public TextFieldNode(GameTexture texture, Rectangle coords, Rectangle centerRect, Vector2 size, float lineHeight, bool multiline = false) : base(texture, coords, centerRect)
        {
            Size = size;
            _multiline = multiline;
            _lineHeight = lineHeight;
            var layer = new GameObjectLayer();
            layer.ParentAnchor = new Vector2(0, 1);
            layer.Position = new Vector3(centerRect.X, -centerRect.Y, 0);
            layer.SortFunction = SortFunction.AddOrder;
            AddChild(layer);
            _label = new LabelNode();
            _label.Font = GameFont.Jaunt32;
            _label.SampleState = SampleStates.Point;
            _label.ScaleTo(lineHeight);
            _label.Origin = new Vector2(0, 1);
            if (multiline)
            {
                _label.ScaledParagraphWidth = size.X - centerRect.X - (coords.Width - centerRect.X - centerRect.Width);
            }
            _label.Color = _placeholderColor;
            _caret = new ItemObject(TextureManager.LocalSprites.CreateSquareSprite());
            _caret.Size = new Vector2(2, lineHeight - 4);
            _caret.Origin = new Vector2(0, 1);
            _caret.Color = Color.White;
            _caret.Hidden = true;
            layer.AddChild(_label);
            layer.AddChild(_caret);
            Touchable = true;
            TouchColorShift = true;
            // Lines fitting the inner height: height 100 with insets 6 and 6 and line height 20
            // gives (int)(88 / 20) = 4; at least one is kept.
            int numLines = (int)((size.Y - CenterRect.Y - (coords.Height - CenterRect.Y - centerRect.Height)) / lineHeight);
            _label.MaxLines = Math.Max(1, numLines);
            if (!_multiline)
            {
                // Centres the single line in the inner height, taking the bottom inset as equal to
                // the top: height 40, inset 6 and line height 20 give (20 − 28) / 2 − 4 = −8.
                float totalVFill = size.Y - centerRect.Y * 2;
                _label.Position.Y = (lineHeight - totalVFill) / 2 - 4;
            }
        }

        /// <summary>
        /// 0 for empty or whitespace text and for anything int.TryParse rejects, such as letters or
        /// a value past the int range.
        /// </summary>
        public int NumericValue
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_text))
                    return 0;
                if (!int.TryParse(_text, out int val))
                    return 0;
                return val;
            }
        }

        public bool AllowFormatting
        {
            get => _label.AllowFormatting;
            set => _label.AllowFormatting = value;
        }

        /// <summary>
        /// Shown only while the text is empty; set while text exists, it is just stored.
        /// </summary>
        public string Placeholder
        {
            get => _placeholder;
            set
            {
                _placeholder = value;
                if (string.IsNullOrEmpty(_text))
                {
                    _label.Text = value;
                }
            }
        }

        /// <summary>
        /// Each colour reaches the label only while its own state is showing; otherwise the Text
        /// setter applies it on the next switch.
        /// </summary>
        public Color TextColor
        {
            get => _textColor;
            set
            {
                _textColor = value;
                if (!string.IsNullOrEmpty(_text))
                    _label.Color = value;
            }
        }

        public Color PlaceholderColor
        {
            get => _placeholderColor;
            set
            {
                _placeholderColor = value;
                if (string.IsNullOrEmpty(_text))
                    _label.Color = value;
            }
        }

        public Color CaretColor
        {
            get => _caret.Color;
            set => _caret.Color = value;
        }

        /// <summary>
        /// Masking reaches the label only for real text; the Text setter turns it off for the
        /// placeholder.
        /// </summary>
        public bool SecureText
        {
            get => _secureText;
            set
            {
                _secureText = value;
                if (!string.IsNullOrEmpty(_text))
                    _label.SecureText = value;
            }
        }

        /// <summary>
        /// Between characters, 0 to Text.Length; setting it directly moves the caret sprite only at
        /// the next UpdateCaretPosition, which Update runs every frame.
        /// </summary>
        public int CaretIndex { get; set; }


        public Vector3 ExactPosition => base.ExactPosition;

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                if (string.IsNullOrEmpty(value))
                {
                    _label.Color = _placeholderColor;
                    _label.SecureText = false;
                    _label.Text = _placeholder;
                    _label.Position.X = 5;
                    _label.CropX = 0;
                    UpdateCaretPosition();
                    return;
                }
                else
                {
                    _label.Color = _textColor;
                    _label.SecureText = _secureText;
                    _label.Text = value;
                    // Reread from the label so the stored text matches what the label holds.
                    _text = _label.Text;
                    float rightPadding = SpriteData.Coords.Width - CenterRect.X - CenterRect.Width;
                    float visibleWidth = Size.X - CenterRect.X - rightPadding;
                    float textWidth = (_label.Size.X * _label.Scale.X);
                    // An overflowing single line is shifted left by its excess and cropped by it
                    // in unscaled label units, keeping the end visible: visible 150, text 190 wide
                    // at scale 0.5 gives X −40 and CropX 80.
                    if (!_multiline && textWidth > visibleWidth)
                    {
                        _label.Position.X = visibleWidth - textWidth;
                        _label.CropX = -_label.Position.X / _label.Scale.X;
                    }
                    else
                    {
                        _label.Position.X = 5;
                        _label.CropX = 0;
                    }
                }
                UpdateCaretPosition();
            }
        }

        /// <summary>
        /// Gaining focus shows the caret at the end of the text; losing it hides the caret.
        /// </summary>
        public bool Focused
        {
            get => _focused;
            set
            {
                _focused = value;
                if (!value)
                {
                    _caret.Hidden = true;
                    return;
                }
                _caret.Hidden = false;
                CaretIndex = _text.Length;
                UpdateCaretPosition();
            }
        }


        /// <summary>
        /// Replaces the whole text, raising OnValueChanged only on change and moving the caret to
        /// the end.
        /// </summary>
        public void TextUpdated(string text)
        {
            var oldText = Text;
            Text = text;
            if (Text != oldText)
                OnValueChanged?.Invoke(Text);
            CaretIndex = Text.Length;
            UpdateCaretPosition();
        }

        /// <summary>
        /// Backspace removes the character before the caret and steps back, Delete removes the one
        /// at the caret, and any other displayable character is inserted at the caret if allowed
        /// and the field isn't full.
        /// </summary>
        public void CharInput(Keys key, char character)
        {
            var oldText = Text;
            if (key == Keys.Back)
            {
                if (!string.IsNullOrEmpty(_text) && CaretIndex > 0)
                {
                    var first = _text.Substring(0, CaretIndex - 1);
                    var last = _text.Substring(CaretIndex);
                    Text = first + last;
                    CaretIndex--;
                    // Text is reread from the label, so the caret is clamped to the stored length.
                    if (CaretIndex > _text.Length)
                    {
                        CaretIndex = _text.Length;
                    }
                }
            }
            else if (key == Keys.Delete)
            {
                if (!string.IsNullOrEmpty(_text) && CaretIndex != _text.Length)
                {
                    var first = _text.Substring(0, CaretIndex);
                    var last = _text.Substring(CaretIndex + 1);
                    Text = first + last;
                }
            }
            else if (_label.CanDisplayCharacter(character))
            {
                if (CharacterAllowed(character))
                {
                    // A full field drops the character silently: with MaxLength 5 and five
                    // characters nothing is inserted.
                    if (MaxLength > 0 && _text.Length >= MaxLength)
                        return;
                    Text = _text.Insert(CaretIndex, character.ToString());
                    CaretIndex++;
                    if (CaretIndex > _text.Length)
                    {
                        CaretIndex = _text.Length;
                    }
                }
            }
            // Compares with the text before the key, so keys that change nothing raise no event.
            if (Text != oldText)
                OnValueChanged?.Invoke(Text);
            UpdateCaretPosition();
        }

        public void Enter()
        {
            OnEnter?.Invoke();
        }

        public bool Secure { get; set; }

        public void SetGlowColor(Color color)
        {
            _label.GlowColor = color;
        }

        /// <summary>
        /// Re-applies the line-height scale after the font changes; SetBold and SetOutlined do the
        /// same.
        /// </summary>
        public void SetFont(GameFont font)
        {
            _label.Font = font;
            _label.ScaleTo(_lineHeight);
        }

        public void SetBold(bool bold)
        {
            _label.Bold = bold;
            _label.ScaleTo(_lineHeight);
        }

        public void SetOutlined(bool outlined)
        {
            _label.Outlined = outlined;
            _label.ScaleTo(_lineHeight);
        }

        public void SetCaretPosition(int index)
        {
            CaretIndex = index;
            UpdateCaretPosition();
        }

        /// <summary>
        /// A focused field hands focus back to the scene it is leaving.
        /// </summary>
        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            if (Focused)
                scene.Unfocus();
        }

        /// <summary>
        /// Needs all bits of a flag: with Numbers only, '7' passes and 'a' fails; letters match
        /// regardless of case.
        /// </summary>
        private bool CharacterAllowed(char character)
        {
            if (InputFlags == 0)
                return true;
            bool numeric = (InputFlags & TextInputFlags.Numbers) == TextInputFlags.Numbers;
            bool letter = (InputFlags & TextInputFlags.Letters) == TextInputFlags.Letters;
            if (letter && _letters.Contains(char.ToLower(character)))
                return true;
            if (numeric && _numeric.Contains(character))
                return true;
            return false;
        }

        /// <summary>
        /// Empty label text forces index 0. At or past the end the caret uses PositionOfIndexWidth
        /// shifted 3 left, inside the text PositionOfIndex shifted 3 right; offsets are scaled by
        /// the label's scale, then the label's position is added so the caret follows scrolled
        /// text.
        /// </summary>
        private void UpdateCaretPosition()
        {
            if (string.IsNullOrEmpty(_label.Text))
                CaretIndex = 0;
            if (CaretIndex == 0)
            {
                _caret.Position = new Vector3(0, 2, 0);
            }
            else
            {
                if (CaretIndex >= _text.Length)
                {
                    var delta = _label.PositionOfIndexWidth(CaretIndex);
                    _caret.Position = new Vector3(delta.X - 3, delta.Y + 2, 0) * _label.Scale;
                }
                else
                {
                    var delta = _label.PositionOfIndex(CaretIndex);
                    _caret.Position = new Vector3(delta.X + 3, delta.Y + 2, 0) * _label.Scale;
                }
            }
            _caret.Position.X += _label.Position.X;
            _caret.Position.Y += _label.Position.Y;
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
            if (_label.Text == Placeholder)
            {
                // The placeholder is drawn at the line height divided by 1.75, e.g. 25 gives about
                // 14.3; real text gets the full line height.
                _label.ScaleTo(_lineHeight / 1.75f);
                UpdateCaretPosition();
            }
            else
            {
                _label.ScaleTo(_lineHeight);
                UpdateCaretPosition();
            }
            if (_focused)
            {
                // The caret toggles after each 0.4 seconds of focused time.
                _caretBlinkTime -= time.ElapsedSec;
                if (_caretBlinkTime <= 0)
                {
                    _caretBlinkTime = Caret_Blink_Time;
                    _caret.Hidden = !_caret.Hidden;
                }
                var left = Scene.GetKeyDown(Keys.Left);
                var right = Scene.GetKeyDown(Keys.Right);
                var ctrlHeld = Scene.GetKeyHeld(Keys.LeftControl) || Scene.GetKeyHeld(Keys.RightControl);
                var vPressed = Scene.GetKeyDown(Keys.V);
                if (ctrlHeld && vPressed)
                {
                    // Pastes at the end of the text, not at the caret.
                    var clipboard = DarzaWindow.Broker.GetClipboard();
                    // Tabs are turned into spaces, then the pasted text is filtered and limited
                    // like typed input.
                    var pasted = new string(clipboard.Replace("\t", " ").Where(CharacterAllowed).ToArray());
                    // Example: MaxLength 10, 8 characters typed and 5 pasted keep 2; Math.Max
                    // covers text already over the limit.
                    if (MaxLength > 0 && Text.Length + pasted.Length > MaxLength)
                        pasted = pasted.Substring(0, Math.Max(0, MaxLength - Text.Length));
                    _label.Text = Text + pasted;
                    if (!string.IsNullOrEmpty(_label.Text))
                        _label.ScaleTo(_lineHeight);
                    // The filtered text is committed.
                    TextUpdated(Text + pasted);
                }
                if (left)
                {
                    // Arrow keys move the caret one place, stopping at 0 and at the text length.
                    if (CaretIndex > 0)
                    {
                        CaretIndex--;
                        UpdateCaretPosition();
                    }
                }
                if (right)
                {
                    if (CaretIndex < _text.Length)
                    {
                        CaretIndex++;
                        UpdateCaretPosition();
                    }
                }
            }
        }

        public override void TouchBegan(Microsoft.Xna.Framework.Input.Touch.TouchLocation touch)
        {
            base.TouchBegan(touch);
            // Only a focused field with text places the caret: the touch is converted into label
            // space and turned into an index by the label's IndexOf.
            if (_focused && !string.IsNullOrEmpty(_text))
            {
                var floatRectPosition = touch.Position;
                CaretIndex = _label.IndexOf(_label.FromSceneSelf(new Vector3(floatRectPosition.X, floatRectPosition.Y, 0)));
                UpdateCaretPosition();
            }
        }

        public static TextFieldNode CreateOption(float width, float height, object value, TextInputFlags flags = TextInputFlags.All)
        {
            // Box 1.6 times height with a line height 1.1 times it; the value goes in through
            // Text, so the input flags don't filter it.
            var tf = TextureManager.LocalSprites.CreateTextField(new Vector2(width, height * 1.6f), height * 1.1f, false);
            tf.Text = value.ToString();
            tf.InputFlags = flags;
            return tf;
        }

        public static TextFieldNode CreateOption(float width, float height, float textSize, object value, TextInputFlags flags = TextInputFlags.All)
        {
            var tf = TextureManager.LocalSprites.CreateTextField(new Vector2(width, height), textSize, false);
            tf.Text = value.ToString();
            tf.InputFlags = flags;
            return tf;
        }

        public static Darza.MapMaker.Dungeon.MapMakerMenu.EnumOption<T> CreateEnumOption<T>(Type enumType, T value, float height) where T : Enum
        {
            return new Darza.MapMaker.Dungeon.MapMakerMenu.EnumOption<T>(enumType, value, height * 1.6f);
        }
    }
}
