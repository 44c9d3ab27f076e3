/*
 * Builds an on-screen touch keyboard half the scene's height, with three rows of character keys, a
 * space bar and shift, alt and delete keys, all of them KeyNode children. The state field selects
 * the character set: shift capitalises the letter rows and alt swaps in digits and symbols. After
 * any character or delete press, KeyPressed returns the keyboard to lowercase letters. Each press
 * is passed as a string to deleg and mirrored into MainGame.debugText. KeyNode handles its own
 * press feedback, enlarging the key and changing its colour between touchBegan and touchEnded.
 */
using System;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework.Input.Touch;

 namespace FensaLia.Main.Engine.Nodes
{
    public class Keyboard : SquareNode
    {
        public KeyboardState state;

        public const string topRow = "qwertyuiop";
        public const string midRow = "asdfghjkl";
        public const string botRow = "zxcvbnm";
        public const string topRow2 = "1234567890";
        public const string midRow2 = "-/:;()$&*";
        public const string botRow2 = "@,.!?\"'";

        public KeyNode[] top;
        public KeyNode[] mid;
        public KeyNode[] bot;

        public KeyNode space;
        public KeyNode delete;
        public KeyNode shift;
        public KeyNode alt;
        public KeyNode done;

        public KeyboardInputDelegate deleg;

        public Keyboard(Vector2 sceneSize) : base(new Vector2(sceneSize.X, sceneSize.Y * 0.5f))
        {
            anchorPoint = Vector2.Zero;
            top = new KeyNode[topRow.Length];
            char[] topChars = topRow.ToCharArray();
            // Each key is one pixel wider than its share of the width and one pixel taller than an
            // eighth of the scene height; for an 800x600 scene the ten top keys are 81x76, centred
            // at x = 40.5, 121.5 and so on.
            Vector2 keySize = new Vector2(sceneSize.X / topChars.Length + 1, sceneSize.Y * 0.125f + 1);
            for(int i = 0; i < top.Length; i++)
            {
                KeyNode key = new KeyNode(keySize);
                key.setChar(topChars[i]);
                // Keys are anchored at bottom centre, so y is the row's bottom edge: the rows end
                // at one, two and three key heights, and space and alt end at four.
                key.position = new Vector2(keySize.X * (float)i + keySize.X * 0.5f, keySize.Y * 1);
                // key is declared inside the loop, so each lambda captures its own key and not the
                // last one created.
                key.onTouchBegan = (Node n, TouchLocation t) => { KeyPressed(key); };
                addChild(key);
                top[i] = key;
            }
            mid = new KeyNode[midRow.Length];
            char[] midChars = midRow.ToCharArray();
            Vector2 keySize2 = new Vector2(sceneSize.X / midChars.Length + 1, sceneSize.Y * 0.125f + 1);
            for (int i = 0; i < mid.Length; i++)
            {
                KeyNode key = new KeyNode(keySize2);
                key.setChar(midChars[i]);
                key.position = new Vector2(keySize2.X * (float)i + keySize2.X * 0.5f, keySize.Y * 2);
                key.onTouchBegan = (Node n, TouchLocation t) => { KeyPressed(key); };
                addChild(key);
                mid[i] = key;
            }
            bot = new KeyNode[botRow.Length];
            char[] botChars = botRow.ToCharArray();
            // The bottom row is divided as if it held nine keys and starts at 1.5 key widths,
            // leaving about one key width at each end for shift (centred at width/16) and delete
            // (centred at width - width/16).
            Vector2 keySize3 = new Vector2(sceneSize.X / (botChars.Length + 2) + 1, sceneSize.Y * 0.125f + 1);
            for (int i = 0; i < bot.Length; i++)
            {
                 KeyNode key = new KeyNode(keySize3);
                 key.setChar(botChars[i]);
                 key.position = new Vector2(keySize3.X * (float)i + keySize3.X * 1.5f, keySize.Y * 3);
                key.onTouchBegan = (Node n, TouchLocation t) => { KeyPressed(key); };
                addChild(key);
                bot[i] = key;
            }

            space = new KeyNode(new Vector2(sceneSize.X * 0.5f + 1, sceneSize.Y * 0.125f + 1));
            space.norm = Color.LightGray;
            space.touched = Color.Gray;
            space.setChar(' ');
            space.onTouchBegan = (Node n, TouchLocation t)  => { KeyPressed(space); };
            space.position = new Vector2(sceneSize.X / 2, keySize.Y * 4);
            // Space, shift, delete and alt keep their size when touched; only the character keys
            // grow.
            space.resize = false;
            addChild(space);

            shift = new KeyNode(new Vector2(sceneSize.X / 8, keySize.Y));
            shift.setImage("key_Shift");
            // Shift toggles capitals only between the normal and shift states; in the alt state it
            // does nothing.
            shift.onTouchBegan = (Node n, TouchLocation t) => {
                if (state == KeyboardState.normal)
                {
                    state = KeyboardState.shift;
                    setCharacters(topRow, midRow, botRow, true);
                }
                else if (state == KeyboardState.shift)
                {
                    state = KeyboardState.normal;
                    setCharacters(topRow, midRow, botRow, false);
                }
            };
            shift.position = new Vector2(sceneSize.X / 16, keySize.Y * 3);
            shift.resize = false;
            addChild(shift);

            delete = new KeyNode(new Vector2(sceneSize.X / 8, keySize.Y));
            delete.setImage("key_Delete");
            delete.onTouchBegan = (Node n, TouchLocation t) => {
                KeyPressed(delete);
            };
            delete.position = new Vector2(sceneSize.X - sceneSize.X / 16, keySize.Y * 3);
            delete.resize = false;
            addChild(delete);

            alt = new KeyNode(new Vector2(sceneSize.X / 8, keySize.Y));
            alt.setImage("key_Alt");
            // Alt moves to the symbol rows from normal or shift, and back to lowercase letters
            // from alt.
            alt.onTouchBegan = (Node n, TouchLocation t) => {
                if(state == KeyboardState.normal || state == KeyboardState.shift)
                {
                    state = KeyboardState.alt;
                    setCharacters(topRow2, midRow2, botRow2, false);
                }
                else
                {
                    state = KeyboardState.normal;
                    setCharacters(topRow, midRow, botRow, false);
                }
            };
            alt.position = new Vector2(sceneSize.X / 16, keySize.Y * 4);
            alt.resize = false;
            addChild(alt);
        }

        /// <summary>
        /// Delete sends an empty string to deleg and trims one character from debugText; every
        /// other key sends its label text. Only label keys reach the else branch, because shift and
        /// alt never call KeyPressed.
        /// </summary>
        public void KeyPressed(KeyNode key)
        {
            if(key == delete)
            {
                deleg?.Invoke("");
                if (MainGame.debugText.Length > 0)
                {
                    MainGame.debugText = MainGame.debugText.Substring(0, MainGame.debugText.Length - 1);
                }
            }
            else
            {
                deleg?.Invoke(((key.character as LabelNode).text));
                MainGame.debugText += (key.character as LabelNode).text;
            }
            // Shift and alt last for a single press: any key passed through here restores the
            // lowercase letters.
            if (state == KeyboardState.shift || state == KeyboardState.alt)
            {
                state = KeyboardState.normal;
                setCharacters(topRow, midRow, botRow, false);
            }
        }

        /// <summary>
        /// Rewrites each key label from the given strings; each string must be at least as long as
        /// its row, or the indexing throws. ToUpper leaves symbols unchanged, so caps only affects
        /// letters. setChar also resets each key's colour to norm.
        /// </summary>
        public void setCharacters(string topChars, string midChars, string botChars, bool caps)
        {
            char[] top = caps ? topChars.ToUpper().ToCharArray() : topChars.ToCharArray();
            for (int i = 0; i < this.top.Length; i++)
            {
                this.top[i].setChar(top[i]);
            }
            char[] mid = caps ? midChars.ToUpper().ToCharArray() : midChars.ToCharArray();
            for (int i = 0; i < this.mid.Length; i++)
            {
                this.mid[i].setChar(mid[i]);
            }
            char[] bot = caps ? botChars.ToUpper().ToCharArray() : botChars.ToCharArray();
            for (int i = 0; i < this.bot.Length; i++)
            {
                this.bot[i].setChar(bot[i]);
            }
        }
    }

    public class KeyNode : SquareNode
    {
        /// <summary>
        /// Label or image shown on the key; setImage replaces the LabelNode with a SpriteNode.
        /// </summary>
        public Node character;

        /// <summary>
        /// Unpressed height, which touchEnded restores after touchBegan doubles it.
        /// </summary>
        public float normSize;

        public bool resize = true;

        public Color norm = Color.White;

        public Color touched = Color.LightGray;

        /// <summary>
        /// Base glyph scale, saved so that the press enlargement always multiplies from it and
        /// never compounds.
        /// </summary>
        private Vector2 charScale;

        public KeyNode(Vector2 size) : base(size)
        {
            // A bottom-centre anchor keeps the key's base fixed, so a doubled height grows the key
            // upward.
            anchorPoint = new Vector2(0.5f, 1);
            normSize = size.Y;
            touchable = true;
            // The glyph is a third of the key height and is centred by placing it half the height
            // above the anchor.
            character = new LabelNode { textSize = size.Y / 3, text = "T" };
            charScale = character.scale;
            character.position.Y = -size.Y / 2;
            character.color = Color.Black;
            addChild(character);
        }

        public void setChar(char c)
        {
            if (character is LabelNode)
            {
                (character as LabelNode).text = c.ToString();
            }
            color = norm;
        }

        public void setImage(string named)
        {
            character.removeFromParent();
            character.dispose();
            SpriteNode sn = new SpriteNode(TextureLibrary.texture(named));
            // Scales the image to half the key height: a 76-pixel key and a 38-pixel texture give
            // a scale of 1.
            sn.scale = new Vector2(size.Y / 2 / sn.texture.Height);
            character = sn;
            charScale = character.scale;
            character.position.Y = -size.Y / 2;
            character.color = Color.Black;
            addChild(character);
            color = norm;
        }



        public override void touchBegan(TouchLocation touch)
        {
            base.touchBegan(touch);
            if (resize) { 
                // A resizable key doubles its height, grows its glyph by half and moves the glyph
                // up to two thirds of the new height, which is above the key's unpressed top.
                character.scale = charScale * 1.5f;
                size.Y = normSize * 2;
                character.position.Y = -size.Y * 0.66f;
                anchorPoint = new Vector2(0.5f, 1);
            }
            // The layer is raised while the key is pressed and set back to 0 on release.
            layer = 1f;
            color = touched;

        }

        public override void touchEnded(TouchLocation touch, bool contains)
        {
            base.touchEnded(touch, contains);
            if (resize) { 
                character.scale = charScale;
                size.Y = normSize;
                character.position.Y = -size.Y / 2;
                anchorPoint = new Vector2(0.5f, 1);
            }
            layer = 0f;
            color = norm;
        }



    }
}
