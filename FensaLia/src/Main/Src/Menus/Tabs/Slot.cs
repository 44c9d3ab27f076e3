/*
 * A draggable item cell drawn by an ItemNode icon. A touch claims the static SlotInUse lock, and
 * moving more than 5 percent of screen height turns it into a drag with the icon following the
 * finger. On release, a drag either swaps with the slot that scene.slotAt finds under the finger
 * or sends a DropPacket. A tap shows an ItemToolTip, and a quick second tap calls activate. After
 * a gesture the slot only sends packets; its item changes only through setItem. Touch state lives
 * in locals captured by the handlers, so each slot has its own copy.
 */
using FensaLia.Data;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Main.Src.Menus.Tooltips;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Src.Menus.Tabs {

    public class Slot : Node {

        /// <summary>
        /// Shared by every Slot, so only one slot can be pressed or dragged at a time; only the
        /// slot that set it clears it at touch end.
        /// </summary>
        public static bool SlotInUse;

        public Item item;
        private ItemNode node;

        public SlotType slotType {
            get {
                return node.type;
            }
            // The item is applied again so the icon redraws for the new type.
            set {
                node.type = value;
                node.setItem(item);
            }
        }

        public Vector2 size;
        /// <summary>
        /// -1 stands for the local player's container and is resolved to the player's gameId when a
        /// swap is sent.
        /// </summary>
        public int owner = -1;
        public int id;

        /// <summary>
        /// Only slots with this flag can drop their item to the ground.
        /// </summary>
        public bool player;
        /// <summary>
        /// Called on a double tap; may be null.
        /// </summary>
        public SlotActivated activate;

        public Slot(Vector2 size, SlotType type, int id, int owner) : base() {
            this.size = size;
            this.id = id;
            this.owner = owner;
            node = new ItemNode(Item.Blank, type);
            // The icon is centred in the slot and scaled to the slot height; tscale keeps that
            // scale so it can be restored after a drag.
            node.position = size * 0.5f;
            node.touchable = true;
            node.scale = new Vector2(size.Y / node.src.Height);
            Vector2 tscale = node.scale;
            Vector2 start = Vector2.Zero;
            item = Item.Blank;
            bool inUse = false;
            bool moving = false;
            node.onTouchBegan = (n, t) => {
                // Touches on a blank slot, or while another slot is pressed, are ignored.
                if (SlotInUse || item.IsBlank) return;
                inUse = true;
                SlotInUse = true;
                moving = false;
                // The start point is stored in local coordinates, and layer 1 draws this slot
                // above its neighbours during the gesture.
                start = fromScene(t.Position);
                layer = 1;
            };
            node.onTouchMoved = (n, t) => {
                if (inUse) {
                    if (!moving) {
                        // Until the finger passes this distance from the start, the icon stays
                        // where it is.
                        if (Vector2.Distance(toScene(start), t.Position) > MainGame.ScreenSize.Y * 0.05f) {
                            moving = true;
                        } else return;
                    }
                    node.scale = tscale * 1.5f;
                    // Keeps the grab offset: the icon moves by the finger's displacement from
                    // start.
                    node.position = fromScene(t.Position) - start + size * 0.5f;
                }
            };
            int lastTime = 0;
            node.onTouchEnd = (n, t, c) => {
                if (!inUse) return;
                if (!moving) {
                    int time = (scene as GameScene).lastTime;
                    // A tap less than 1000 units of scene.lastTime after the previous one
                    // activates, and subtracting 1000 stops a third tap from counting. For
                    // example, taps at 5000 and 5600 activate and leave lastTime at 4000, so a tap
                    // at 5900 only records 5900.
                    if (time - lastTime < 1000) {
                        activate?.Invoke(this);
                        lastTime -= 1000;
                    } else {
                        lastTime = time;
                    }

                    // The tooltip opens on every tap that holds an item, including the one that
                    // activates.
                    if (!item.IsBlank) {
                        (scene as GameScene).showTooltip(new ItemToolTip(item, new Vector2(scene.size.X * 0.4f, scene.size.Y), true), 12);
                    }
                } else {
                    if (scene != null) {
                        Vector2 p = t.Position;
                        Slot slot = (scene as GameScene).slotAt(p);
                        if (slot != null) {
                            swap(slot);
                        } else if (p.X < MainGame.ScreenSize.X * 0.85f && p.Y < MainGame.ScreenSize.Y * 0.76f && 
                                    player) {
                                Client.shared.Send(new DropPacket() { 
                                    slot = (byte)this.id
                                });
                        }
                    }
                }
                // Every handled touch end releases the lock and restores the icon's position,
                // scale and layer.
                SlotInUse = false;
                inUse = false;
                node.position = size * 0.5f;
                node.scale = tscale;
                layer = 0;
            };
            addChild(node);
        }

        /// <summary>
        /// A generic slot accepts any item; any other slot needs an exact type match.
        /// </summary>
        private bool canSwap(SlotType item, SlotType slot) {
            if (slot == SlotType.generic) {
                return true;
            }
            if (slot == item) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both items must fit the other slot, and blank items always pass. For example, a sword in
        /// slot 5 dragged onto equipment slot 0 of a matching type sends cont1 = cont2 = player id,
        /// slot1 5, slot2 0.
        /// </summary>
        public void swap(Slot other) {
            if (scene == null) return;
            GameScene gs = (scene as GameScene);
            if (gs.map.player == null) return;
            if (item.IsBlank || canSwap((SlotType)item.Struct.SlotType,  other.slotType)) {
                if (other.item.IsBlank || canSwap((SlotType)other.item.Struct.SlotType, this.slotType)) {
                    SwapPacket p = new SwapPacket();
                    p.cont1 = (owner == -1 ? gs.map.player.gameId : owner);
                    p.cont2 = (other.owner == -1 ? gs.map.player.gameId : other.owner);
                    p.slot1 = (byte)id;
                    p.slot2 = (byte)other.id;
                    Client.shared.Send(p);
                }
            }
        }

        /// <summary>
        /// Rectangle in the parent's coordinates with position as the top-left corner; border
        /// points count as outside.
        /// </summary>
        public override bool contains(Vector2 point) {
            return (point.X > position.X && point.X < position.X + size.X &&
                        point.Y > position.Y && point.Y < position.Y + size.Y);
        }

        public void setItem(Item item) {
            node.setItem(item);
            this.item = item;
        }

    }

}
