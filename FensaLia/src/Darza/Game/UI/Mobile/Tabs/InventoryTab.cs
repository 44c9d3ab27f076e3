/*
 * Builds the mobile inventory panel from twenty item slots and a backdrop behind the equipment
 * row, and slides them on and off screen as the tab opens and closes. The four equipment slots
 * take indices 0-3, the eight main slots 4-11 and the eight backpack slots 12-19. The constructor
 * places every node at its hidden position and registers the slot array with the player, the slot
 * registry and the item layer. OnOpen stamps owner ids and equipment slot types from the current
 * player, then animates rows in with a stagger. OnClose cancels those animations and moves
 * everything back out.
 */
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Mobile.Tabs {
	public class InventoryTab : Tab {
		private readonly Slot[] _slots = new Slot[20];
		private float slotY;
		private readonly GameUI _gameUI;
		private readonly SpriteNode _equipBack;

		/// <summary>
		/// The slot size times 1.8, then times 2.5 with a backpack or 1.5 without one. For example,
		/// Size.Y 800 gives 85 * 1.8 * 1.5 = 229.5 with no backpack.
		/// </summary>
		public override float Width => Size.Y / 8 * 0.85f * 1.8f * (HasBackpack ? 2.5f : 1.5f);
		public override float ButtonScale => 1f;

		/// <summary>
		/// False when there is no player at all.
		/// </summary>
		public static bool HasBackpack => World.Shared.Player is {HasBackpack: true};

		protected override bool BackgroundTouchable => true;

		public InventoryTab(Vector2 screenSize, GameUI gameUI) : base(screenSize) {
			_gameUI = gameUI;
			float slotSize = screenSize.Y / 8 * 0.85f;
			float unit = screenSize.Y / 8;
			float height = unit * 4 - unit * 0.15f;
			
			// Resting Y of the equipment row. Its hidden position is this value plus three slot
			// heights.
			slotY = -unit * 0.65f;

			_equipBack = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Fade_Equips);
			_equipBack.ParentAnchor = new Vector2(1, 0);
			_equipBack.Origin = new Vector2(0.5f, 1);
			_equipBack.ScaleAspectWidth(height * 1.2f);
			// Starts above the top edge by 1.2 times its own scaled height. OnOpen slides it down
			// to Size.Y and OnClose returns it here.
			_equipBack.Position = new Vector3(-screenSize.X / 2, Size.Y + _equipBack.ScaledSize.Y * 1.2f, 0);
			AddChild(_equipBack);

			// equipment
			for (int i = 0; i < 4; i++) {
				Slot slot = new Slot(i, slotSize, SlotType.Any, TextureManager.GetSlotTypeSprite(SlotType.Any), false);
				slot.ParentAnchor = new Vector2(1, 1);
				// Spaces the four slots one unit apart, starting half the backdrop height left of
				// screen centre, and places them at the hidden Y above slotY.
				slot.Position = new Vector3(-screenSize.X / 2 - height / 2 + unit * i + slotSize / 2, slotY + slot.DefaultSize * 3
					, 0);
				AddChild(slot);

				_slots[i] = slot;
			}

			// main inventory
			for (int i = 0; i < 8; i++) {
				Slot slot = new Slot(i + 4, slotSize, SlotType.Any, TextureManager.GetSlotTypeSprite(SlotType.Any), false);
				slot.ParentAnchor = new Vector2(0, 1);
				// Starts off to the right. Main slot i and backpack slot i + 8 share the same row
				// position, so only the open X targets in OnOpen separate the two columns.
				slot.Position = new Vector3(slotSize * 3, -unit * 0.5f - unit * i, 0);
				AddChild(slot);

				_slots[i+4] = slot;
			}
			
			// backpack
			for (int i = 0; i < 8; i++) {
				Slot slot = new Slot(i + 8 + 4, slotSize, SlotType.Any, TextureManager.GetSlotTypeSprite(SlotType.Any), false);
				slot.ParentAnchor = new Vector2(0, 1);
				slot.Position = new Vector3(slotSize * 3, -unit * 0.5f - unit * i, 0);
				AddChild(slot);

				_slots[i+8+4] = slot;
			}

			// OnOpen later stamps each of these registered slots with the player's game id.
			Player.Slots = _slots;
			Slot.AddSlots(_slots);
			gameUI.ItemLayer.AddSlots(_slots);
		}

		public override Node CreateButton() {
			return new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Inventory));
		}

		protected override void OnClose(float time) {
			_equipBack.RunAction(NodeAction.MoveYTo(Size.Y + _equipBack.ScaledSize.Y * 1.2f, StepModifier.EaseInQuad, time));
			
			for (int i = 0; i < 4; i++) {
				Slot slot = _slots[i];
				// Cancels any open animation still running, so the close move starts from wherever
				// the slot is now.
				slot.RemoveAllActions();
				slot.RunAction(NodeAction.Sequence(
					NodeAction.MoveYTo(slotY + slot.DefaultSize * 3, StepModifier.EaseInQuad, time)));
			}

			// Sends main and backpack slots back to the right whether or not a backpack was shown.
			for (int i = 0; i < _slots.Length - 4; i++) {
				Slot slot = _slots[i + 4];
				slot.RemoveAllActions();
				slot.RunAction(NodeAction.Sequence(NodeAction.MoveXTo(slot.DefaultSize * 3, StepModifier.EaseInQuad, time)));
			}
		}

		protected override void OnOpen(float time) {
			float animationTime = time * 0.65f;
			float offsetTime = time * 0.24f;
			var hasBackpack = HasBackpack;

			_equipBack.RunAction(NodeAction.MoveYTo(Size.Y, StepModifier.EaseOutQuad, time));

			// Stays null when there is no player, and then the slot types and owner ids keep their
			// previous values.
			CharacterData characterData = null;
			if (World.Shared.Player != null) {
				characterData = (CharacterData) World.Shared.Player.Data;
				foreach (Slot slot in _slots) {
					slot.OwnerId = World.Shared.Player.GameId;
				}
			}

			for (int i = 0; i < 4; i++) {
				Slot slot = _slots[i];
				if (characterData != null) {
					slot.SetSlotType(characterData.SlotTypes[i]);
				}

				slot.RemoveAllActions();
				// Staggers the row from left to right: the delays are 0, 0.06, 0.12 and 0.18 of
				// the open time.
				slot.RunAction(NodeAction.Sequence(NodeAction.Wait(offsetTime * (i / (float) 4)),
					NodeAction.MoveYTo(slotY, StepModifier.EaseOutQuad, animationTime)));
			}

			for (int i = 0; i < _slots.Length - 4; i++) {
				Slot slot = _slots[i + 4];
				slot.RemoveAllActions();

				float offsetTime2;
				// With a backpack, main slot i waits as long as backpack slot i + 8, so both
				// columns of a row arrive together. For example, row 0 waits 0.24 * 8/4 = 0.48 of
				// the open time.
				if (!hasBackpack)
					offsetTime2 = offsetTime * (i / (float) 4);
				else
					offsetTime2 = offsetTime * ((i + 8) / (float) 4);

				if (i < 8)
					slot.RunAction(NodeAction.Sequence(NodeAction.Wait(offsetTime2), NodeAction.MoveXTo(-slot.DefaultSize * 0.9f - DarzaWindow.WidthOffset,
						StepModifier.EaseOutQuad, animationTime)));
				else if (hasBackpack)
					slot.RunAction(NodeAction.Sequence(NodeAction.Wait(offsetTime * (i / 4f)), NodeAction.MoveXTo(-slot.DefaultSize * 0.9f * 2.2f - DarzaWindow.WidthOffset,
						StepModifier.EaseOutQuad, animationTime)));
			}
		}
	}
}
