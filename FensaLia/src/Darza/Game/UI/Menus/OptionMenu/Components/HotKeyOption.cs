/*
 * Builds an option row for rebinding one input: a name label on the left and a button on the right
 * that shows the bound key or mouse button. Clicking the button while no override alert is showing
 * puts it into a listening state. After a 0.1 s pause, Update takes the first pressed key or
 * released mouse button and passes it to Prefs.SetInputOption. When Prefs calls back, the button
 * returns to refresh mode, where every Update re-reads the saved value and redraws the caption
 * through SetValue and GetText.
 */
using System;
using FensaLia.Data;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu.Components
{
    public class HotKeyOption : Node
    {
        private readonly HotKey _hotkey;

        public HotKeyOption(string name,InputOption input, Vector2 viewSize)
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

            // The row's name is also the title passed to Prefs.SetInputOption with each new
            // binding.
            _hotkey = new HotKey(name,viewSize.Y * 0.8f, input)
            {
                ParentAnchor = new Vector2(0.95f, 0.5f),
                Origin = new Vector2(1f, 0.5f)
            };
            AddChild(_hotkey);
        }

       

        public class HotKey : Sprite9SliceNode
        {
            private readonly LabelNode _label;
            private readonly InputOption _input;

            private Keys _key;
            
            private string _mouse;
            /// <summary>
            /// _checkForInput means the button is listening for a new binding, and _setKey means
            /// the caption is reloaded from the saved value each frame. SetNewValue turns the first
            /// on and the second off, and the Prefs callback turns _setKey back on.
            /// </summary>
            private bool _checkForInput;
            private bool _setKey;
            private readonly float _height;
            /// <summary>
            /// Update does nothing, base.Update included, until this time has passed.
            /// </summary>
            private DateTime _waitTil;
            private readonly string _title;

            public HotKey(string title, float height, InputOption option) :
                base(TextureManager.LocalTextures.UI,
                    TextureManager.LocalSprites.Chat_Background,
                    new Rectangle(16, 16, 5, 5))
            {
                _title = title;
                _height = height;
                

                _input = option;
                _key = (Keys)option.Data.Key;
                Size = new Vector2(height * 2, height);
                Touchable = true;

                TouchColorShift = true;
                Color = new Color(0.7f, 0.7f, 0.7f, 1f);

                _label = new LabelNode
                {
                    Font = GameFont.Jaunt32,
                };
                // For a mouse binding, Data.Key holds the button number, shown through the m_
                // form: 1 becomes m_1 and then Right Click. Mouse captions use 35% of the height
                // and key captions 50%.
                if (option.Data.Mouse)
                {
                    _label.Text = GetText($"m_{option.Data.Key}");
                    _label.ScaleTo(height*0.35f);
                }
                else
                {
                    _label.Text = GetText((Keys) option.Data.Key);
                    _label.ScaleTo(height * 0.5f);
                }
                
                _label.SampleState = SampleStates.Point;
                _label.Position = new Vector3(0, -4, 0);
                AddChild(_label);
                // Starts in refresh mode, so the first Update reloads the caption from the saved
                // value.
                _setKey = true;
            }

            /// <summary>
            /// Saves the key through Prefs. The field, caption and refresh flag change only inside
            /// the callback, so the caption keeps showing Hit Key until Prefs invokes it.
            /// </summary>
            private void UpdateValue(Keys key)
            {
               
                Prefs.SetInputOption(_input.Option, new InputOption.KeyData(key), _title, () =>
                {
                    _key = key;
                    _label.Text = GetText(key);
                    _label.ScaleTo(_height * 0.5f);
                    _setKey = true;
                });
            }
            
            /// <summary>
            /// Mouse counterpart of the key overload. It takes an m_N string and uses the smaller
            /// 35% caption.
            /// </summary>
            private void UpdateValue(string value)
            {
                

                Prefs.SetInputOption(_input.Option, new InputOption.KeyData(value), _title, () =>
                {
                    _mouse = value;
                    _label.Text = GetText(value);
                    _label.ScaleTo(_height * 0.35f);
                    _setKey = true;
                });
            }

            /// <summary>
            /// Redraws from a value that is already saved, without calling Prefs. Update's refresh
            /// path uses it.
            /// </summary>
            private void SetValue(Keys key)
            {
                _key = key;
                _label.Text = GetText(key);
                _label.ScaleTo(_height * 0.5f);
            }
            private void SetValue(string value)
            {
                _mouse = value;
                _label.Text = GetText(value);
                _label.ScaleTo(_height * 0.35f);
            }

            /// <summary>
            /// Turns a Keys value or an m_N mouse string into caption text. Keys map to short
            /// symbols: D1 gives 1, OemComma gives a comma and LeftControl gives LCtrl. None gives
            /// None wrapped in markup tags, and any other key gives its enum name, so Keys.F5 gives
            /// F5.
            /// </summary>
            public static string GetText(object value)
            {
                if (value is Keys key)
                {
                    switch (key)
                    {
                        case Keys.D1:
                            return "1";
                        case Keys.D2:
                            return "2";
                        case Keys.D3:
                            return "3";
                        case Keys.D4:
                            return "4";
                        case Keys.D5:
                            return "5";
                        case Keys.D6:
                            return "6";
                        case Keys.D7:
                            return "7";
                        case Keys.D8:
                            return "8";
                        case Keys.D9:
                            return "9";
                        case Keys.D0:
                            return "0";
                        case Keys.OemTilde:
                            return "`";
                        case Keys.OemSemicolon:
                            return ";";
                        case Keys.OemQuotes:
                            return "\"";
                        case Keys.OemQuestion:
                            return "/";
                        case Keys.OemPlus:
                            return "=";
                        case Keys.OemMinus:
                            return "-";
                        case Keys.OemPipe:
                            return @"\";
                        case Keys.OemPeriod:
                            return ".";
                        case Keys.OemComma:
                            return ",";
                        case Keys.OemOpenBrackets:
                            return "[";
                        case Keys.OemCloseBrackets:
                            return "]";
                        case Keys.LeftControl:
                            return "LCtrl";
                        case Keys.RightControl:
                            return "RCtrl";
                        case Keys.LeftShift:
                            return "LShift";
                        case Keys.RightShift:
                            return "RShift";
                        case Keys.LeftAlt:
                            return "LAlt";
                        case Keys.RightAlt:
                            return "RAlt";
                        case Keys.None:
                            return "<c#CC4444>None<c/>";
                        default:
                            return key.ToString();
                    }
                }


                // Any other value is read as a two-character prefix followed by an integer: m_3
                // gives 3, shown as Mouse 4. Zero and unlisted numbers fall through to Left Click.
                // A string without that shape makes Substring or int.Parse throw.
                var index = int.Parse(value.ToString().Substring(2, value.ToString().Length - 2));

                switch (index)
                {
                    case 1:
                        return "Right Click";
                    case 2:
                        return "Middle Click";
                    case 3:
                        return "Mouse 4";
                    case 4:
                        return "Mouse 5";
                    default:
                        return "Left Click";
                }
            }

            /// <summary>
            /// Enters listening mode. The caption becomes Hit Key, the refresh path stops
            /// overwriting it, and Update ignores input for the next 0.1 s.
            /// </summary>
            private void SetNewValue()
            {
                _label.Text  = "Hit Key";
                _checkForInput = true;
                _setKey = false;
                _waitTil = DateTime.Now.AddSeconds(0.1);
            }

            public override void TouchEnded(TouchLocation touch, bool contains)
            {
                base.TouchEnded(touch, contains);

                if (!contains)
                {
                    return;
                }

                // No rebinding starts while an override alert is showing.
                if (Alert.CurrentOverrideAlert != null)
                    return;

                SetNewValue();
            }


            public override void Update(ClientTime time)
            {
                if (_waitTil > DateTime.Now)
                    return;

                if (_checkForInput)
                {
                    // Only the first entry of the pressed-key array is used. The checks below are
                    // not exclusive, so a key and a mouse release in the same frame, or two
                    // releases, each call UpdateValue, and each call reaches Prefs.
                    var keyBoardKeysPressed = Scene.GetKeysPressed();
                    if (keyBoardKeysPressed.Length > 0)
                    {
                        _checkForInput = false;
                        UpdateValue(keyBoardKeysPressed[0]);
                    }
                    // Mouse buttons 0 to 4 are caught on release and saved as m_0 to m_4.
                    if (Scene.GetMouseUp(0))
                    {
                        _checkForInput = false;
                        UpdateValue("m_0");
                    }
                    if (Scene.GetMouseUp(1))
                    {
                        _checkForInput = false;
                        UpdateValue("m_1");
                    }
                    if (Scene.GetMouseUp(2))
                    {
                        _checkForInput = false;
                        UpdateValue("m_2");
                    }
                    if (Scene.GetMouseUp(3))
                    {
                        _checkForInput = false;
                        UpdateValue("m_3");
                    }
                    if (Scene.GetMouseUp(4))
                    {
                        _checkForInput = false;
                        UpdateValue("m_4");
                    }
                }
                else if (_setKey)
                {
                    // Refresh mode runs every frame while _setKey is true, which keeps the caption
                    // in step with the saved data. An m_ prefix marks a mouse button; anything
                    // else is parsed as the integer value of a Keys member.
                    var value = _input.Data.SaveValue;
                    if (value.StartsWith("m_"))
                    {
                        SetValue(value);
                    }
                    else
                    {
                        var key = (Keys) int.Parse(value);
                        SetValue(key);
                    }
                }

                base.Update(time);
            }
        }
    }
}
