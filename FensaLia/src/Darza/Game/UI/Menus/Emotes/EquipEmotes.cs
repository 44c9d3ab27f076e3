/*
 * Lays out eight emote slots in a row, each shifted right by one slot width, and all sharing one
 * game-object layer. Slots get numbers from 1 to 8. SetOnEmoteSlotSelected installs one callback
 * on every slot, and SetType passes an emote type to the slot at a 0-based index.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace FensaLia.Darza.Game.UI.Menus.Emotes
{
    public class EquipEmotes : Node
    {
        public EmoteSlot[] EmoteSlots;

        public EquipEmotes() : base()
        {
            SortFunction = SortFunction.Layer;

            GameObjectLayer gol = new();
            gol.Layer = 100000;
            AddChild(gol);

            EmoteSlots = new EmoteSlot[8];
            for (int i = 0; i < 8; i++)
            {
                // Slots are numbered from 1, so array index 0 holds slot 1.
                var emoteSlot = new EmoteSlot(i + 1, gol);
                emoteSlot.Position = new(emoteSlot.Size.X * i, 0, 0);
                emoteSlot.ParentAnchor = new(0, 0.5f);
                emoteSlot.Origin = new(0, 0.5f);
                AddChild(emoteSlot);
                EmoteSlots[i] = emoteSlot;
            }

            // The total width takes slot 0's size as the size of all eight slots.
            Size = new(EmoteSlots[0].Size.X * 8, EmoteSlots[0].Size.Y);
            gol.Size = Size;
        }

        public void SetOnEmoteSlotSelected(Action<int> callback)
        {
            foreach (var slot in EmoteSlots)
                slot.OnEmoteSelected = callback;
        }

        public void SetType(int index, short type)
        {
            // The index is 0-based, 0 to 7; any other value throws IndexOutOfRangeException.
            EmoteSlots[index].SetEmote(type);
        }
    }
}
