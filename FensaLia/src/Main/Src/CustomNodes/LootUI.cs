/*
 * Shows the eight slots of a container the player is looking at, as a 4 by 2 grid between two
 * mirrored shadow sprites. show binds a container, fills the slots and registers them with the
 * GameScene, and hide unbinds and unregisters them. update refreshes the slot contents while a
 * container is bound. Activating a slot asks the server to move that item into the player's first
 * empty inventory slot.
 */
using System;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.Menus.Tabs;
using FensaLia.Data;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Networking.Packets.Clients;
using FensaLia.Networking;
using FensaLia.Main.Src.GameObjects;

namespace FensaLia.Main.Src.CustomNodes
{
    public class LootUI : Node
    {
        public Slot[] slots;

        private Container cont;

        public LootUI(float width)
        {
            slots = new Slot[8];
            float slotsize = width / 4;
            // Slot i sits at x = -2s + s*(i % 4) and y = -s + s*(i / 4), where s is the slot size.
            // This gives two rows of four centred on the node.
            Vector2 start = new Vector2(-slotsize * 2, -slotsize);

            for (int i = 0; i < slots.Length; i++)
            {
                Slot n = new Slot(new Vector2(slotsize), SlotType.generic, i, 0);
                n.position = new Vector2(start.X + slotsize * (i % 4), start.Y + slotsize * (i / 4));
                n.activate = slotActivated;
                addChild(n);

                slots[i] = n;
            }

            Vector2 shadowpos = new Vector2(width * 1.2f, slotsize * 1.1f);
            SpriteNode shadow1 = new SpriteNode(TextureLibrary.equipShadow);
            shadow1.scaleTo(shadowpos);
            shadow1.anchorPoint = new Vector2(0.5f, 1);
            shadow1.layer = -1;
            addChild(shadow1);

            SpriteNode shadow2 = new SpriteNode(TextureLibrary.equipShadow);
            shadow2.scaleTo(shadowpos);
            shadow2.anchorPoint = new Vector2(0.5f, 1);
            shadow2.layer = -1;
            // The second shadow is the first turned half a turn, so the pair frames the grid from
            // above and below.
            shadow2.rotation = (float)Math.PI;
            addChild(shadow2);
        }

        public void slotActivated(Slot s)
        {
            // Does nothing unless a container is bound by show or update.
            if (cont == null) return;

            GameScene g = scene as GameScene;

            for (int i = 0; i < g.map.player.inventory.Length; i++)
            {
                if (g.map.player.inventory[i].IsBlank)
                {
                    SwapPacket sp = new SwapPacket();
                    sp.cont1 = cont.gameId;
                    sp.cont2 = g.map.player.gameId;
                    sp.slot1 = (byte)s.id;
                    // The player's slot number is the inventory index plus 4.
                    sp.slot2 = (byte)(i + 4);
                    Client.shared.Send(sp);
                    return;
                }
            }

            // Reached only when no inventory entry is blank, and shows the message in red.
            g.map.player.message("Inventory Full", 0xFF0000);
        }

        public void update(Src.GameObjects.Container cont)
        {
            // A null container is ignored, and the previous binding and slot contents are kept.
            if (cont != null)
            {
                this.cont = cont;

                for (int i = 0; i < slots.Length; i++)
                {
                    slots[i].owner = cont.gameId;
                    slots[i].setItem(cont.items[i]);
                }
            }
        }

        public void show(Container cont)
        {
            this.cont = cont;

            // Expects the container to have at least eight items, one for each slot.
            for (int i = 0; i < slots.Length; i++)
            {
                slots[i].owner = cont.gameId;
                slots[i].setItem(cont.items[i]);
            }

            (scene as GameScene).addSlots(slots);

            // The slots are registered with the scene before the node is shown.
            hidden = false;
        }

        public void hide()
        {
            cont = null;

            (scene as GameScene).removeSlots(slots);

            hidden = true;
        }
    }
}
