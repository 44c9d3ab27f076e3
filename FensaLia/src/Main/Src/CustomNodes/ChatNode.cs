/*
 * Builds one chat line as an outlined owner label, an optional rank badge and the message text,
 * laid out left to right. A two-character owner prefix picks the channel colour and is stripped.
 * For private messages the sender is also written into the shared pm shortcut, so a reply can be
 * started from the chat button.
 */
using System;
using System.Linq;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Networking.Packets.Servers;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.CustomNodes {
    public class ChatNode : Node {
        public static Color green = new Color(40, 255, 40);

        public float height;

        /// <summary>
        /// Lifetime in milliseconds, counted down by ChatManager, which fades the line during its
        /// last second.
        /// </summary>
        public int time = 20000;

        public ChatNode(ChatItem chat, float height, int ch = -1) {
            this.height = height;

            bool guild = false;
            bool tell = false;
            bool info = false;
            bool error = false;

            // Only the first matching prefix applies, and the passed ChatItem's owner is changed
            // in place, e.g. "/tAbc" becomes "Abc" and marks a tell.
            if(chat.owner.StartsWith("/g")) {
                guild = true;
                chat.owner = chat.owner.Substring(2);
            } else if(chat.owner.StartsWith("/t")) {
                tell = true;
                chat.owner = chat.owner.Substring(2);
            } else if(chat.owner.StartsWith("/i")) {
                info = true;
                chat.owner = chat.owner.Substring(2);
            } else if(chat.owner.StartsWith("/e")) {
                error = true;
                chat.owner = chat.owner.Substring(2);
            }

            //Owner Node first
            LabelNode owner = new LabelNode();
            owner.textSize = height * .9f;
            owner.text = String.Format("{0} ", chat.owner);
            owner.bold = true;
            owner.outlined = true;
            owner.color = this.getOwnerColor(guild, tell, info, error, chat.player);
            owner.hAlign = HorizontalAlignment.Left;
            this.addChild(owner);

            if(ch >= 0) {
                PlayerRankDisplay rankDisplay = new PlayerRankDisplay(height, ch);
                rankDisplay.anchorPoint.X = 0;
                this.addChild(rankDisplay);

                // With a rank badge, the owner label shifts right by the badge width plus a
                // quarter of the line height.
                owner.position.X = rankDisplay.size.X + height/4;
            }

            LabelNode text = new LabelNode();
            text.textSize = height * .9f;
            text.text = chat.text;
            text.color = this.getTextColor(guild, tell, info, error);
            text.bold = true;
            text.outlined = true;
            text.hAlign = HorizontalAlignment.Left;
            text.position.X = owner.position.X + owner.size.X + height/2;
            this.addChild(text);

            // Owners containing ':' are skipped. owner.text already ends with a space, so "Abc"
            // yields the shortcut "/pm Abc ".
            if(tell && !chat.owner.Contains(':')) {
                ChatButton.shortcuts[0] = "/pm " + owner.text;
            }
        }

        /// <summary>
        /// Channel colours take priority over the player flag, which only turns a plain owner green
        /// instead of orange.
        /// </summary>
        Color getOwnerColor(bool guild, bool tell, bool info, bool error, bool player) {
            if(guild) {
                return Data.GameColor.Green;
            }

            if(tell) {
                return Color.Cyan;
            }

            if(info) {
                return Color.Yellow;
            }

            if(error) {
                return Color.Red;
            }

            if(player) {
                return ChatNode.green;
            }

            return Color.Orange;
        }

        /// <summary>
        /// Message text follows the channel colour and is white for ordinary chat.
        /// </summary>
        Color getTextColor(bool guild, bool tell, bool info, bool error) {
            if(guild) {
                return Data.GameColor.Green;
            }

            if(tell) {
                return Color.Cyan;
            }

            if(info) {
                return Color.Yellow;
            }

            if(error) {
                return Color.Red;
            }

            return Color.White;
        }

        public override void dispose() {
            base.dispose();
        }
    }
}
