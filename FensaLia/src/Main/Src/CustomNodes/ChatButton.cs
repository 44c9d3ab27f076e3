/*
 * A chat icon that, while held, fans out a row of shortcut bubbles. Releasing on the icon posts
 * chat_show with no text. Releasing over a bubble posts chat_show with the bubble's text when it
 * starts with '/', and otherwise sends the text straight as chat. The static shortcuts array is
 * shared: entries 1 to 4 are reloaded from settings whenever a button is built, and ChatNode
 * rewrites entry 0 for private messages. Holders, labels and bubbles are parallel arrays indexed
 * by shortcut.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Engine.Actions;

namespace FensaLia.Main.Src.CustomNodes {
    public class ChatButton : SpriteNode {
        /// <summary>
        /// Shared by every ChatButton and edited by other classes, so labels are re-read from it
        /// each time the row is shown.
        /// </summary>
        public static string[] shortcuts = new string[] { "/pm ", "/g ", "/tp ", "Heal please", "Thanks" };

        Node[] holders;
        LabelNode[] labels;
        SpriteNode[] shortcutButtons;

        Vector2[] positions;

        float space;

        public ChatButton(float height) : base(TextureLibrary.chatButton) {
            shortcuts[1] = Menus.Settings.Settings.custom_chat_1;
            shortcuts[2] = Menus.Settings.Settings.custom_chat_2;
            shortcuts[3] = Menus.Settings.Settings.custom_chat_3;
            shortcuts[4] = Menus.Settings.Settings.custom_chat_4;

            this.size = new Vector2(height);

            this.shortcutButtons = new SpriteNode[shortcuts.Length];
            this.labels = new LabelNode[shortcuts.Length];
            this.holders = new Node[shortcuts.Length];
            this.positions = new Vector2[shortcuts.Length];

            // space is half the icon texture height and sets both the row's offset and the gap
            // between bubbles.
            this.space = this.texture.Height / 2;

            for(int i = 0; i < this.shortcutButtons.Length; i++) {
                Node holder = new Node();
                this.holders[i] = holder;
                holder.hidden = true;
                this.addChild(holder);

                SpriteNode button = new SpriteNode(TextureLibrary.chatBubble);
                button.scaleRect = new Rectangle(19, 19, 12, 12);
                button.anchorPoint = new Vector2(0, 0);
                this.shortcutButtons[i] = button;
                holder.addChild(button);

                LabelNode label = new LabelNode();
                label.bold = true;
                label.color = new Color(53, 53, 53);
                label.text = shortcuts[i];
                label.textSize = texture.Height * .5f;
                this.labels[i] = label;
                holder.addChild(label);

                Vector2 size = label.size;

                // Bubbles are padded 24 wide and 20 tall around the label, and the label is
                // centred in them.
                button.size = new Vector2(size.X + 24, size.Y + 20);
                label.position = button.size / 2;
            }


            this.touchable = true;
        }

        public override void touchBegan(TouchLocation touch) {
            base.touchBegan(touch);

            this.showShortcuts();
        } 

        void showShortcuts() {
            // Lays bubbles left to right starting two spaces right of the icon and four spaces up,
            // e.g. space 20 and a first bubble 100 wide give x 40 then 160, both at y -80.
            float xPos = this.space * 2;

            for(int i = 0; i < this.holders.Length; i++) {
                LabelNode label = this.labels[i];
                SpriteNode button = this.shortcutButtons[i];

                // Text is reset here because shortcut 0 may have changed since construction.
                label.text = shortcuts[i];

                Vector2 size = this.labels[i].size;

                button.size = new Vector2(size.X + 24, size.Y + 20);
                label.position = button.size / 2;

                Node holder = this.holders[i];

                holder.hidden = false;
                holder.alpha = 0;
                // Each holder fades in and slides from the icon origin to its slot over 0.1 s.
                holder.run(GAction.fadeIn(.1f, StepType.linear));

                Vector2 pos = new Vector2(xPos, -this.space * 4);
                holder.run(GAction.moveToX(pos.X, .1f, StepType.linear));
                holder.run(GAction.moveToY(pos.Y, .1f, StepType.linear));

                xPos += button.size.X + this.space;
            }
        }

        void hideShortcuts() {
            for(int i = 0; i < this.holders.Length; i++) {
                Node holder = this.holders[i];

                holder.hidden = true;
                // Returning holders to the icon origin makes the next show slide out from there
                // again.
                holder.position = Vector2.Zero;
                holder.removeAllActions();
                this.shortcutButtons[i].color = Color.White;
            }
        }

        public override void touchMoved(TouchLocation touch) {
            base.touchMoved(touch);

            // Highlighting starts only once the finger has left the icon, and greys whichever
            // bubble lies under it.
            if(!this.contains(this.parent.fromScene(touch.Position))) {
                for(int i = 0; i < this.shortcutButtons.Length; i++) {
                    SpriteNode button = this.shortcutButtons[i];

                    if(button.contains(button.parent.fromScene(touch.Position))) {
                        button.color = Color.Gray;
                    } else {
                        button.color = Color.White;
                    }
                }
            }
        }

        public override void touchEnded(TouchLocation touch, bool contains) {
            base.touchEnded(touch, contains);

            // A release on the icon itself opens chat with no prefilled text.
            if(contains) {
                Linker.post("chat_show", null);
            } else {
                for(int i = 0; i < this.shortcutButtons.Length; i++) {
                    SpriteNode button = this.shortcutButtons[i];

                    if(button.contains(button.parent.fromScene(touch.Position))) {
                        string str = ChatButton.shortcuts[i];

                        if(str.StartsWith("/")) { //Sending a chat shortcut instead of a chat message
                            Linker.post("chat_show", str);
                        } else {
                            Networking.Client.shared.sendChat(str);
                        }
                    }
                }
            }

            this.hideShortcuts();
        }
    }
}
