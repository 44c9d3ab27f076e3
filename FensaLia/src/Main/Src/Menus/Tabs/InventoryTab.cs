/*
 * Builds the inventory panel: a row of four equipment slots over a drop shadow, and a column of
 * eight inventory slots, all mirroring the local player's equips and inventory. Slot ids form one
 * index space, 0 to 3 for equipment and 4 to 11 for inventory, and the packets sent from
 * slotActivated and from the slots themselves address slots by these ids. onEnter hands both
 * arrays to the GameScene, takes the equipment slot types from the character description and fades
 * the equipment row in; onExit reverses this. update copies the owner id and items from the player
 * every frame, so the slots show the player's current state rather than changing themselves.
 */
using FensaLia.Data;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameScenes;
using FensaLia.Networking;
using FensaLia.Networking.Packets.Clients;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main.Src.Menus.Tabs {
    public class InventoryTab : Tabs.Tab {
        /// <summary>
        /// Equipment slots with ids 0 to 3; index i shows player.equips[i] and takes SlotTypes[i]
        /// from the character description on enter.
        /// </summary>
        public Tabs.Slot[] equip_slots;
        public Tabs.Slot[] inv_slots;

        private SpriteNode _equipShadow;

        /// <summary>
        /// onEnter reads the player's character description without a null check, so the tab may
        /// only open while a player exists.
        /// </summary>
        public override bool canOpen(Scene scene) {
            return (scene as GameScene).map.player != null;
        }

        /// <summary>
        /// The base panel gets only 12 percent of the given width, while the slots are laid out
        /// from the full size, to the left of the panel origin.
        /// </summary>
        public InventoryTab(Vector2 size)
            : base(new Vector2(size.X * 0.12f, size.Y)) {

            equip_slots = new Tabs.Slot[4];
            // Eight slot heights fill the whole height: size.Y of 800 gives 100-pixel slots and
            // inventory rows at y -400, -300, up to 300.
            float slotSize = size.Y / 8;
            // Starting two slots left of -size.X/2 centres the four-slot row on that x, along the
            // bottom edge.
            float minX = -size.X / 2 - slotSize * 2;
            for (int i = 0; i < equip_slots.Length; i++) {
                Tabs.Slot slot = new Slot(new Vector2(slotSize), SlotType.generic, i, 0);
                slot.position = new Vector2(minX + slotSize * i, size.Y / 2 - slotSize);
                slot.player = true;
                addChild(slot);
                // Equipment slots are not registered through addElement; they start invisible and
                // onEnter fades them in instead.
                slot.alpha = 0;
                equip_slots[i] = slot;
            }

            _equipShadow = new SpriteNode(TextureLibrary.equipShadow);
            _equipShadow.position = new Vector2((-size.X) / 2, size.Y / 2);
            _equipShadow.anchorPoint = new Vector2(0.5f, 1);
            // The shadow sits behind the row on layer -1, bottom-centred under it and scaled to
            // 1.2 slot heights.
            _equipShadow.scale = new Vector2(slotSize * 1.2f / _equipShadow.texture.Height);
            _equipShadow.layer = -1;
            _equipShadow.alpha = 0;
            addChild(_equipShadow);
            

            inv_slots = new Tabs.Slot[8];
            for (int i = 0; i < inv_slots.Length; i++) {
                // Inventory ids start at 4 so they follow the four equipment ids.
                Tabs.Slot slot = new Tabs.Slot(new Vector2(slotSize), Data.SlotType.generic, i + 4, 0);
                slot.position = new Vector2(-slot.size.X * 1.5f, -size.Y / 2 + slot.size.Y * i);
                slot.player = true;
                addChild(slot);
                addElement(slot);
                inv_slots[i] = slot;
                // Only inventory slots get this handler; equipment slots keep a null activate.
                slot.activate = slotActivated;
            }
        }

        /// <summary>
        /// Called by a slot on a double tap. A consumable sends a UseItemPacket for the slot id.
        /// Equipment in an inventory slot is moved with a SwapPacket inside the player's own
        /// container, to the first equipment slot whose character slot type equals the item's. For
        /// example, if SlotTypes[2] matches, slot 6 swaps with slot 2.
        /// </summary>
        public void slotActivated(Slot s) {
            if (s.item.IsBlank) return;
            ItemStruct item = s.item.Struct;
            if (item.Consumable) {
                UseItemPacket p = new UseItemPacket();
                p.position = Vector2.Zero;
                p.slotId = (byte)s.id;
                Client.shared.Send(p);
            } else if (item is EquipmentStruct) {
                // Ids below 4 are equipment slots already, so double-tapping worn equipment does
                // nothing.
                if (s.id < 4) return;
                GameObjects.Player player = (scene as GameScene).map.player;
                if (player == null) return;
                CharacterStruct chstruct = (player.desc as CharacterStruct);
                for (int i = 0; i < chstruct.SlotTypes.Length; i++) {
                    if ((byte)chstruct.SlotTypes[i] == item.SlotType) {
                        SwapPacket p = new SwapPacket();
                        p.cont1 = player.gameId;
                        p.cont2 = player.gameId;
                        p.slot1 = (byte)s.id;
                        p.slot2 = (byte)i;
                        Client.shared.Send(p);
                        break;
                    }
                }
            }
        }

        public override void onAdd() {
            base.onAdd();
        }

        public override void onEnter(Callback call) {
            GameScene gs = (scene as GameScene);
            gs.addSlots(equip_slots);
            gs.addSlots(inv_slots);
            // types needs at least four entries, one for each equipment slot.
            SlotType[] types = (gs.map.player.desc as CharacterStruct).SlotTypes;
            for (int i = 0; i < equip_slots.Length; i++) {
                equip_slots[i].slotType = types[i];
            }
            _equipShadow.run(GAction.fadeIn(0.3f, StepType.easeInSin));
            for (int i = 0; i < equip_slots.Length; i++) {
                equip_slots[i].run(GAction.fadeIn(0.3f, StepType.easeInSin));
            }
            base.onEnter(call);
        }

        public override void onExit(Callback call) {
            (scene as GameScene).removeSlots(equip_slots);
            (scene as GameScene).removeSlots(inv_slots);
            _equipShadow.run(GAction.fadeOut(0.3f, StepType.easeOutSin));
            for (int i = 0; i < equip_slots.Length; i++) {
                equip_slots[i].run(GAction.fadeOut(0.3f, StepType.easeOutSin));
            }
            base.onExit(call);
        }

        /// <summary>
        /// Runs every frame. player.equips must hold at least 4 entries and player.inventory at
        /// least 8 for these loops.
        /// </summary>
        public override void update() {
            base.update();
            if (scene != null) {
                GameScene gs = (scene as GameScene);
                if (gs.map.player != null) {
                    for (int i = 0; i < equip_slots.Length; i++) {
                        equip_slots[i].owner = gs.map.player.gameId;
                    }
                    for (int i = 0; i < inv_slots.Length; i++) {
                        inv_slots[i].owner = gs.map.player.gameId;
                    }
                    for (int i = 0; i < equip_slots.Length; i++) {
                        equip_slots[i].setItem(gs.map.player.equips[i]);
                    }
                    for (int i = 0; i < inv_slots.Length; i++) {
                        inv_slots[i].setItem(gs.map.player.inventory[i]);
                    }
                }
            }
        }

    }

}
