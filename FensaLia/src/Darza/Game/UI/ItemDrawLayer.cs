/*
 * Draws groups of inventory slots, registered as arrays, in fixed passes: item sprites with skin
 * effects, then stack counts, then ability cooldowns. Each pass ends with the slot in
 * Slot.Dragging, so that slot appears above the rest. Draw switches the renderer into its
 * game-object batch for items and counts, then restarts the normal batch for cooldowns.
 */
using System.Collections.Generic;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;

namespace FensaLia.Darza.Game.UI
{
    public class ItemDrawLayer : GameObjectLayer
    {
        /// <summary>
        /// Holds references to the caller's arrays, so changes to their contents show on the next
        /// draw. RemoveSlots drops the first matching array by reference, and an array added twice
        /// is drawn twice.
        /// </summary>
        readonly List<Slot[]> _slots = new List<Slot[]>();

        public void AddSlots(Slot[] slots)
        {
            _slots.Add(slots);
        }

        public void RemoveSlots(Slot[] slots)
        {
            _slots.Remove(slots);
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            if (Hidden)
                return;
            // The current batch is ended so the game-object batch can start. Begin(null)
            // afterwards opens a normal batch again for the cooldown overlays and for whatever is
            // drawn after this layer.
            renderer.End();

            renderer.BeginGameObjects();
            DrawChildren(renderer, alpha * Alpha);
            renderer.EndGameObjects(GetParentsHierarchy());
            renderer.Begin(null);

            for (int i = 0; i < _slots.Count; i++)
            {
                var slots = _slots[i];
                foreach (var slot in slots)
                {
                    // The dragged slot is skipped here and drawn last, so nothing covers its
                    // cooldown.
                    if (slot == null || slot == Slot.Dragging || slot.Parent.Hidden)
                        continue;

                    slot.DrawAbilityCooldown(renderer, alpha * Alpha);

                }
            }

            Slot.Dragging?.DrawAbilityCooldown(renderer, alpha * Alpha);
        }

        protected override void DrawChildren(GameRenderer renderer, float alpha)
        {
            if (Hidden || alpha == 0f)
                return;

            for (int j = 0; j < _slots.Count; j++)
            {
                var slots = _slots[j];
                Slot abilitySlot = null;
                for (int i = 0; i < slots.Length; i++)
                {
                    var slot = slots[i];
                    if (slot == null || slot == Slot.Dragging || slot.Parent.Hidden || slot.Hidden)
                        continue;

                    // A slot's own alpha applies only to that slot.
                    float slotAlpha = alpha;
                    if (slot.UseAlpha)
                        slotAlpha *= slot.Alpha;

                    // An ability slot is held back and drawn after the other slots of its array,
                    // so it sits above them.
                    if (slot.Ability)
                        abilitySlot = slot;
                    else
                    {
                        slot.DrawItem(renderer, slotAlpha * Alpha, false);
                        slot.CurrentSkinEffect?.Draw(renderer, slotAlpha);
                    }
                }
                if (abilitySlot != null)
                {
                    float abilityAlpha = abilitySlot.UseAlpha ? alpha * abilitySlot.Alpha : alpha;
                    abilitySlot.DrawItem(renderer, abilityAlpha * Alpha, false);
                    abilitySlot.CurrentSkinEffect?.Draw(renderer, abilityAlpha);
                }
            }

            Slot.Dragging?.DrawItem(renderer, alpha * Alpha, true);
            Slot.Dragging?.CurrentSkinEffect?.Draw(renderer, alpha);

            // Counts get a second pass after every item, the dragged one included, so no later
            // item sprite covers a number.
            for (int j = 0; j < _slots.Count; j++)
            {
                var slots = _slots[j];
                Slot abilitySlot = null;
                for (int i = 0; i < slots.Length; i++)
                {
                    var slot = slots[i];
                    if (slot == null || slot == Slot.Dragging || slot.Parent.Hidden || slot.Hidden)
                        continue;

                    float slotAlpha = alpha;
                    if (slot.UseAlpha)
                        slotAlpha *= slot.Alpha;

                    if (slot.Ability)
                        abilitySlot = slot;
                    else
                    {
                        slot.DrawCount(renderer, slotAlpha * Alpha);
                    }
                }
                if (abilitySlot != null)
                {
                    float abilityAlpha = abilitySlot.UseAlpha ? alpha * abilitySlot.Alpha : alpha;
                    abilitySlot.DrawCount(renderer, abilityAlpha * Alpha);
                }
            }

            Slot.Dragging?.DrawCount(renderer, alpha * Alpha);
        }
    }
}
