/*
 * Base panel for map-maker menus: a nine-slice background on which subclasses build forms from
 * rows of a label plus a control. Each Create helper adds a white outlined label pinned by its
 * top-left corner at the given offsets. It then places the control 0.35 × height to the label's
 * right, centres it vertically on the label, and returns it so the caller can read its value
 * later. BoolOption and EnumOption are the two touch controls a row can hold besides a text field.
 */
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using FensaLia.Data;

namespace FensaLia.Darza.MapMaker.Dungeon
{
    public abstract class MapMakerMenu : Sprite9SliceNode
    {
        public MapMakerMenu(GameTexture texture, Rectangle coords, Rectangle centerRect) : base(texture, coords, centerRect)
        {

        }

        /// <summary>
        /// height sets the label's scale and, multiplied, the control's size; xOffset and yOffset
        /// place the label from the panel's top-left corner, with negative y going down.
        /// </summary>
        protected TextFieldNode CreateOption(string labelText, float width, float height, float xOffset, float yOffset, object value, TextInputFlags flags = TextInputFlags.All)
        {
            var label = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Text = labelText
            };
            label.ScaleTo(height);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Position = new Vector3(xOffset, yOffset, 0);
            label.Color = Color.White;
            AddChild(label);

            // The box is 1.6 × height tall with text at 1.1 × height, so for height 20 it is 32
            // high beside a label scaled to 20.
            var inputBox = TextureManager.LocalSprites.CreateTextField(new Vector2(width, height * 1.6f), height * 1.1f, false);
            inputBox.ParentAnchor = new Vector2(0, 1);
            inputBox.Origin = new Vector2(0, 1);
            inputBox.Position = new Vector3(label.Position.X + label.ScaledSize.X + height * 0.35f, yOffset, 0);
            // value is shown through ToString, so a null value throws here.
            inputBox.Text = value.ToString();
            inputBox.InputFlags = flags;
            inputBox.SetGlowColor(Color.Transparent);
            AddChild(inputBox);

            // Raises the box by half the height difference, e.g. (32 - 20) / 2 = 6, so its middle
            // lines up with the label's middle; this runs last because it reads both nodes' final
            // ScaledSize.
            inputBox.Position.Y += inputBox.ScaledSize.Y / 2 - label.ScaledSize.Y / 2;

            return inputBox;
        }

        protected BoolOption CreateBoolOption(string labelText, bool value, float height, float xOffset, float yOffset)
        {
            var label = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Text = labelText
            };
            label.ScaleTo(height);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Position = new Vector3(xOffset, yOffset, 0);
            label.Color = Color.White;
            AddChild(label);

            // The box is a 1.2 × height square, smaller than the 1.6 × height text and enum
            // controls.
            var option = new BoolOption(value, height * 1.2f);
            option.ParentAnchor = new Vector2(0, 1);
            option.Origin = new Vector2(0, 1);
            option.Position = new Vector3(label.Position.X + label.ScaledSize.X + height * 0.35f, yOffset, 0);
            AddChild(option);

            option.Position.Y += option.ScaledSize.Y / 2 - label.ScaledSize.Y / 2;

            return option;
        }

        protected EnumOption<T> CreateEnumOption<T>(string labelText, Type enumType, T value, float height, float xOffset, float yOffset)
        {
            var label = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
                Text = labelText
            };
            label.ScaleTo(height);
            label.ParentAnchor = new Vector2(0, 1);
            label.Origin = new Vector2(0, 1);
            label.Position = new Vector3(xOffset, yOffset, 0);
            label.Color = Color.White;
            AddChild(label);

            // Starts as a 1.6 × height square; EnumOption then widens itself to fit its text once
            // its Value is set.
            var option = new EnumOption<T>(enumType, value, height * 1.6f);
            option.ParentAnchor = new Vector2(0, 1);
            option.Origin = new Vector2(0, 1);
            option.Position = new Vector3(label.Position.X + label.ScaledSize.X + height * 0.35f, yOffset, 0);
            AddChild(option);

            option.Position.Y += option.ScaledSize.Y / 2 - label.ScaledSize.Y / 2;

            return option;
        }

        #region Options

        /// <summary>
        /// A checkbox whose state is not a field but the visibility of its inner square: shown
        /// means true.
        /// </summary>
        protected class BoolOption : SpriteNode
        {
            private readonly SpriteNode _inner;

            public bool Value
            {
                get
                {
                    return !_inner.Hidden;
                }
                set
                {
                    _inner.Hidden = !value;
                }
            }

            public BoolOption(bool value, float size) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
            {
                Color = ColorUtils.GetColor("#252933");
                Size = new Vector2(size, size);
                SampleState = SampleStates.Point;
                Touchable = true;
                TouchColorShift = true;

                _inner = TextureManager.LocalSprites.CreateSquare();
                _inner.SampleState = SampleStates.Point;
                _inner.Size = Size * 0.65f;
                _inner.Color = ColorUtils.GetColor("#31353f");
                _inner.Hidden = !value;
                AddChild(_inner);
            }

            public override void TouchEnded(TouchLocation touch, bool contains)
            {
                base.TouchEnded(touch, contains);

                // A touch released outside the box leaves the value unchanged.
                if(!contains)
                {
                    return;
                }

                Value = !Value;
            }
        }

        /// <summary>
        /// A button that steps through every value of an enum and shows the current one's name,
        /// with _current indexing _values.
        /// </summary>
        public class EnumOption<T> : Sprite9SliceNode
        {
            private readonly LabelNode _inner;
            private readonly T[] _values;
            private Type _enumType;
            private int _current;

            public T Value
            {
                get
                {
                    // _values comes from Enum.GetValues, which lists members in order of their
                    // underlying values, not declaration order.
                    return _values[_current];
                }
                set
                {
                    // Takes the last index whose value Equals the argument, so aliased members map
                    // to the later slot; a value not found leaves _current as it was.
                    for (int i = 0; i < _values.Length; i++)
                        if (_values[i].Equals(value))
                        {
                            _current = i;
                        }
                    _inner.Text = _values[_current].ToString();
                    // Width is the label width plus half the height as padding, so the control
                    // grows or shrinks with each name.
                    Size.X = _inner.ScaledSize.X + Size.Y * 0.5f;
                }
            }

            public EnumOption(Type enumType, T value, float size) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.TextField, new Rectangle(16, 16, 5, 5))
            {
                // Casting to T[] ties T to enumType, and the enum needs at least one member
                // because Value reads index 0 just below.
                _values = (T[])Enum.GetValues(enumType);
                _enumType = enumType;
                Size = new Vector2(size, size);
                SampleState = SampleStates.Point;
                Touchable = true;
                TouchColorShift = true;

                _inner = new LabelNode
                {
                    Font = GameFont.Jaunt32,
                    Bold = true,
                    Outlined = true,
                    Text = Value.ToString()
                };
                _inner.ScaleTo(size * 0.5f);
                _inner.Color = Color.White;
                _inner.Position.Y = -2;
                AddChild(_inner);

                Value = value;
            }

            public override void TouchEnded(TouchLocation touch, bool contains)
            {
                base.TouchEnded(touch, contains);

                if (!contains)
                {
                    return;
                }

                // Wraps to the first value after the last: with three values, index 2 goes back to
                // 0.
                _current = (_current + 1) % _values.Length;
                _inner.Text = _values[_current].ToString();
                Size.X = _inner.ScaledSize.X + Size.Y * 0.5f;
            }
        }

        #endregion
    }
}
