/*
 * Shows the contents of the nearest container next to the player as a panel of eight slots in a
 * 4×2 grid. Each frame, Update picks the closest container under distance 1 and passes it to
 * SetContainer. SetContainer does nothing when the container is unchanged. Otherwise it moves the
 * glow highlight to the new object, animates the panel in or out, binds the slots, and registers
 * or unregisters them with the UI item layer. While a container is shown, its item events are
 * routed to ItemEvent so individual slots refresh.
 */
namespace FensaLia.Darza.Game.UI
{
    using Data;
    using Graphics;
    using Nodes;
    using Nodes.Actions;
    using FensaLia;
    using FensaLia.Darza.Game.Objects;
    using FensaLia.Darza.Game.Objects.Components;
    using FensaLia.Darza.Game.Objects.Entities;
    using JalbeVia.Data;
    using JalbeVia.Structures;
    using Microsoft.Xna.Framework;

    public class ContainerDisplay : SpriteNode
    {
        private readonly World _world;
        /// <summary>
        /// Must be assigned before SetContainer can act; while UI.ItemLayer is null, container
        /// changes are ignored.
        /// </summary>
        public GameUI UI;

        private readonly Slot[] _slots = new Slot[8];

        private IContainer _container;
        /// <summary>
        /// _closest is the game object of the current container and _prev the one before it; they
        /// decide which object glows.
        /// </summary>
        private GameObject _prev;
        private GameObject _closest;
        private float _marginSize = 0;

        public bool ClosestExists => _closest != null;

        public ContainerDisplay(World world, float slotHeight)
            : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Ground_Shadow)
        {
            this._world = world;
            this._marginSize = slotHeight;
            // With slotHeight 50 the panel is 50 × 4.6 + 100 = 330 wide and 50 × 2.2 + 100 = 210
            // tall.
            this.Size = new Vector2((slotHeight * 4.6f) + (this._marginSize * 2), (slotHeight * 2.2f) + (this._marginSize * 2));

            float offsetX = this._marginSize;
            float offsetY = -this._marginSize;

            for (int i = 0; i < 8; i++)
            {
                _slots[i] = this.CreateSlot(i, slotHeight, offsetX, offsetY);
            }

            // The panel starts at half scale and hidden, so the first time it is shown the ScaleTo
            // action grows it to full size.
            this.Scale = new Vector3(0.5f);
            this.Hidden = true;
            this.Color = Color.Black;

            this.Position = new Vector3(0, -10, 0);
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);

            // After a resize, slot size equals the margin, 6% of the screen height; a
            // 1000-pixel-tall screen gives 60.
            this._marginSize = height * 0.06f;
            this.Size = new Vector2((this._marginSize * 4.6f) + (this._marginSize * 2), (this._marginSize * 2.2f) + (this._marginSize * 2));

            this.ResizeSlots(this._marginSize);
            this.RepositionSlots();
        }

        private void ResizeSlots(float slotHeight)
        {
            for (int i = 0; i < 8; i++)
            {
                // Slots holding no item are drawn at 70% of the slot size; DefaultSize still
                // records the full size.
                if (_slots[i].Item == Item.Blank)
                {
                    _slots[i].Size = new Vector2(slotHeight * 0.7f);
                }
                else
                {
                    _slots[i].Size = new Vector2(slotHeight);
                }

                _slots[i].DefaultSize = slotHeight;
            }
        }

        private void RepositionSlots()
        {
            float offsetX = _marginSize;

            for (int i = 0; i < 8; i++)
            {
                // Slot i goes in column i % 4 and row i / 4, so slots 0 to 3 form the top row and
                // 4 to 7 the row below.
                int x = i % 4;
                int y = i / 4;

                // This is the same grid formula CreateSlot uses, with the margin as slot size.
                _slots[i].Position = new Vector3(offsetX + (x * _marginSize * 1.2f) + _marginSize / 2, offsetX - ((y * _marginSize * 1.2f) + _marginSize / 2), 0);
            }
        }

        private Slot CreateSlot(int id, float size, float sx, float sy)
        {
            int x = id % 4;
            int y = id / 4;

            var slot = new Slot(id, size, SlotType.Default, TextureManager.GetSlotTypeSprite(SlotType.Default), false);
            slot.ParentAnchor = new Vector2(0f, .5f);
            // With size 50 and margin 50, slot 5 (column 1, row 1) lands at x = 50 + 60 + 25 = 135
            // and y = 50 − 60 − 25 = −35.
            slot.Position = new Vector3(sx + x * (size * 1.2f) + (size / 2), sx - y * (size * 1.2f) - (size / 2), 0);

            this.AddChild(slot);
            return slot;
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);

            if (this._world.Player == null) return;
            var player = this._world.Player;

            // Starting at 1 means only containers strictly closer than 1 are picked; if none are,
            // null is passed and the panel closes.
            float dist = 1f;
            IContainer obj = null;
            foreach (var o in this._world.Containers)
            {
                float newDist = o.Distance(player);
                if (newDist < dist)
                {
                    obj = o;
                    dist = newDist;
                }
            }

            this.SetContainer(obj);
        }

        private void SetContainer(IContainer container)
        {
            // Returning early when the container is unchanged makes the per-frame call cheap and
            // stops the animations from restarting.
            if (this._container == container || this.UI.ItemLayer == null) return;

            // A null container gives id −1, which is then passed to GetGameObject.
            int gameID = -1;
            if (container != null)
            {
                gameID = container.GetGameId();
            }

            _prev = _closest;
            _closest = _world.GetGameObject(gameID);

            if (container == null)
            {
                // Fades the glow of the object that was highlighted back to black over 0.35 s.
                _prev?.RunAction(NodeAction.LerpTo(0.35f, StepModifier.EaseOut, Color.White, Color.Black, (color, node) => ((GameObject)node).GlowColor = color));
                if (!this.Hidden)
                {
                    this.RemoveAllActions();
                    // Closing shrinks the panel to 0.1 scale, fades the slots to half alpha, then
                    // hides it and unregisters the slots from the item layer and from Slot.
                    this.RunAction(NodeAction.ScaleTo(0.1f, StepModifier.EaseOut, 0.1f));
                    this.RunAction(NodeAction.Sequence(
                        NodeAction.FadeOut(0.1f, StepModifier.EaseOut, (step) =>
                        {
                            foreach (var slot in _slots)
                            {
                                slot.Alpha = step;
                            }
                        },
                        0.5f),
                        NodeAction.RunAction(() =>
                        {
                            this.Hidden = true;
                            this.UI.ItemLayer.RemoveSlots(_slots);
                            Slot.RemoveSlots(_slots);
                        })));
                    this.RunAction(NodeAction.MoveYTo(this.Position.Y - 10, StepModifier.EaseOut, 0.3f));

                    // An event will be waiting for this container if it gets closed, so we must clear it.
                    _container.ClearItemEvent();
                }

                // Dragging is stopped on every slot so nothing stays attached to a panel that is
                // going away.
                foreach (Slot slot in this._slots)
                {
                    slot.RemoveDragging();
                    slot.UseAlpha = true;
                    slot.AlphaOutline = true;
                }

                _container.ClearItemEvent();
            }
            else
            {
                if (_prev != null && _prev != _closest)
                {
                    _prev.RunAction(NodeAction.LerpTo(0.35f, StepModifier.EaseOut, Color.White, Color.Black, (color, node) => ((GameObject)node).GlowColor = color));
                }

                // The newly nearest object's glow eases to the hover colour over 0.35 s.
                _closest?.RunAction(NodeAction.LerpTo(0.35f, StepModifier.EaseOut, Color.White, UIColors.ActivatableHover, (color, node) => ((GameObject)node).GlowColor = color));

                this.RemoveAllActions();

                // The position is reset before the rise, so the panel always moves up 10 from 0,
                // whatever state an interrupted close left it in.
                this.Position = new Vector3(0, 0, 0);
                this.RunAction(NodeAction.FadeIn(0.1f, StepModifier.Ease, 0.5f));
                this.RunAction(NodeAction.ScaleTo(1f, StepModifier.Ease, 0.1f));
                this.RunAction(NodeAction.MoveYTo(this.Position.Y + 10, StepModifier.Ease, 0.3f));
                this.Hidden = false;

                int ownerId = container.GetGameId();
                foreach (Slot slot in this._slots)
                {
                    slot.OwnerId = ownerId;
                    slot.Container = container;
                    slot.CloseTooltip();
                    slot.UseAlpha = false;
                    slot.AlphaOutline = false;
                    slot.Alpha = 1;
                }

                // Slots are registered only when moving from no container to one; removing them
                // first keeps them from being registered twice.
                if (_container == null)
                {
                    this.UI.ItemLayer.RemoveSlots(this._slots);
                    Slot.RemoveSlots(_slots);

                    this.UI.ItemLayer.AddSlots(_slots);
                    Slot.AddSlots(_slots);
                }

                for (int i = 0; i < _slots.Length; i++)
                {
                    // All eight slots are filled from the new container, index for index.
                    _slots[i].SetItem(container.GetItem(i));
                }

                // Clear in case the UI is in action.
                _container?.ClearItemEvent();

                // From here on, changes to the container's items arrive through ItemEvent.
                container.AddItemEvent(ItemEvent);
            }

            this._container = container;
        }

        private void ItemEvent(int i, Item item)
        {
            // Indices outside 0 to 7 are ignored.
            if (i < 0 || i >= _slots.Length) return;
            _slots[i].SetItem(item);
        }
    }
}
