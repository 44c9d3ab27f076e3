/*
 * Shows a trade between the local player and one other player. It lays out eight of the player's
 * inventory slots in two rows below the centre and the other player's eight slots from the start
 * packet mirrored above, each slot with a hidden highlight square. Tapping an own slot toggles it
 * in the offer, sends the whole offer array and restarts a wait bar that keeps Accept disabled; an
 * incoming TradeChangedPacket updates the other side's highlights and also restarts the wait. The
 * backdrop turns red when the offers would not fit in both inventories and green on acceptance.
 * Packet handlers are registered in the constructor and removed in dispose, which cancel calls.
 */
using FensaLia.Data;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameObjects;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus.Tooltips;
using FensaLia.Networking;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking.Packets.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.Menus {
    public class TradeMenu: Node {
        public string otherPlayer;
        private Color green = new Color(0, 291, 0);
        private Color red = new Color(291, 0, 0);
        private ItemNode[] playerItems;
        private ItemNode[] otherItems;
        private SquareNode back;
        /// <summary>
        /// Which of the player's eight slots are offered; the whole array is sent on every change.
        /// </summary>
        private bool[] offer = new bool[8];
        private SquareNode[] playerSelected;
        /// <summary>
        /// Replaced by the array received in each TradeChangedPacket.
        /// </summary>
        private bool[] otherOffer = new bool[8];
        private SquareNode[] otherSelected;
        private ProgressBar wait;
        private RoundedButton accept;
        private bool accepted;
        private bool oAccepted;
        private TradeChatManager chats;

        public TradeMenu(TradeStartPacket pkt, Player player, Vector2 size) {
            var playerPos = new Vector2(size.X * 0.7f, size.Y / 2);

            this.otherPlayer = pkt.name;

            // Full-size dark backdrop on layer -1; it is touchable so taps on empty space close
            // any tooltip.
            back = new SquareNode(size);
            back.layer = -1;
            back.color = Color.Black;
            back.alpha = 0.8f;
            back.anchorPoint = new Vector2(0, 0);
            back.touchable = true;
            back.onTouchBegan = (Node n, TouchLocation t) => {
                (scene as GameScene).closeTooltip();
            };
            addChild(back);

            // Chat lines are anchored near the bottom-left and stack upward from there.
            chats = new TradeChatManager(size.Y * 0.05f, size.X * 0.3f);
            chats.position = new Vector2(size.Y * 0.05f, size.Y - (size.Y * 0.08f));
            addChild(chats);

            playerItems = new ItemNode[8];
            otherItems = new ItemNode[8];
            playerSelected = new SquareNode[8];
            otherSelected = new SquareNode[8];

            // pad is one slot's side, 15% of the height; columns x 0 to 3 centre at -1.5, -0.5,
            // 0.5 and 1.5 pads from playerPos.X.
            var pad = size.Y * 0.15f;
            for (int i = 0; i < playerItems.Length; i++) {
                // x and y are declared in each iteration, so the closure's x + y * 4 gives back
                // this slot's index i.
                int x = i % 4, y = i / 4;
                var p = new ItemNode(Item.Blank, SlotType.generic);
                p.scale = new Vector2(pad / p.src.Height);
                // Player rows start 22% of the height below centre and run downward; the other
                // player's rows mirror them upward, with row 1 farthest from centre.
                p.position = new Vector2(
                    playerPos.X - (pad * 2) + (pad * x) + pad / 2,
                    playerPos.Y + size.Y * 0.22f + pad * y
                );
                p.setItem(player.inventory[i]);
                addChild(p);

                // Soulbound items are dimmed, and change refuses to offer them.
                if (p.i.Soulbound) {
                    p.alpha = 0.5f;
                }
                playerItems[i] = p;
                p.touchable = true;
                p.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                    if (c) {
                        change(x + y * 4);
                    }
                };

                var playerHighlight = new SquareNode(new Vector2(pad));
                playerHighlight.color = Color.LightGray;
                playerHighlight.alpha = 0.8f;
                playerHighlight.hidden = true;
                playerHighlight.position = p.position;
                playerHighlight.layer = -1;
                addChild(playerHighlight);
                playerSelected[i] = playerHighlight;

                var o = new ItemNode(Item.Blank, SlotType.generic);
                o.scale = new Vector2(pad / o.src.Height);
                o.position = new Vector2(
                    playerPos.X - (pad * 2) + (pad * x) + pad / 2,
                    playerPos.Y - size.Y * 0.22f - pad * y
                );
                // The other side is filled from pkt.items at indexes 0 to 7.
                o.setItem(pkt.items[i]);
                addChild(o);
                if (o.i.Soulbound) {
                    o.alpha = 0.5f;
                }
                otherItems[i] = o;
                o.touchable = true;
                o.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                    // Only non-blank items of the other player open a tooltip, placed one layer
                    // above this menu.
                    if (c && !o.i.IsBlank) {
                        (scene as GameScene).showTooltip(new ItemToolTip(o.i, new Vector2(scene.size.X * 0.4f, scene.size.Y), false), layer + 1);
                    }
                };

                var otherHighlight = new SquareNode(new Vector2(pad));
                otherHighlight.color = Color.LightGray;
                otherHighlight.alpha = 0.8f;
                otherHighlight.hidden = true;
                otherHighlight.position = o.position;
                otherHighlight.layer = -1;
                addChild(otherHighlight);
                otherSelected[i] = otherHighlight;
            }

            accept = new RoundedButton(size.Y * 0.1f);
            accept.position = new Vector2(
                playerPos.X - size.Y * 0.25f,
                playerPos.Y
            );
            accept.touchable = true;
            accept.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                // Accept needs the wait to finish, because the button stays untouchable until
                // then, and a valid offer; it turns the backdrop green at once and sends Accepted.
                if (c && valid) {
                    back.color = green;
                    accepted = true;
                    Client.shared.Send(new TradeResultPacket {
                        status = Networking.Packets.Clients.TradeStatus.Accepted
                    });
                }
            };
            accept.title = "Accept";
            addChild(accept);

            // The wait bar is as wide as the accept button and sits just below it.
            wait = new ProgressBar(accept.width, Color.White);
            wait.set(0);
            wait.position = new Vector2(
                accept.position.X,
                accept.position.Y + (size.Y * 0.1f)
            );
            addChild(wait);

            var cancel = new RoundedButton(size.Y * 0.1f);
            cancel.position = new Vector2(
                playerPos.X + size.Y * 0.25f,
                playerPos.Y
            );
            cancel.touchable = true;
            cancel.onTouchEnd = (Node n, TouchLocation t, bool c) => {
                if (c) {
                    this.cancel(true);
                }
            };
            cancel.title = "Cancel";
            addChild(cancel);
            
            // Label with the other player's name above the button row.
            var ln = new LabelNode();
            ln.bold = true;
            ln.textSize = size.Y * 0.1f;
            ln.position = new Vector2(
                playerPos.X,
                playerPos.Y - size.Y * 0.12f
            );
            ln.text = pkt.name;
            addChild(ln);

            PacketHandler.AddHandler(Networking.Packets.PacketType.TRADECHANGED, this.handleTradeChanged);
            PacketHandler.AddHandler(Networking.Packets.PacketType.TRADERES, this.handleTradeResult);

            // The wait also runs when the menu opens, so Accept starts disabled.
            resetWait();
        }

        public void stepChats() {
            chats.Reposition();
        }

        public void processChat(string Owner, string Text) {
            chats.MakeChat(Owner, Text);
        }

        public override void dispose() {
            base.dispose();
            PacketHandler.RemoveHandler(Networking.Packets.PacketType.TRADECHANGED, this.handleTradeChanged);
            PacketHandler.RemoveHandler(Networking.Packets.PacketType.TRADERES, this.handleTradeResult);
        }

        /// <summary>
        /// Both inventories must have room: the other side's empty slots plus the slots it gives
        /// away must cover what this player offers, and the reverse. Example: the other side has 1
        /// empty slot and offers nothing while this player offers 2, so 1 + 0 &gt;= 2 fails, the
        /// backdrop turns red and Accept does nothing.
        /// </summary>
        bool valid {
            get {
                var oOpen = otherOpen;
                var oOfferCount = otherOfferCount;
                var open = myOpen;
                var offerCount = myOfferCount;
                return (oOpen + oOfferCount) >= offerCount && (open + offerCount) >= oOfferCount;
            }
        }

        void change(int index) {
            // Blank and soulbound slots can't be toggled.
            if (playerItems[index].i.IsBlank || playerItems[index].i.Soulbound) {
                return;
            }
            offer[index] = !offer[index];
            playerSelected[index].hidden = !offer[index];
            Client.shared.Send(new TradeChangedPacket {
                offer = offer,
            });
            // Any own change clears both local acceptance flags and restarts the wait below.
            accepted = false;
            oAccepted = false;

            back.color = valid ? Color.Black : red;

            resetWait();
        }

        /// <summary>
        /// Disables and greys Accept, then animates the bar from empty to full, and the completion
        /// callback enables Accept again. It runs on opening and after every change from either
        /// side, so each change restarts the wait.
        /// </summary>
        void resetWait() {
            accept.touchable = false;
            accept.color = Color.Gray;
            wait.set(0);
            wait.moveTo(1f, 3f, () => {
                accept.touchable = true;
                accept.color = Color.White;
            });
        }

        int otherOpen {
            get {
                int open = 0;
                for (int i = 0; i < otherItems.Length; i++) {
                    // Blank slots count as free space for incoming items.
                    if (otherItems[i].i.IsBlank) { open++; }
                }
                return open;
            }
        }

        int myOpen {
            get {
                int open = 0;
                for (int i = 0; i < playerItems.Length; i++) {
                    if (playerItems[i].i.IsBlank) { open++; }
                }
                return open;
            }
        }

        int otherOfferCount {
            get {
                int count = 0;
                for (int i = 0; i < otherOffer.Length; i++) {
                    if (otherOffer[i]) { count++; }
                }
                return count;
            }
        }

        int myOfferCount {
            get {
                int count = 0;
                for (int i = 0; i < offer.Length; i++) {
                    if (offer[i]) { count++; }
                }
                return count;
            }
        }

        /// <summary>
        /// send is true for a cancel started here and false when reacting to a received
        /// TradeResultPacket.
        /// </summary>
        public void cancel(bool send) {
            if (send) {
                Client.shared.Send(new TradeResultPacket {
                    status = Networking.Packets.Clients.TradeStatus.Canceled,
                });
            }
            // Restores the chat button to the ability button's layer and clears the scene's
            // reference to this menu before disposal.
            if (this.scene != null) {
                (this.scene as GameScene).chatButton.layer = (this.scene as GameScene).ability.layer;
                (this.scene as GameScene).tradeMenu = null;
            }
            dispose();
        }

        public bool handleTradeChanged(Packet packet) {
            var pkt = packet as TradeChangedPacket;
            // The loop follows the received array's length while indexing the eight highlight
            // squares.
            otherOffer = pkt.offer;
            for (int i = 0; i < otherOffer.Length; i++) {
                otherSelected[i].hidden = !otherOffer[i];
            }

            // Green shows the other side's acceptance; otherwise the colour reflects validity with
            // the new offer counts.
            if (pkt.accepted) {
                back.color = green;
            } else {
                back.color = valid ? Color.Black : red;
            }
            oAccepted = pkt.accepted;

            resetWait();

            return false;

        }

        public bool handleTradeResult(Packet packet) {
            var pkt = packet as TradeResultPacket;
            if (pkt.status == Networking.Packets.Clients.TradeStatus.Accepted) {
                // Both statuses close the menu without sending anything back.
                cancel(false);
            } else {
                cancel(false);
            }
            return false;
        }

        /// <summary>
        /// Newest chat goes to index 0. Reposition stacks chats upward from the manager's origin,
        /// each above the previous by its height plus 20% of the text height, and disposes any past
        /// the sixth.
        /// </summary>
        private class TradeChatManager : Node {
            private Vector2 chatSize;
            private System.Collections.Generic.List<TradeChatItem> Chats = new System.Collections.Generic.List<TradeChatItem>();

            public TradeChatManager(float TextHeight, float Width) {
                chatSize = new Vector2(Width, TextHeight);
            }

            public void MakeChat(string Owner, string Text) {
                var item = new TradeChatItem(chatSize.Y, chatSize.X, Owner, Text);
                addChild(item);
                Chats.Insert(0, item);
                Reposition();
            }

            public void Reposition() {
                var currY = 0f;
                for (var i = 0; i < Chats.Count; i++) {
                    var chat = Chats[i];
                    currY -= chat.height + (chatSize.Y * 0.2f);
                    chat.position.Y = currY;
                    if (i >= 6) {
                        chat.dispose();
                        // i-- keeps the loop on the same index after a removal, so every entry
                        // past the sixth is dropped in one pass.
                        Chats.RemoveAt(i--);
                    }
                }
            }
        }

        private class TradeChatItem : Node {
            public float Time = 0f;
            private LabelNode OwnerLabel;
            private ParagraphNode TextLabel;

            /// <summary>
            /// Owner name in green on top, with the message paragraph 1.2 text heights below it.
            /// </summary>
            public TradeChatItem(float Height, float Width, string Owner, string Text) {
                this.OwnerLabel = new LabelNode();
                this.OwnerLabel.color = new Color(40, 255, 40);
                this.OwnerLabel.text = Owner;
                this.OwnerLabel.textSize = Height;
                this.OwnerLabel.hAlign = HorizontalAlignment.Left;
                this.OwnerLabel.vAlign = VerticalAlignment.Top;
                this.OwnerLabel.bold = true;
                this.OwnerLabel.outlined = true;
                addChild(this.OwnerLabel);

                this.TextLabel = new ParagraphNode();
                this.TextLabel.paragraphWidth = Width;
                this.TextLabel.allowNextLineCharacter = false;
                this.TextLabel.textSize = Height;
                this.TextLabel.text = Text;
                this.TextLabel.hAlign = HorizontalAlignment.Left;
                this.TextLabel.vAlign = VerticalAlignment.Top;
                this.TextLabel.position.Y = Height * 1.2f;
                this.TextLabel.bold = true;
                this.TextLabel.outlined = true;
                addChild(this.TextLabel);
            }

            /// <summary>
            /// Runs from the top of the owner label to the bottom of the paragraph; Reposition uses
            /// it for spacing.
            /// </summary>
            public float height {
                get { return this.TextLabel.position.Y + this.TextLabel.size.Y; }
            }
        }
    }
}
