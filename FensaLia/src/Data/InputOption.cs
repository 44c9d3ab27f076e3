/*
 * Binds one input action to either a keyboard key or a mouse button, and saves the binding as a
 * string in GameSettings under a key built from the option name. KeyData holds the binding and
 * converts it to and from the saved text, which is the key number, or the button number with an
 * "m_" prefix. Down, Held and Up ask the given Scene about the bound key or button.
 */
using FensaLia.Nodes;
using Microsoft.Xna.Framework.Input;
using System;

namespace FensaLia.Data
{
    public class InputOption
    {
        public InputOptions Option;

        public KeyData Data;

        private KeyData _defaultData;

        private readonly string _key;

        public InputOption(InputOptions option, KeyData defaultData)
        {
            Option = option;

            _defaultData = defaultData;

            // For example, an option whose name prints as Jump gives the key k_Jump.
            _key = $"k_{option}";

            // A saved string takes precedence over the default. A saved value that is not a valid
            // number makes int.Parse throw here.
            Data = new KeyData(GameSettings.getString(_key, defaultData.SaveValue));
        }

        /// <summary>
        /// Reads the saved text from settings instead of using Data.
        /// </summary>
        public string GetData()
        {
            return GameSettings.getString(_key, _defaultData.SaveValue);
        }

        public void SetData(KeyData data)
        {
            // A binding equal to the current one is not written to settings.
            if (data.Mouse == Data.Mouse && data.Key == Data.Key) return;

            Data = data;

            GameSettings.setString(_key, data.SaveValue);
        }

        public bool Down(Scene scene)
        {
            if (Data.Mouse)
            {
                return scene.GetMouseDown(Data.Key);
            } else
            {
                return scene.GetKeyDown((Keys)Data.Key);
            }
        }

        public bool Held(Scene scene)
        {
            if (Data.Mouse)
            {
                return scene.GetMouseHeld(Data.Key);
            }
            else
            {
                return scene.GetKeyHeld((Keys)Data.Key);
            }
        }

        public bool Up(Scene scene)
        {
            if (Data.Mouse)
            {
                return scene.GetMouseUp(Data.Key);
            }
            else
            {
                return scene.GetKeyUp((Keys)Data.Key);
            }
        }

        public struct KeyData
        {
            public bool Mouse;

            public int Key;

            /// <summary>
            /// Accepts a prefixed string or anything Convert.ToInt32 handles, such as a Keys value.
            /// For example, "m_1" gives mouse button 1.
            /// </summary>
            public KeyData(object key)
            {
                if (key is string s && s.StartsWith("m_"))
                {
                    Mouse = true;

                    Key = int.Parse(s.Substring(2));
                }
                else
                {
                    Mouse = false;

                    Key = Convert.ToInt32(key);
                }
            }

            public KeyData(string value)
            {
                if (value.StartsWith("m_"))
                {
                    Mouse = true;

                    Key = int.Parse(value.Substring(2));
                }
                else
                {
                    Mouse = false;

                    Key = int.Parse(value);
                }
            }

            /// <summary>
            /// Round-trips with the string constructor: mouse button 1 gives "m_1" and key 65 gives
            /// "65".
            /// </summary>
            public string SaveValue
            {
                get
                {
                    if (Mouse)
                    {
                        return $"m_{Key}";
                    } else
                    {
                        return Key.ToString();
                    }
                }
            }
        }
    }
}
