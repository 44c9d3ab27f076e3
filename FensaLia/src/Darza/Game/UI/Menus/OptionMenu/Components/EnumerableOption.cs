/*
 * Builds an option row whose right-hand switch cycles a stored Option through a fixed list of
 * named values. At construction the switch looks up the Option's current value in the list to pick
 * its caption. A touch that ends inside the switch steps forward one entry, and mouse button 1
 * held over it steps back one. Each step writes the new value to the Option before changing the
 * caption. Both directions wrap around the ends of the list.
 */
using System;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu.Components
{
    public class EnumerableOption : Node
    {
        private readonly Switch _switch;

        public EnumerableOption(string name, Option option,Vector2 viewSize, params EnumerableOptionValue[] values)
        {
            Size = viewSize;

            var nameLabel = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                Outlined = true,
            };
            nameLabel.ScaleTo(viewSize.Y * (DarzaWindow.IsMobile ? 0.55f : 0.4f));
            nameLabel.Origin = new Vector2(0, 0.5f);
            nameLabel.ParentAnchor = new Vector2(0.05f, 0.5f);
            nameLabel.Text = name;
            nameLabel.SampleState = SampleStates.Point;
            AddChild(nameLabel);

            // The switch is 80% of the row height tall and twice that wide, anchored to the right
            // edge of the row.
            _switch = new Switch(viewSize.Y*0.8f,option, values)
            {
                ParentAnchor = new Vector2(0.95f, 0.5f),
                Origin = new Vector2(1f, 0.5f)
            };
            AddChild(_switch);
        }


        /// <summary>
        /// Pairs the caption shown on the switch with the value written to the Option. Matching
        /// uses Value.Equals, so the boxed types must agree as well: 60f does not equal an int 60.
        /// </summary>
        public struct EnumerableOptionValue
        {
            public string Name;
            public object Value;

            public EnumerableOptionValue(string name, object value)
            {
                Name = name;
                Value = value;
            }
        }

        private class Switch : Sprite9SliceNode
        {

            private readonly LabelNode _label;
            private readonly Option _option;
            private readonly EnumerableOptionValue[] _values;

            /// <summary>
            /// Index into _values of the entry currently shown; -1 means no entry.
            /// </summary>
            private int _current;

            public Switch(float height, Option option, EnumerableOptionValue[] values) :
                base(TextureManager.LocalTextures.UI,
                    TextureManager.LocalSprites.Chat_Background,
                    new Rectangle(16, 16, 5, 5))
            {
                // Starting at -1 makes UpdateValue(-1) return early when the Option's value is not
                // in the list. The caption then stays empty instead of reading _values[-1].
                _current = -1;
                _values = values;
                _option = option;
                Size = new Vector2(height * 2, height);
                Touchable = true;

                TouchColorShift = true;
                Color = new Color(0.7f, 0.7f, 0.7f, 1f);

                _label = new LabelNode
                {
                    Font = GameFont.Jaunt32,
                };
                _label.ScaleTo(height * 0.35f);
                _label.Position = new Vector3(0, -4, 0);
                _label.SampleState = SampleStates.Point;
                AddChild(_label);

                

                var value = option.GetValue();
                var index = -1;
                for (var i = 0; i < values.Length; i++)
                {
                    if (values[i].Value.Equals(value))
                    {
                        index = i;
                        break;
                    }
                }

                UpdateValue(index);
            }

            /// <summary>
            /// Does nothing when the index is unchanged. Any other index must lie within _values.
            /// </summary>
            private void UpdateValue(int index)
            {
                if (index == _current)
                {
                    return;
                }

                _current = index;
                var newValue = _values[index];
                _label.Text = newValue.Name;
            }
            

            public override void TouchEnded(TouchLocation touch, bool contains)
            {
                base.TouchEnded(touch, contains);

                if (!contains)
                {
                    return;
                }

                // Steps forward with wraparound: with six values, index 5 gives 0, and -1 (no
                // match) also gives 0. The list must not be empty, since the remainder divides by
                // its length.
                var nextIndex = (_current + 1) % _values.Length;
                _option.SetValue(_values[nextIndex].Value);
                UpdateValue(nextIndex);
            }

         
            /// <summary>
            /// Polls the mouse every frame. Whenever GetMouseDown(1) is true with the pointer
            /// inside the switch, the value steps backward.
            /// </summary>
            public override void LateUpdate(ClientTime time)
            {
                base.LateUpdate(time);

                if(Scene==null)
                    return;

                var rawMousePosition = Scene.GetMousePosition();

                var mousePosition = new Vector3(rawMousePosition.X, rawMousePosition.Y, 0);
                if (Contains(FromSceneParent(mousePosition)) && Scene.GetMouseDown(1))
                {

                    // The C# remainder keeps the sign, so index 0 gives -1, which is wrapped to
                    // the last index (5 of six). From -1 the result is -2, which also wraps to the
                    // last index.
                    var nextIndex = (_current - 1)%_values.Length;
                    if (nextIndex < 0)
                        nextIndex = _values.Length - 1;
                    _option.SetValue(_values[nextIndex].Value);
                    UpdateValue(nextIndex);
                    
                }
            }
        }
    }
}
