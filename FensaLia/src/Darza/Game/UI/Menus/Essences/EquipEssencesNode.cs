/*
 * Shows the player's three essence slots in a row, each holding one entry of the player's equipped
 * essences, and lets the player select, clear or try to buy a slot. While it is in a scene, the
 * container listens for the server's essence-update packet. It applies each received essence to
 * its slot on the main thread without sending anything back, then raises EssencesUpdated. Changes
 * the player makes go through SetEssence with sendPacket true, which sends an edit packet with the
 * slot index and type, marked as a drop when the type is None. The callback set by
 * SetOnEssenceSelect receives the slot index when a slot is selected and -1 when a slot is
 * cleared.
 */
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Data;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Net.Sockets;
using System.Xml.Linq;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using FensaLia.Darza.Game.Objects;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;

namespace FensaLia.Darza.Game.UI.Menus.Essences
{
    /// <summary>
    /// Owns the slots and one GameObjectLayer that every slot registers its sprites and labels with
    /// through AddDrawOnly.
    /// </summary>
    public class EquipEssencesNode : Node
    {
        public EssenceSlotNode[] Slots;
        public const int MaxEssenceSlots = 3;
        private GameObjectLayer _gol;
        public EquipEssencesNode(Vector2 size)
        {
            SortFunction = SortFunction.Layer;
            
            Slots = new EssenceSlotNode[MaxEssenceSlots];

            // One layer shared by all slots and their price and count labels; its Layer value
            // orders it among this node's children, which are sorted by layer.
            _gol = new GameObjectLayer();
            _gol.Layer = 1000;
            AddChild(_gol);

            // The counter is a byte because EssenceSlotNode takes its index as a byte.
            for (byte i = 0; i < MaxEssenceSlots; i++)
            {
                EssenceSlotNode node = new EssenceSlotNode(i, _gol);
                node.Origin = new Vector2(0f, 0.5f);
                node.ParentAnchor = new Vector2(0f, 0.5f);
                // Each slot's height is 9.5% of the given height, and the width keeps the sprite's
                // aspect; slots are placed by scaled width, e.g. width 60 puts them at x 0, 60 and
                // 120.
                node.ScaleAspectHeight(size.Y * 0.095f);
                node.Position = new Vector3(i * node.ScaledSize.X, 0f, 0f);
                AddChild(node);
                Slots[i] = node;
            }
            
            // The width is three slot widths and the height is one slot height, taken from slot 0;
            // every slot is scaled to the same height, so slot 0 stands for all of them.
            Size = new Vector2(MaxEssenceSlots * Slots[0].ScaledSize.X, Slots[0].ScaledSize.Y);
        }

        /// <summary>
        /// Raised on the main thread after a server update has been applied to every slot.
        /// </summary>
        public Action EssencesUpdated;

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            // Registered only while in a scene; OnRemoveFromScene removes the same handler, so
            // updates stop once the node leaves.
            Client.AddHandler(GmPacketType.GmUpdateEssences, OnUpdateEssences);
        }
        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            Client.RemoveHandler(GmPacketType.GmUpdateEssences, OnUpdateEssences);
        }

        /// <summary>
        /// Reads entries 0 to 2 of update.Essences, so the packet must hold at least three. The
        /// slot changes are queued on the shared world's main thread, and nothing is applied when
        /// World.Shared is null.
        /// </summary>
        private bool OnUpdateEssences(GmPacket packet)
        {
            GmUpdateEssences update = (GmUpdateEssences)packet;
            World.Shared?.RunOnMainThread((world) =>
            {
                for (int i = 0; i < MaxEssenceSlots; i++)
                {
                    var essenceType = update.Essences[i];
                    // Passing false stops a server update from being sent back to the server as an
                    // edit packet.
                    Slots[i].SetEssence(essenceType, false);
                }

                EssencesUpdated?.Invoke();
            });
            return false;
        }

        /// <summary>
        /// Only sets a flag on each slot; the slots stay drawn but then ignore taps and hover.
        /// </summary>
        public void Disable()
        {
            foreach (var item in Slots)
            {
                item.Disable();
            }
        }

        public void SetEssence(int index, EssenceType essenceType)
        {
            // Builds an essence with Amount 0, so the slot shows "x0", and sends the edit packet
            // for this index.
            Slots[index].SetEssence(new Essence() { EssenceType = essenceType, Amount = 0 }, true);
        }

        public void SetOnEssenceSelect(Action<int> callback)
        {
            foreach (var item in Slots)
            {
                // Every slot gets the same callback; it receives the slot index on selection or -1
                // after a removal.
                item.OnEssenceSelect = callback;
            }
        }
    }

    /// <summary>
    /// One slot. It shows either the essence sprite with an amount label, or a gray placeholder
    /// that is the empty-slot icon if the slot is unlocked or the add-slot icon if it is not.
    /// </summary>
    public class EssenceSlotNode : SpriteNode
    {
        /// <summary>
        /// Placeholder tints: gray when idle, yellow when selected, white on hover.
        /// </summary>
        private static readonly Color Gray = ColorUtils.GetColor("#31353f");
        private static readonly Color Yellow = ColorUtils.GetColor("#f6ca00");
        private static readonly Color White = ColorUtils.GetColor("#ffffff");

        public class EssencePriceNode : Node
        {
            private ItemObject _goldSprite;
            private LabelNode _priceLabel;
            private GameObjectLayer _gol;

            public EssencePriceNode(GameObjectLayer gol, float height)
            {
                _gol = gol;
                _gol.SortFunction = SortFunction.Layer;
                SetupGoldSprite(height);
                SetupLabel(height);

                // Width is the wider of the icon and the label. Height is the label's height minus
                // its negative Y offset, e.g. offset -30 and height 20 give 50.
                float width = Math.Max(_goldSprite.ScaledSize.X, _priceLabel.ScaledSize.X);
                float backgroundY = -(_priceLabel.Position.Y - _priceLabel.ScaledSize.Y);

                Size = new Vector2(
                    width,
                    backgroundY);
            }

            private void SetupGoldSprite(float height)
            {
                _goldSprite = new ItemObject(TextureManager.GetSprite("Buy Gold"));
                _goldSprite.ScaleAspectHeight(height * 0.5f);
                // GrowScale records the resting scale that grow and shrink animations scale
                // relative to.
                _goldSprite.GrowScale = _goldSprite.Scale.X;
                _goldSprite.Origin = new Vector2(0.5f, 1f);
                _goldSprite.ParentAnchor = new Vector2(0.5f, 1f);
                AddChild(_goldSprite);
                _gol.AddDrawOnly(_goldSprite);
            }
            private void SetupLabel(float height)
            {
                _priceLabel = new LabelNode();
                _priceLabel.Font = GameFont.Jaunt32;
                _priceLabel.Text = "1000";
                _priceLabel.Origin = new Vector2(0f, 1f);
                _priceLabel.ParentAnchor = new Vector2(0f, 1f);
                // Moves the label right by half the icon's scale and lifts it by 0.75 of the
                // icon's height plus its scale, so it sits above the icon.
                _priceLabel.Position = new Vector3(_goldSprite.Scale.Y * 0.5f, (-_goldSprite.ScaledSize.Y * 0.75f) - (_goldSprite.Scale.Y * 1f), 0f);
                _priceLabel.ScaleTo(height * 0.4f);
                _priceLabel.ForceGameObjectDraw = true;
                AddChild(_priceLabel);
                _gol.AddDrawOnly(_priceLabel);
            }

            public override void LateUpdate(ClientTime time)
            {
                // Copies this node's Hidden flag to both children each frame, so hiding the price
                // node also hides the layer-drawn icon and label.
                base.LateUpdate(time);
                _goldSprite.Hidden = Hidden;
                _priceLabel.Hidden = Hidden;
            }

        }


        /// <summary>
        /// The essence the slot currently shows; SetEssence replaces it and the hover and select
        /// animations branch on its type.
        /// </summary>
        public Essence Essence;

        /// <summary>
        /// Called directly, without a null check, so it must be assigned (SetOnEssenceSelect)
        /// before a tap reaches a filled or unlocked slot.
        /// </summary>
        public Action<int> OnEssenceSelect;

        private SpriteNode _placeholder;
        private byte _essenceIndex;
        private ItemObject _essenceSprite;
        private LabelNode _essenceCount;
        private GameObjectLayer _gol;
        /// <summary>
        /// While selected, hover enter and exit are ignored so the selected look stays.
        /// </summary>
        private bool _selected = false;
        private bool _disabled = false;

        public EssenceSlotNode(byte essenceIndex, GameObjectLayer gol) : base(new Sprite(TextureManager.LocalSprites.Slot, TextureManager.LocalTextures.UI, false))
        {
            Touchable = true;
            _essenceIndex = essenceIndex;
            _gol = gol;
            SetupPlaceholder();


            // Player.Essences needs an entry for every slot index. SetEssence is called without a
            // packet, so building the menu sends nothing.
            Essence essence = Player.Essences[essenceIndex];
            SetEssence(essence);
            Essence = essence;
        }

        public void Disable() => _disabled = true;
        private void SetupPlaceholder()
        {
            _placeholder = new SpriteNode(TextureManager.GetSlotType(SlotTypeSprites.Essence));
            // Placeholder is 80% of the slot height, with its resting scale kept in GrowScale for
            // the animations.
            _placeholder.ScaleAspectHeight(Size.Y * 0.8f);
            _placeholder.GrowScale = _placeholder.Scale.X;
            _placeholder.Position = new Vector3(0f, 0f, 0f);
            _placeholder.Hidden = true;
            _placeholder.Color = Gray;
            AddChild(_placeholder);
        }

        /// <summary>
        /// Ignored when disabled or when the touch ends outside the slot. A filled slot asks to
        /// remove its essence, and button 0 ("Yes") clears it, sends the edit packet and reports
        /// -1. A locked empty slot opens the purchase prompt. An unlocked empty slot is selected
        /// and reports its index.
        /// </summary>
        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            if (_disabled) return;
            if (!contains) return;
            if (Essence.EssenceType != EssenceType.None)
            {
                Alert.Present(Scene, "Essence Slot", "Would you like to remove this essence from the slot?",
                    (i) =>
                    {
                        if (i == 0)
                        {
                            _selected = false;
                            SetEssence(Essence.None, true);
                            OnEssenceSelect.Invoke(-1);
                        }
                    },
                    "Yes", "No");
                // A filled slot never becomes selected; the prompt is the whole response.
                return;
            }

            if (!HasSlotUnlocked)
            {
                AskPurchaseSlot();
                return;
            }

            Select();
            _selected = true;

            OnEssenceSelect.Invoke(_essenceIndex);
        }

        private void AskPurchaseSlot()
        {
            Alert.Present(Scene, "Essence Slot Purchase", "Would you like to purchase this essence slot for 1000 gold?",
              (i) =>
              {

              },
              "Yes", "No");
        }

        public override void MouseEntered()
        {

            if (_disabled) return;
            // Hover effects are skipped while selected so that leaving the slot does not undo the
            // selected look.
            if (_selected) return;
            Highlight();
        }

        public override void MouseExited()
        {
            if (_disabled) return;
            if (_selected) return;
            ReturnToNormal();

        }

        /// <summary>
        /// An empty slot grows its placeholder 20% and fades it to yellow over 0.2 s; a filled slot
        /// grows its essence sprite 20%. RemoveAllActions first stops any running animation from
        /// fighting the new one.
        /// </summary>
        private void Select()
        {
            if (Essence.EssenceType == EssenceType.None)
            {
                _placeholder.RemoveAllActions();
                _placeholder.RunAction(NodeAction.ScaleTo(_placeholder.GrowScale * 1.2f, StepModifier.EaseOut, 0.2f));
                _placeholder.RunAction(NodeAction.LerpTo(0.2f, StepModifier.EaseOut, _placeholder.Color, Yellow));
            }
            else 
            {
                _essenceSprite?.RemoveAllActions();
                _essenceSprite?.RunAction(NodeAction.ScaleTo(_essenceSprite.GrowScale * 1.2f, StepModifier.EaseOut, 0.2f));
            }
        }

        public void UnSelect()
        {
            _selected = false;
            ReturnToNormal();
        }

        /// <summary>
        /// Same grow as Select, but an empty placeholder fades to white instead of yellow.
        /// </summary>
        private void Highlight()
        {
            if (Essence.EssenceType == EssenceType.None)
            {
                _placeholder.RemoveAllActions();
                _placeholder.RunAction(NodeAction.ScaleTo(_placeholder.GrowScale * 1.2f, StepModifier.EaseOut, 0.2f));
                _placeholder.RunAction(NodeAction.LerpTo(0.2f, StepModifier.EaseOut, _placeholder.Color, White));
            }
            else
            {
                _essenceSprite?.RemoveAllActions();
                _essenceSprite?.RunAction(NodeAction.ScaleTo(_essenceSprite.GrowScale * 1.2f, StepModifier.EaseOut, 0.2f));
            }

        }
        /// <summary>
        /// Shrinks back to GrowScale with ease-in and, for an empty slot, fades the placeholder
        /// back to gray.
        /// </summary>
        private void ReturnToNormal()
        {
            if (Essence.EssenceType == EssenceType.None)
            {
                _placeholder.RemoveAllActions();
                _placeholder.RunAction(NodeAction.ScaleTo(_placeholder.GrowScale, StepModifier.EaseIn, 0.2f));
                _placeholder.RunAction(NodeAction.LerpTo(0.2f, StepModifier.EaseIn, _placeholder.Color, Gray));
            }
            else
            {
                _essenceSprite?.RemoveAllActions();
                _essenceSprite?.RunAction(NodeAction.ScaleTo(_essenceSprite.GrowScale, StepModifier.EaseIn, 0.2f));
            }

        }

        /// <summary>
        /// Resets the selection first. ReturnToNormal still sees the old Essence, so the old sprite
        /// or placeholder is the one that animates back. It then stores the new essence, creates
        /// the sprite and amount label on the first call (from the constructor), sets the texture
        /// and "x" + Amount (Amount 5 gives "x5"), and picks which pieces are visible.
        /// </summary>
        public void SetEssence(Essence essence, bool sendPacket = false)
        {
            UnSelect();
            Essence = essence;
            Sprite texture;
            if (_essenceSprite == null)
            {
                texture = TextureManager.GetEssence(essence.EssenceType);
                _essenceSprite = new ItemObject(texture);
                _essenceSprite.ScaleAspectHeight(Size.Y * 0.8f);
                _essenceSprite.GrowScale = _essenceSprite.Scale.X;
                AddChild(_essenceSprite);
                _gol.AddDrawOnly(_essenceSprite);

                _essenceCount = new LabelNode();
                _essenceCount.Font = GameFont.Jaunt32;
                _essenceCount.Origin = new Vector2(1f, 0f);
                _essenceCount.ParentAnchor = new Vector2(1f, 0f);
                // Right-top corner of the slot, nudged 3 units up.
                _essenceCount.Position = new Vector3(0f, -3f, 0f);
                _essenceCount.ScaleTo(Size.Y * 0.4f);
                _essenceCount.ForceGameObjectDraw = true;
                AddChild(_essenceCount);
                _gol?.AddDrawOnly(_essenceCount);
            }

            texture = TextureManager.GetEssence(essence.EssenceType);
            _essenceSprite.SetSprite(texture, true);
            _essenceCount.Text = $"x{essence.Amount}";

            // An empty slot shows only the placeholder, whose icon is chosen by whether this index
            // is unlocked.
            if (essence.EssenceType == EssenceType.None)
            {
                _essenceSprite.Hidden = true;
                _essenceCount.Hidden = true;
                _placeholder.Hidden = false;
                bool hasSlotUnlocked = HasSlotUnlocked;
                _placeholder.SetSprite(hasSlotUnlocked ? TextureManager.GetSlotType(SlotTypeSprites.Essence) : TextureManager.GetSlotType(SlotTypeSprites.AddEssenceSlot), true);
            }
            else
            {
                _essenceSprite.Hidden = false;
                _essenceCount.Hidden = false;
                _placeholder.Hidden = true;
            }
            // Drop is true exactly when the new type is None, so clearing a slot reads as dropping
            // its essence.
            if (sendPacket)
                Client.SendPacket(new GmEditEssence { Index = _essenceIndex, EssenceType = essence.EssenceType, Drop = essence.EssenceType == EssenceType.None });
        }

        /// <summary>
        /// Slots with an index below EssenceSlotsCount are unlocked, e.g. a count of 2 unlocks
        /// slots 0 and 1, and slot 2 shows the add-slot icon.
        /// </summary>
        private bool HasSlotUnlocked { get => _essenceIndex < Player.EssenceSlotsCount; }

        public override void Update(ClientTime time)
        {
            base.Update(time);
        }
    }
}
