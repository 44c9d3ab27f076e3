/*
 * Keeps chat lines newest first, stacking them upward from this node and fading older or expiring
 * ones. The first line that becomes fully transparent, together with every older line, is dropped
 * from the list and disposed. update ages each line by the frame time and then lays the stack out
 * again.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Networking.Packets.Servers;
using System.Collections.Concurrent;
using Microsoft.Xna.Framework;
using System.Linq;

namespace FensaLia.Main.Src.CustomNodes {
    public class ChatManager : Node {
        const int Full_Alpha_Count = 2;
        const int MAX_CHAT = 8;

        public FensaLia.Main.Engine.Concurrent.ConcurrentList<ChatNode> chats;

        public ChatManager() {
            this.chats = new FensaLia.Main.Engine.Concurrent.ConcurrentList<ChatNode>();
        }

        public override void dispose() {
            base.dispose();
        }

        public void addChat(ChatItem chat, int ch = -1) {
            if(this.scene != null) {
                ChatNode node = new ChatNode(chat, this.scene.size.Y * .05f, ch);
                this.addChild(node);
                this.chats.Insert(0, node);

                this.reposition();
            }
        }

        public void reposition() {
            int cutoff = -1;

            foreach(ChatNode chat in this.chats.Array) {
                chat.position.Y = -chat.height / 2 - (chat.height * this.chats.IndexOf(chat));

                // The two newest lines stay opaque, and after that alpha drops by one sixth per
                // index, e.g. index 5 gives 0.5 and index 8 gives 0. A line's last second of time
                // fades it further.
                chat.alpha = this.chats.IndexOf(chat) < Full_Alpha_Count ? 1 : 1 - (this.chats.IndexOf(chat) - 2) / ((float)MAX_CHAT - 2);
                chat.alpha *= Math.Min(1, chat.time / 1000f);

                if(chat.alpha <= 0) {
                    cutoff = this.chats.IndexOf(chat);
                    break;
                }
            }

            // Removing from the end down to cutoff drops the first transparent line and all older
            // ones.
            if(cutoff != -1) {
                while(this.chats.Count > cutoff) {
                    this.chats.RemoveAt(this.chats.Count - 1).dispose();
                }
            }
        }

        public override void update(GameTime time) {
            int millis = time.ElapsedGameTime.Milliseconds;

            foreach(ChatNode chat in this.chats.Array) {
                chat.time -= millis;
            }

            this.reposition();
        }
    }
}
