/*
 * Keeps a vertical, time-limited feed of chat lines, with the newest line at the top. Each line is
 * a ChatNode that owns a label and, depending on which constructor built it, an icon, or a
 * platform, shield and title sprite group. Every Add method builds a node, inserts it at the front
 * of _chats and calls Reposition. Reposition sets each node's size and vertical offset and drops
 * entries that run past the panel height. Update counts each entry's lifetime down, fades it
 * during its last 0.4 seconds and removes it when the time runs out.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Desktop.Menus;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using System.Collections.Generic;
using static JalbeVia.Data.GameData;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI
{
    public class SideChat : Nodes.Node
    {
        /// <summary>
        /// Hex colours spliced into "&lt;c#...&gt;" tags around the sender name in AddChat. Admins
        /// get the admin colour, other players the player colour, and non-player senders the enemy
        /// colour.
        /// </summary>
        static string EnemyChatColor = "FF5058";
        static string PlayerChatColor = "ff00";
        static string AdminChatColor = "1E90FF";
        /// <summary>
        /// Pairs a visible chat line with its remaining lifetime in seconds.
        /// </summary>
        class Chat
        {
            public ChatNode Label;
            /// <summary>
            /// Starts at 30 seconds. SideChat.Update subtracts elapsed seconds each frame and
            /// removes the entry at zero or below.
            /// </summary>
            public float Time = 30;
        }

        /// <summary>
        /// One chat line. Which sprite fields are non-null depends on the constructor that built
        /// it, and Resize and OnRemoveFromScene branch on that.
        /// </summary>
        class ChatNode : Nodes.Node
        {
            const int LongPressTime = 500;
            int _touchedWhen = -1;
            Vector2? _touchedAt;
            bool _spawnedAction = true;
            CharacterActions _actions;

            bool _admin;

            readonly LabelNode _label;
            Vector2 _mousePos;

            string _icon;
            string _name;
            int _touchId = -1;
            short _title;

            /// <summary>
            /// The icon constructor sets only _iconSprite. The player constructor sets _platform
            /// and _shield, plus _titleIcon when a title is given. The other two constructors set
            /// none of them.
            /// </summary>
            readonly ItemObject _iconSprite;
            readonly ItemObject _platform;
            readonly ItemObject _titleIcon;
            readonly ItemObject _shield;
            //if its a user =  shield + platform + title (title ignore if has icon)
            //if its not a user = has icon
            public ChatNode(string icon, string name, string text, float fontSize,
                float xWidth, Color textColor, GameObjectLayer _iconLayer, GameObjectLayer _textLayer)
            {
                _icon = icon;
                _name = name;
                _title = -1;
                _admin = false;
                
                Touchable = false;

                _label = new LabelNode();
                _label.ForceGameObjectDraw = true;
                _label.Font = GameFont.Jaunt32;
                _label.Text = text;
                _label.ScaleTo(fontSize);
                _label.ScaledParagraphWidth = xWidth;

                // Anchors the label by its left, vertically centred point, so lines of different
                // heights line up on their left edge.
                _label.Origin = new Vector2(0, 0.5f);
                _label.ParentAnchor = new Vector2(0, 0.5f);
                _label.Position.Y = -2;
                _label.Color = textColor;

                // A non-empty name is joined to the message with a space and no colon. With a null
                // or empty name, only the text is shown.
                if (!string.IsNullOrEmpty(name))
                {
                    _label.Text = name + " " + text;
                }

                AddChild(_label);
                _textLayer.AddDrawOnly(_label);

                // The icon sprite is anchored bottom-left and scaled by the same fontSize as the
                // label, so it grows with the text.
                Sprite c = TextureManager.GetSprite(icon);
                _iconSprite = new ItemObject(c);
                _iconSprite.SampleState = SampleStates.Point;
                _iconSprite.Origin = new Vector2(0, 1);
                _iconSprite.ParentAnchor = new Vector2(0, 1f);
                _iconSprite.Size = new Vector2(1);
                _iconSprite.Scale = new Vector3(fontSize);
                _iconSprite.AlphaOutline = true;
                AddChild(this._iconSprite);
                _iconLayer.AddDrawOnly(_iconSprite);
                // The 12 added to the width is fixed padding on top of the icon and label widths.
                // Resize uses the same formula.
                float width = _iconSprite.ScaledSize.X + _label.ScaledSize.X + 12;
                Size = new Vector2(width, _label.ScaledSize.Y);
            }
            /// <summary>
            /// Label-only line. With name "Ann" and text "hi", the label reads "Ann: hi". The layer
            /// parameters are passed in, but only the text layer is used.
            /// </summary>
            public ChatNode(string name, string text, float fontSize,
                float xWidth, Color textColor, bool admin, GameObjectLayer _iconLayer, GameObjectLayer _textLayer)
            {
                _name = name;
                _admin = admin;
                _title = -1;
                Touchable = false;

                _label = new LabelNode();
                _label.ForceGameObjectDraw = true;
                _label.Font = GameFont.Jaunt32;
                _label.Text = text;
                _label.ScaleTo(fontSize);
                _label.ScaledParagraphWidth = xWidth;

                _label.Origin = new Vector2(0, 0.5f);
                _label.ParentAnchor = new Vector2(0, 0.5f);
                _label.Position.Y = -2;
                _label.Color = textColor;

                AddChild(_label);
                _textLayer.AddDrawOnly(_label);
                if (!string.IsNullOrEmpty(name))
                {
                    _label.Text = name + ": " + text;
                }


                Size = new Vector2(_label.ScaledSize.X, _label.ScaledSize.Y);
            }

            /// <summary>
            /// Label-only line with a leading prefix. With prefix "To", name "Ann" and text "hi",
            /// the label reads "To Ann: hi". With an empty name, the prefix is dropped as well and
            /// only the text shows.
            /// </summary>
            public ChatNode(string prefix, string name, string text, float fontSize,
                float xWidth, Color textColor, bool admin, GameObjectLayer _iconLayer, GameObjectLayer _textLayer)
            {
                _name = name;
                _admin = admin;
                _title = -1;
                Touchable = false;

                _label = new LabelNode();
                _label.ForceGameObjectDraw = true;
                _label.Font = GameFont.Jaunt32;
                _label.Text = text;
                _label.ScaleTo(fontSize);
                _label.ScaledParagraphWidth = xWidth;

                _label.Origin = new Vector2(0, 0.5f);
                _label.ParentAnchor = new Vector2(0, 0.5f);
                _label.Position.Y = -2;
                _label.Color = textColor;

                AddChild(_label);
                _textLayer.AddDrawOnly(_label);
                if (!string.IsNullOrEmpty(name))
                {
                    _label.Text = prefix + " " + name + ": " + text;
                }


                Size = new Vector2(_label.ScaledSize.X, _label.ScaledSize.Y);
            }

            /// <summary>
            /// Player line made of a platform sprite (or a title icon in its place), a tier shield,
            /// and the coloured name followed by the message. The sprite positions are set later by
            /// Resize, which Reposition calls right after the node is added.
            /// </summary>
            public ChatNode(string name, string text,byte shieldTier, bool mobile, float fontSize,
                float xWidth, Color textColor, bool admin, short title, GameObjectLayer _iconLayer, GameObjectLayer _textLayer)
            {
                _name = name;
                _admin = admin;
                _title = title;
                Touchable = false;

                // The PC sprite is the default and is replaced only when mobile is true.
                Sprite iconSource = TextureManager.GetPcSprite();
                if (mobile)
                {
                    iconSource = TextureManager.GetMobileSprite();
                }

                // A title of -1 means no title. Any other value indexes Shared.Titles, and its
                // Icon sprite is added to the icon layer.
                if (_title != -1)
                {
                    Sprite titleSource = TextureManager.GetSprite(Shared.Titles[_title].Icon);
                    _titleIcon = new ItemObject(titleSource);
                    _titleIcon.SampleState = SampleStates.Point;
                    _titleIcon.Origin = new Vector2(0, 1);
                    _titleIcon.ParentAnchor = new Vector2(0, 1f);
                    _titleIcon.Size = new Vector2(1);
                    _titleIcon.Scale = new Vector3(fontSize);
                    _titleIcon.AlphaOutline = true;
                    AddChild(_titleIcon);
                    _iconLayer.AddDrawOnly(_titleIcon);
                }

                _platform = new ItemObject(iconSource);
                _platform.SampleState = SampleStates.Point;
                _platform.Origin = new Vector2(0, 1);
                _platform.ParentAnchor = new Vector2(0, 1f);
                _platform.Size = new Vector2(1);
                _platform.Scale = new Vector3(fontSize);
                _platform.AlphaOutline = true;
                // A title icon takes the platform sprite's place. The platform sprite is still
                // created but hidden, and the width and layout branches skip it.
                _platform.Hidden = _title != -1;
                AddChild(_platform);
                _textLayer.AddDrawOnly(_platform);


                Sprite shieldSource = TextureManager.GetShieldTier(shieldTier);
                _shield = new ItemObject(shieldSource);
                _shield.SampleState = SampleStates.Point;
                _shield.Origin = new Vector2(0, 1);
                _shield.ParentAnchor = new Vector2(0, 1f);
                _shield.Size = new Vector2(1);
                _shield.Scale = new Vector3(fontSize);
                _shield.AlphaOutline = true;
                AddChild(_shield);
                _textLayer.AddDrawOnly(_shield);

                _label = new LabelNode();
                _label.ForceGameObjectDraw = true;
                _label.Font = GameFont.Jaunt32;
                _label.Text = text;
                _label.ScaleTo(fontSize);
                _label.ScaledParagraphWidth = xWidth;

                _label.Origin = new Vector2(0, 0.5f);
                _label.ParentAnchor = new Vector2(0, 0.5f);
                _label.UpdateLabel();
                _label.Color = textColor;
                AddChild(_label);
                _textLayer.AddDrawOnly(_label);
                // The name is set after the label has been scaled and laid out, so the final text
                // always reads name, space, text. Unlike the other constructors, it does this even
                // when name is empty.
                _label.Text = name + " " + text;
                float width;
                // The width counts only the sprites that are visible: shield + title + label, or
                // platform + shield + label, plus 12 padding.
                if (_titleIcon != null)
                {
                   width = _shield.ScaledSize.X + _titleIcon.ScaledSize.X + _label.ScaledSize.X + 12;
                }else
                {
                    width = _platform.ScaledSize.X + _shield.ScaledSize.X + _label.ScaledSize.X + 12;
                }

             
                Size = new Vector2(width, _label.ScaledSize.Y);
            }

            /// <summary>
            /// Rescales the line for a new font size and wrap width, and places the sprites left to
            /// right in front of the label. Reposition calls it for every entry on each relayout,
            /// so this is where the player constructor's sprites get their positions.
            /// </summary>
            public void Resize(float fontSize, float xWidth)
            {
                // Label-only lines (guild, PM, enemy, system) need no sprite layout. Only the
                // label is rescaled and the node takes its size.
                if (_platform == null && _shield == null && _iconSprite == null)
                {
                    _label.ScaleTo(fontSize);
                    _label.ScaledParagraphWidth = xWidth;
                    _label.UpdateLabel();
                    Size = new Vector2(_label.ScaledSize.X, _label.ScaledSize.Y);
                    return;
                }
                
                if (_shield != null)
                {
                    _shield.Scale = new Vector3(fontSize);
                }

                if (_platform != null)
                {
                    _platform.Scale = new Vector3(fontSize);
                }

                // The label is raised by 20% of the sprite scale. With fontSize 22, Position.Y
                // becomes -4.4.
                float offset = -0.2f;

                // Icon line: the icon sits at x 0 and the label starts after it, plus a gap of 20%
                // of the scale.
                if (_iconSprite != null)
                {
                    _iconSprite.Scale = new Vector3(fontSize);
                    _iconSprite.Position.X = 0;
                    _label.Position.X = _iconSprite.ScaledSize.X + _iconSprite.Scale.X * .2f;
                    _label.Position.Y = _iconSprite.Scale.X * offset;
                }
                else if (_titleIcon != null)
                {
                    // Title line: shield, then title 2 units after it, then the label. With
                    // fontSize 22 and a shield and title each 22 wide, the title sits at 24 and
                    // the label at 22 + 22 + 4.4 = 48.4. Here _shield is never null, because the
                    // only constructor that builds a title also builds a shield.
                    _titleIcon.Scale = new Vector3(fontSize);
                    float scale = _titleIcon.Scale.X;
                    _shield.Position.X = 0;
                    _titleIcon.Position.X = _shield.ScaledSize.X + 2;
                    _label.Position.X = _shield.ScaledSize.X + _titleIcon.ScaledSize.X + scale * 0.2f;
                    _label.Position.Y = scale * offset;
                }
                else
                {
                    // Platform line: the platform keeps x 0, the shield follows 2 units after it,
                    // and the label comes after both plus 20% of the scale.
                    float scale = _shield.Scale.X;
                    _shield.Position.X = _platform.ScaledSize.X + 2;
                    _label.Position.X = _platform.ScaledSize.X + _shield.ScaledSize.X + scale * .2f;
                    _label.Position.Y = scale * offset;
                }

                _label.ScaleTo(fontSize);
                _label.ScaledParagraphWidth = xWidth;
                _label.UpdateLabel();
                // Matches the width formulas in the constructors, so a resized node reports the
                // same width a new node would.
                float width;
                if (_iconSprite != null)
                {
                    width = _iconSprite.ScaledSize.X + _label.ScaledSize.X + 12;
                }
                else if (_titleIcon != null)
                {
                    width = _shield.ScaledSize.X + _titleIcon.ScaledSize.X + _label.ScaledSize.X + 12;
                }
                else
                {
                    width = _platform.ScaledSize.X + _shield.ScaledSize.X + _label.ScaledSize.X + 12;
                }
                
                Size = new Vector2(width, _label.ScaledSize.Y);
            }

            public override void Draw(GameRenderer renderer, float alpha)
            {
                base.Draw(renderer, alpha);
            }

            public override void Update(ClientTime time)
            {
                base.Update(time);

                // Nameless lines, such as system messages, return here, after the base update.
                if (_name == null)
                {
                    return;
                }

                Vector2 mousePos = Scene.GetMousePosition();
                var mp = new Vector3(mousePos.X, mousePos.Y, 0);

                bool mouseTrigger = Scene.GetMouseHeld(0);
                bool secondTrigger =Scene.GetMouseHeld(1);
            }

            /// <summary>
            /// Each sprite and the label are detached from this node when it leaves the scene. The
            /// null-conditional calls are needed because each constructor creates only some of
            /// them.
            /// </summary>
            protected override void OnRemoveFromScene(Scene scene)
            {
                _label?.RemoveFromParent();
                _iconSprite?.RemoveFromParent();
                _titleIcon?.RemoveFromParent();
                _shield?.RemoveFromParent();
                _platform?.RemoveFromParent();
                base.OnRemoveFromScene(scene);
            }

            /// <summary>
            /// True when the touch belongs to a different id than the one stored in _touchId, which
            /// starts at -1.
            /// </summary>
            private bool IsOtherTouch(TouchLocation touch)
            {
                return touch.Id != _touchId;
            }

            private void ClearActions()
            {
                _actions = null;
            }
        }

        private GameObjectLayer _iconLayer;
        private GameObjectLayer _textLayer;
        /// <summary>
        /// Newest entry first. Index 0 is laid out at y 0, and larger indices are older and lower.
        /// </summary>
        private readonly List<Chat> _chats = new List<Chat>();
        /// <summary>
        /// The two layers are created before Resize, because Resize writes their sizes and
        /// Reposition runs inside it.
        /// </summary>
        public SideChat(Vector2 size)
        {
            _iconLayer = new GameObjectLayer();
            AddChild(_iconLayer);

            _textLayer = new GameObjectLayer();
            AddChild(_textLayer);

            Resize(size);
        }

        /// <summary>
        /// Font size follows the panel height. For Size.Y = 400, it is 28 on mobile and 22
        /// otherwise, so a resize changes text size as well as layout.
        /// </summary>
        private float _fontSize {
            get => DarzaWindow.IsMobile ? Size.Y * 0.07f : Size.Y * 0.055f;
        }

        /// <summary>
        /// Line with an arbitrary icon sprite, for example a non-player source. The panel width is
        /// passed as the wrap width.
        /// </summary>
        public void AddChatWithIcon(string icon, string name, string text, Color color)
        {
            
            ChatNode node = new ChatNode(icon, name, text, _fontSize, Size.X,color, _iconLayer, _textLayer);
            node.Origin = new Vector2(0, 0);
            AddChild(node);

            Chat chat = new Chat() { Label = node };
            // Front insertion plus Reposition pushes every older line down by the new line's
            // height.
            _chats.Insert(0, chat);
            Reposition();
        }

        /// <summary>
        /// Guild lines use the "name: text" label-only node, with admin fixed to false.
        /// </summary>
        public void AddGuildChat(string name, string text, Color color)
        {
            
            ChatNode node = new ChatNode(name, text, _fontSize, Size.X,color, false, _iconLayer, _textLayer);
            node.Origin = new Vector2(0, 0);
            AddChild(node);

            Chat chat = new Chat() { Label = node };
            _chats.Insert(0, chat);
            Reposition();
        }
        
        /// <summary>
        /// Private message lines use the prefixed label-only node, with admin fixed to false.
        /// </summary>
        public void AddPmChat(string prefix, string name, string text, Color color)
        {
            ChatNode node = new ChatNode(prefix, name, text, _fontSize, Size.X,color, false, _iconLayer, _textLayer);
            node.Origin = new Vector2(0, 0);
            AddChild(node);

            Chat chat = new Chat() { Label = node };
            _chats.Insert(0, chat);
            Reposition();
        }

        /// <summary>
        /// Chooses the node form from the sender. A named player gets the sprite line, a named
        /// non-player gets a plain "name: text" line in the enemy colour, and a null name gets a
        /// bare text line.
        /// </summary>
        public void AddChat(string name, string text, Color color, bool isPlayer, byte shieldTier = 0,bool isAdmin = false,
            short title = -1, WelleMex.Packets.GamePlatform platform =  WelleMex.Packets.GamePlatform.PC)
        {
            ChatNode node;
            // The name is wrapped in a colour tag before it reaches the node. An admin player
            // named "Ann" becomes "<c#" + AdminChatColor + ">Ann<c/>".
            if (name != null)
            {
                if (isPlayer)
                {
                    if (isAdmin)
                    {
                        name = "<c#" + AdminChatColor + ">" + name + "<c/>";
                    }
                    else
                    {
                        name = "<c#" + PlayerChatColor + ">" + name + "<c/>";
                    }
                    // Only Android and iOS count as mobile. Any other platform value gets the PC
                    // sprite.
                    bool mobile = platform is WelleMex.Packets.GamePlatform.Android or WelleMex.Packets.GamePlatform.iOS;
                    node = new ChatNode(name, text,shieldTier, mobile, _fontSize, Size.X, color,isAdmin,title, _iconLayer, _textLayer);
                }
                else
                {
                    name = "<c#" + EnemyChatColor + ">" + name + "<c/>";
                    node = new ChatNode(name, text, _fontSize, Size.X,color, isAdmin, _iconLayer, _textLayer);
                }
            }
            else
            {
                // With name null, the label-only constructor keeps the text alone, with no colon.
                node = new ChatNode(name, text, _fontSize, Size.X,color, isAdmin, _iconLayer, _textLayer);
            }

            node.Origin = new Vector2(0, 0);
            AddChild(node);

            Chat chat = new Chat() { Label = node };
            _chats.Insert(0, chat);
            Reposition();
        }
        

        /// <summary>
        /// Layers are kept the same size as the panel, and Reposition reflows every line for the
        /// new width and font size.
        /// </summary>
        public void Resize(Vector2 size)
        {
            Size = size;
            _textLayer.Size = size;
            _iconLayer.Size = size;
            Reposition();
        }

        /// <summary>
        /// Stacks entries from y 0 downward in list order, resizing each one for the current font
        /// size and panel width. Once the running offset passes Size.Y, that entry is detached and
        /// removed, and so is every older one after it, because the offset only grows.
        /// </summary>
        private void Reposition()
        {
            float fontSize = _fontSize;
            float yPos = 0;

            for (int i = 0; i < _chats.Count; i++)
            {
                Chat chat = _chats[i];

                // The check uses the offset where this line would start, so a line starting inside
                // the panel is kept even if it extends past the bottom.
                if (yPos > Size.Y)
                {
                    chat.Label.RemoveFromParent();
                    _chats.RemoveAt(i);
                    i--;
                }

                chat.Label.Resize(fontSize, Size.X);
                chat.Label.Position.Y = yPos;
                // The step is the node height times its scale, plus a gap of 2% of the panel
                // height. At Size.Y = 400, the gap is 8.
                yPos +=  (chat.Label.Size.Y * chat.Label.Scale.Y) + Size.Y * 0.02f;
            }
        }

        /// <summary>
        /// Ages each entry by the frame's elapsed seconds, fades and expires them, and relayouts
        /// only when something was removed, so the remaining lines close the gap.
        /// </summary>
        public override void Update(ClientTime time)
        {
            base.Update(time);

            float dt = time.ElapsedSec;

            bool reposition = false;
            for (int i = 0; i < _chats.Count; i++)
            {
                Chat chat = _chats[i];
                chat.Time -= dt;

                // RemoveAt shifts later entries down one index, and i-- makes sure the next entry
                // is not skipped.
                if (chat.Time <= 0)
                {
                    reposition = true;
                    chat.Label.RemoveFromParent();
                    _chats.RemoveAt(i);
                    i--;
                    continue;
                }
                else if (chat.Time <= 0.4)
                {
                    // During the last 0.4 s, alpha follows the smooth-stepped ratio Time / 0.4,
                    // going from 1 toward 0. At Time 0.2, the input ratio is 0.5.
                    chat.Label.Alpha = NodeAction.ModifyStep(chat.Time / 0.4f, JalbeVia.Structures.StepModifier.Smooth);
                }
            }

            if (reposition)
            {
                Reposition();
            }
        }

        protected override void DrawChildren(GameRenderer renderer, float alpha)
        {
            base.DrawChildren(renderer, alpha);
        }
    }
}
