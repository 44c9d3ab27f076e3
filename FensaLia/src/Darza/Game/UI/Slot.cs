/*
 * Implements an inventory slot node that shows an item's sprite, or a placeholder when blank, with
 * its stack count, soulbound icon, ability cooldown ring and particle effect, and lets the player
 * drag, tap or shift-click items between slots. Slot arrays register through AddSlots so a
 * released drag can hit-test them; a release over another slot calls SwapWith, and a release of an
 * owned slot past a screen threshold drops the item. Swaps and drops update the slots at once and
 * send a GmSwap packet, while static fields keep the slots and items involved so SwapAckFailed can
 * restore them and SwapAckSuccess can clear them. Until one of those acknowledgements runs,
 * TouchDown refuses new drags, and only one slot at a time can drag or show a tooltip.
 */
using System;
using System.Collections.Generic;

using JalbeVia.Data;
using JalbeVia.Data.Containers;
using JalbeVia.Data.Items;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;

using WelleMex.Packets.Game.Client;

using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Components;
using FensaLia.Darza.Game.Objects.Containers;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.ParticleSystems;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Mobile;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

using Animation = FensaLia.Darza.Game.Objects.Animation;

namespace FensaLia.Darza.Game.UI;

public partial class Slot : SpriteNode
{
	/// <summary>
	/// Scale applied while a slot is being dragged, and also the middle factor of the grow
	/// animation.
	/// </summary>
	private const float Scaled_Size = 1.3f;

	/// <summary>
	/// Every registered slot array, searched by SlotAt in registration order; arrays are added and
	/// removed by reference.
	/// </summary>
	private static readonly List<Slot[]> _activeSlots = new();

	public bool Ability;

	public bool AlphaOutline = false;

	public Animation Animation;

	/// <summary>
	/// Backpack slots keep their default tint in SetSlotType and hide the outline when blank,
	/// whatever their slot type.
	/// </summary>
	private readonly bool _backpackSlot;
	private readonly LabelNode _count;
	public ParticleSystem<ParticleData> CurrentSkinEffect;

	public float DefaultSize;
	/// <summary>
	/// The one slot whose item tooltip is open, so hovering another slot cannot replace it until
	/// this one closes it.
	/// </summary>
	private static Slot _showingTooltip;
	private readonly AbilityCooldown _abilityCooldown;

	public int Id;

	public Item Item;
	/// <summary>
	/// Logic time of the last tap, or -1 after a double tap so a third quick tap starts a new pair.
	/// </summary>
	private int _lastTapTime = -1;
	/// <summary>
	/// While set, DrawItem fades the outline colour from white toward black over the grow
	/// animation.
	/// </summary>
	private bool lerpGlow;
	private int lerpStartTime;
	private Vector2 _mouseClickPosition;
	public int Mask1 = -1;
	public int Mask2 = -1;
	public int OwnerId;
	private Sprite _placeholder;
	private Sprite _soulboundIcon = TextureManager.GetParticle(Particle.Soulbound);

	private bool _showGrow;


	public SlotType SlotType;

	/// <summary>
	/// Position before the drag started, restored by RemoveDragging.
	/// </summary>
	private Vector3 _startPos;
	public bool UseAlpha;
	public IContainer Container;

	/// <summary>
	/// Last slot tapped; a second tap within 500 ms on the same slot counts as a double tap.
	/// </summary>
	private static Slot _lastTap;
	private static Alert _useConfirmation;

	public Slot(int id, float size, SlotType slotType, Sprite placeholder, bool backpack = false) : base((GameTexture)null, Rectangle.Empty)
	{
		Id = id;
		Size = new(size, size);
		DefaultSize = size;
		SlotType = slotType;
		_placeholder = placeholder;

		_backpackSlot = backpack;

		SampleState = SampleStates.Point;
		Origin = new(0.5f, 0.5f);
		ParentAnchor = new(0f, 1f);
		Touchable = true;
		OnTouchBegan = (_, t) => TouchDown(t.Position);
		// Drag only follows the pointer for the slot that owns the current drag. The first real
		// move enlarges the slot to Scaled_Size with one haptic pulse; later moves find the scale
		// already set and skip it.
		OnTouchMoved = (n, t) =>
		{
			if (Dragging != this)
			{
				return;
			}

			Vector2 pos = t.Position;
			Vector3 np = FromSceneParentAnchor(new(pos.X, pos.Y, 0));

			// No movement yet, either the touch has not left its start point or the node is
			// already there.
			if (_mouseClickPosition == t.Position || Position == np)
			{
				return;
			}

			if (Math.Abs(Scale.X - Scaled_Size) > Float_Tolerance)
			{
				Scale = new(Scaled_Size, Scaled_Size, Scaled_Size);
				DarzaWindow.Broker.PlayHapticFeedbackShort();
			}

			Position = np;
		};

		OnTouchEnd = (n, t, c) => TouchUp();

		_count = new();
		_count.ForceGameObjectDraw = true;
		_count.Font = GameFont.Jaunt32;
		_count.Origin = new(1f, 0f);
		_count.ParentAnchor = new(1.1f, 0f);
		_count.ScaleTo(size * 0.4f);
		_count.Position = new(0, -4, 0);
		_count.Hidden = true;

		AddChild(_count);

		// The count label must exist before SetBlank, which hides it.
		SetBlank();

		_abilityCooldown = new();
		_abilityCooldown.ParentAnchor = new(0.5f, 0.55f);
		AddChild(_abilityCooldown);
	}

	public void SetPlaceholder(Sprite placeholder)
	{
		_placeholder = placeholder;

		// A slot holding an item keeps its item sprite; only a blank slot shows the new
		// placeholder.
		if (Item.IsBlank)
		{
			SetBlank();
		}
	}

	public void SetSlotType(SlotType type)
	{
		SlotType = type;
		// Typed slots outside the backpack get a darker tint, which also colours their blank
		// placeholder in DrawItem.
		if (!_backpackSlot && SlotType != SlotType.Any)
		{
			Color = DarzaWindow.IsMobile ? new Color(0x646464) : ColorUtils.GetColor("#5D677F");
		}
	}

	public bool CanHoldItem(Item item)
	{
		// Items from a take-only container can be taken out but nothing non-blank can be put back
		// into it.
		if (World.Shared != null)
		{
			if (World.Shared.GetGameObject(OwnerId) is Objects.Containers.Container container
				&& container.Data is ContainerData { TakeOnly: true } && !item.IsBlank)
			{
				return false;
			}
		}
		if (SlotType == SlotType.Any)
		{
			return true;
		}

		ItemData data = item.Data;
		// A typed slot accepts items of its own type and items marked for all slot types.
		return data.SlotType == SlotType || data.SlotType == SlotType.All;
	}

	public override void Draw(GameRenderer renderer, float alpha)
	{
	}

	/// <summary>
	/// Draw is empty, so the slot's image appears only when an owner calls this method;
	/// ignoreHidden lets it draw even while hidden.
	/// </summary>
	public void DrawItem(GameRenderer renderer, float alpha, bool ignoreHidden = false)
	{
		if (Hidden && !ignoreHidden || SpriteData.Texture == null)
		{
			return;
		}

		Color imgColor = Color.White, alphaColor = Color.Black;

		int now = World.Shared.ClientTime;
		// Index 1 of the player's slots is the ability slot, and on mobile the first placeholder
		// slot mirrors it, so both get cost and cooldown shading.
		bool playerSlot = this == Player.Slots[1];

		if (Scene is GameScene gs)
		{
			if (gs.GameUI is MobileUI mobileUI && this == mobileUI.PlaceHolderSlots[0])
			{
				playerSlot = true;
			}
		}

		if (playerSlot)
		{
			Player player = World.Shared.Player;
			if (player != null)
			{
				// Health-cost abilities need more health than the cost, others need enough mana;
				// an unaffordable ability draws gray.
				bool useCost = false;
				if (Player.Slots[1].Item.Data is EquipmentData eqr)
				{
					if (eqr.HealthCost > 0)
					{
						useCost = player.Health > eqr.HealthCost;
					}
					else
					{
						useCost = player.EnoughMana(eqr);
					}
				}

				if (!useCost)
				{
					imgColor = Color.Gray;
				}

				if (player.NextAbilityTime > now)
				{
					// Cooldown length in milliseconds turned into seconds for the ring, e.g. next
					// 5000 minus last 2000 gives a 3 s ring. _showGrow makes the ring start once
					// per cooldown.
					int dur = player.NextAbilityTime - player.LastAbilityTime;
					imgColor = Color.White * 0.4f;

					if (!_showGrow)
					{
						_showGrow = true;
						_abilityCooldown.Reset(dur / 1000f);
					}
				}
				else if (_showGrow)
				{
					_showGrow = false;
					// Cooldown just ended: the scale steps 2.5, 0.4, 1.3 and 1/1.3 multiply to 1,
					// so the slot pops and settles at its starting size after 0.69 s, when the
					// glow flag clears.
					RunAction(NodeAction.Sequence(NodeAction.ScaleBy(2.5f, StepModifier.QuadraticOut, 0.15f),
						NodeAction.ScaleBy(0.4f, StepModifier.QuadraticIn, 0.2f),
						NodeAction.ScaleBy(Scaled_Size, StepModifier.QuadraticOut, 0.15f),
						NodeAction.ScaleBy(1 / Scaled_Size, StepModifier.QuadraticIn, 0.19f),
						NodeAction.RunAction(() => lerpGlow = false)));
					lerpGlow = true;
					lerpStartTime = now;
				}
			}
		}

		if (lerpGlow)
		{
			// Glow progress starts at 0.05 and reaches 1 after 690 ms, the same length as the grow
			// animation, so the outline goes from white to black as the pop finishes.
			float glowPerc = NodeAction.ModifyStep((now - lerpStartTime) / 690f * 0.95f / 1f + 0.05f,
				StepModifier.QuadraticIn);
			alphaColor = Color.Lerp(Color.White, Color.Black, glowPerc);
		}

		if (Item.IsBlank)
		{
			// A blank slot draws its placeholder in the slot tint instead of item shading.
			imgColor = Color;

			if (SlotType != SlotType.Any || _backpackSlot)
			{
				alphaColor = Color.Transparent;
			}
		}

		float bgAlpha = alpha * Alpha;

		// Offset is the scaled size times Origin, half of it with the constructor's Origin of
		// (0.5, 0.5), and a quarter across for sprites wider than tall.
		Vector2 origin = new(Size.X * _exactScale.X, Size.Y * _exactScale.Y);
		Vector2 scale = Origin;
		if (SpriteData.Coords.Width > SpriteData.Coords.Height)
		{
			scale.X *= 0.5f;
		}

		if (AlphaOutline)
		{
			alphaColor *= bgAlpha;
		}

		renderer.DrawGameObject(SpriteData.Texture, SpriteData.Coords, ExactPosition, origin * scale * -1, origin, _sin, _cos,
			imgColor * bgAlpha, alphaColor, o: scale * origin * -1, mask1: Mask1, mask2: Mask2);

		if (Item.Soulbound)
		{
			// The soulbound icon is drawn at half the slot's size, shifted by the fixed factors
			// 1.2 and -0.3 from the same position.
			origin *= 0.5f;
			scale = new(1.2f, -0.3f);

			renderer.DrawGameObject(_soulboundIcon.Texture, _soulboundIcon.Coords, ExactPosition, origin * scale * -1, origin, _sin,
				_cos,
				imgColor * bgAlpha, alphaColor, o: scale * origin * -1, mask1: Mask1, mask2: Mask2);
		}
	}

	private void GrowEffect()
	{
		if (World.Shared != null)
		{
			lerpGlow = true;
			lerpStartTime = World.Shared.ClientTime;
		}

		RunAction(NodeAction.Sequence(NodeAction.ScaleBy(2.5f, StepModifier.QuadraticOut, 0.15f),
			NodeAction.ScaleBy(0.4f, StepModifier.QuadraticIn, 0.2f),
			NodeAction.ScaleBy(Scaled_Size, StepModifier.QuadraticOut, 0.15f),
			NodeAction.ScaleBy(1 / Scaled_Size, StepModifier.QuadraticIn, 0.19f),
			NodeAction.RunAction(() => lerpGlow = false)));
	}

	public void DrawAbilityCooldown(GameRenderer renderer, float alpha)
	{
		float bgAlpha = alpha * Alpha;

		if (!Hidden)
		{
			_abilityCooldown.Draw(renderer, bgAlpha);
		}
	}

	public void DrawCount(GameRenderer renderer, float alpha)
	{
		if (!Hidden && !_count.Hidden)
		{
			_count.Draw(renderer, _count.Alpha * Alpha);
		}
	}

	public void SetItem(Item item)
	{
		// Reassigning the same item is ignored, so the animation and effect are not rebuilt.
		if (item == Item)
		{
			return;
		}

		// Any open use confirmation and the previous item's effect and animation belong to the old
		// item and are dropped first.
		_useConfirmation?.Close();
		_useConfirmation = null;
		CurrentSkinEffect = null;
		Animation = null;

		Item = item;

		if (item.IsBlank)
		{
			SetBlank();
			return;
		}

		if (!item.IsBlank)
		{
			ItemData item1 = item.Data;

			Sprite sprite;

			if (item1 is SkinData skin)
			{
				sprite = TextureManager.GetCharacterSprite(skin.File, skin.Index);
				// Skins show a character sprite and, when they name an effect, that particle
				// system scaled with the world.
				if (skin.Effect != "")
				{
					CurrentSkinEffect = ParticleSystem<ParticleData>.GetParticleSystem(skin.Effect);
					CurrentSkinEffect.UseWorldScale = true;
				}
			}
			else if (item1.Textures.Length != 0)
			{
				// Animated items use their second texture entry when shiny; each new frame resizes
				// the slot through SetItemSprite.
				int textureOffset = 0;
				if (item.Shiny)
				{
					textureOffset = 1;
				}

				Animation = new(item1.File, item1.Textures[textureOffset], item1);
				Animation.SetState(AnimationState.Attack, false);
				Animation.FrameIncremented = SetItemSprite;

				sprite = Animation.Current;
			}
			else
			{
				sprite = TextureManager.GetSprite(item1.File, item1.Index);
			}

			if (item.Shiny)
			{
				// Shiny replaces any skin effect set above with the shared shiny particles.
				CurrentSkinEffect = ParticleSystem<ParticleData>.GetParticleSystem("Shiny");
				CurrentSkinEffect.UseWorldScale = true;
			}

			SetItemSprite(0, sprite);

			Mask1 = -1;
			Mask2 = -1;

			if (item1 is TextileData textileData)
			{
				Mask1 = textileData.Textile;
			}

			// The count only shows for stacks, e.g. a count of 5 reads "x5" and a count of 1 shows
			// nothing.
			if (item.Count > 1)
			{
				_count.Hidden = false;
				_count.Text = "x" + item.Count;
			}
			else
			{
				_count.Hidden = true;
			}

			// A hovered slot whose item changes opens a tooltip for the new item.
			if (_mouseOver)
			{
				ShowTooltip();
			}
		}
	}

	private void SetItemSprite(int id, Sprite sprite)
	{
		GameTexture texture = sprite.Texture;
		Rectangle coords = sprite.Coords;

		SpriteData.Texture = texture;
		SpriteData.Coords = coords;

		// Keeps the aspect ratio with the shorter side at DefaultSize, e.g. 16x8 coords give ratio
		// 0.5 and a size of twice DefaultSize by DefaultSize.
		if (coords.Width > coords.Height)
		{
			float ratio = (float)coords.Height / coords.Width;
			Size = new(DefaultSize / ratio, DefaultSize);
		}
		else
		{
			float ratio = (float)coords.Width / coords.Height;
			Size = new(DefaultSize, DefaultSize / ratio);
		}
	}

	public override void MouseEntered()
	{
		base.MouseEntered();

		ShowTooltip();
	}

	public override void MouseExited()
	{
		base.MouseExited();

		CloseTooltip();
	}

	public static void ClearShowingTooltip()
	{
		// Forgets the tooltip owner without closing the world tooltip.
		_showingTooltip = null;
	}

	private void ShowTooltip()
	{
		// No tooltip over blank slots, during a drag, or while another slot's tooltip is open.
		if (World.Shared == null || Item.IsBlank || Dragging != null || _showingTooltip != null)
		{
			return;
		}

		_showingTooltip = this;
		World.Shared.ShowTooltip(Item);
	}

	public void CloseTooltip()
	{
		// Only the slot that opened the tooltip may close it, so leaving one slot cannot close
		// another slot's tooltip.
		if (_showingTooltip != this || World.Shared == null)
		{
			return;
		}

		_showingTooltip = null;
		World.Shared.CloseTooltip();
	}

	protected override void OnRemoveFromScene(Scene scene)
	{
		base.OnRemoveFromScene(scene);
		CloseTooltip();
	}

	private void SetBlank()
	{
		Mask1 = -1;
		Mask2 = -1;

		_count.Hidden = true;
		Animation = null;

		if (_placeholder == null)
		{
			SpriteData.Texture = null;
		}
		else
		{
			SpriteData.Texture = _placeholder.Texture;
			SpriteData.Coords = _placeholder.Coords;
		}

		// Blank slots draw the placeholder at 70% of the slot size.
		Size = new(DefaultSize * 0.7f, DefaultSize * 0.7f);

		CloseTooltip();
	}

	private void TouchDown(Vector2 mouseClickPosition)
	{
		// A new drag waits until the previous swap or drop has been acknowledged; blank slots
		// cannot be picked up.
		if (Dragging != null || _swapped || _dropped || Item.IsBlank)
		{
			return;
		}

		CloseTooltip();

		Dragging = this;
		_startPos = Position;
		_mouseClickPosition = mouseClickPosition;
	}

	public void RemoveDragging()
	{
		if (Dragging != this)
		{
			return;
		}

		// Snaps the slot back to where the drag began at normal scale, even after a successful
		// swap, since the items moved instead of the nodes.
		Position = _startPos;
		Scale = new(1, 1, 1);
		Dragging = null;
	}

	private void TouchUp()
	{
		if (Dragging != this || Player.InCutscene)
		{
			return;
		}

		// Distance is measured before RemoveDragging resets the position; after it the scale is 1,
		// so a move under half DefaultSize, e.g. under 20 for size 40, counts as a tap.
		float dist = Vector2.Distance(new(_startPos.X, _startPos.Y), new(Position.X, Position.Y));

		RemoveDragging();

		if (dist < DefaultSize * Scale.Y * 0.5f && World.Shared != null)
		{
			int tcTime = (int)DarzaWindow.Time.LogicTotal;
			int timeDiff = tcTime - _lastTapTime;
			_lastTapTime = tcTime;

			if (DarzaWindow.IsMobile)
			{
				if (timeDiff < 500 && _lastTap == this && World.Shared.Player != null)
				{
					// Double tap:

					_lastTapTime = -1;
					// Own slot: non-consumable equipment goes to the first of slots 0 to 3 that
					// accepts it, anything else is used.
					if (World.Shared.Player.GameId == OwnerId)
					{
						if (!Item.IsBlank)
						{
							if (Item.Data is EquipmentData { Consumable: false })
							{
								for (int i = 0; i < 4; i++)
								{
									Slot slot = Player.Slots[i];

									if (slot.CanHoldItem(Item))
									{
										slot.SwapWith(this);
										break;
									}
								}
							}
							else
							{
								UseItem();
							}
						}
					}
					else
					{
						// Foreign slot: a container item first tops up a matching backpack stack
						// that is not full, from index 4 up, otherwise it moves to the first empty
						// backpack slot.
						bool hasStack = false;

						if (Container != null)
						{
							for (int i = 4; i < World.Shared.Player.Items.Length; i++)
							{
								Item item = World.Shared.Player.Items[i];
								if (!item.IsBlank && item.Type == Item.Type && item.Count < item.Data.MaxStack)
								{
									hasStack = true;
									SwapWith(Player.Slots[i]);
									break;
								}
							}
						}

						if (!hasStack)
						{
							for (int i = 4; i < World.Shared.Player.Items.Length; i++)
							{
								if (World.Shared.Player.Items[i].IsBlank)
								{
									SwapWith(Player.Slots[i]);
									break;
								}
							}
						}
					}

					_lastTap = null;
				}
				else
				{
					// A single tap on mobile shows the item tooltip instead of hovering.
					World.Shared.ShowTooltip(Item);
				}

				_lastTap = this;
				return;
			}

			// On desktop a quick second click on the same slot, or a click with either Shift held,
			// does the same moves as a mobile double tap.
			if (timeDiff < 500 && _lastTap == this || Scene.GetKeyHeld(Keys.LeftShift) || Scene.GetKeyHeld(Keys.RightShift))
			{
				if (World.Shared.Player != null)
				{
					_lastTapTime = -1;
					_lastTap = null;
					if (World.Shared.Player.GameId == OwnerId)
					{
						if (!Item.IsBlank)
						{
							if (Item.Data is EquipmentData { Consumable: false })
							{
								for (int i = 0; i < 4; i++)
								{
									Slot slot = Player.Slots[i];

									if (slot.CanHoldItem(Item))
									{
										slot.SwapWith(this);
										break;
									}
								}
							}
							else
							{
								UseItem();
							}
						}
					}
					else
					{
						bool hasStack = false;

						if (Container != null)
						{
							for (int i = 4; i < World.Shared.Player.Items.Length; i++)
							{
								Item item = World.Shared.Player.Items[i];
								if (!item.IsBlank && item.Type == Item.Type && item.Count < item.Data.MaxStack)
								{
									hasStack = true;
									SwapWith(Player.Slots[i]);
									break;
								}
							}
						}

						if (!hasStack)
						{
							for (int i = 4; i < World.Shared.Player.Items.Length; i++)
							{
								if (World.Shared.Player.Items[i].IsBlank)
								{
									SwapWith(Player.Slots[i]);
									break;
								}
							}
						}
					}
				}
			}

			// A click is no drag: as on mobile, it neither swaps nor drops.
			_lastTap = this;
			return;
		}

		_lastTap = this;

		// NoSwap items return to their slot when released.
		if (World.Shared == null || World.Shared.Player == null || Item.IsBlank || Item.Data.NoSwap)
		{
			return;
		}

		Slot closestSlot = SlotAt();

		if (closestSlot != null)
		{
			SwapWith(closestSlot);
			return;
		}

		// Releasing an owned item past the screen threshold drops it: the slot clears at once and
		// the old item is kept for SwapAckFailed. The packet names the slot as A and uses owner -2
		// with slot 0 as B.
		if (World.Shared.Player.GameId == OwnerId && IsDropped())
		{
			_dropped = true;
			_lastSlotA = this;
			_itemA = Item;

			SetItem(Item.Blank);

			DarzaWindow.Broker.PlayHapticFeedbackShort();

			// The inventory sound plays only when a container display reports a closest container.
			if (Scene is GameScene gameScene && gameScene.ContainerDisplay.ClosestExists)
			{
				SoundManager.PlaySfx(SoundEffects.uiInventory, SoundManager.InventoryVolume, SoundManager.InventoryPitch);
			}

			Client.SendPacket(new GmSwap
				{ OwnerA = OwnerId, SlotA = (byte)Id, OwnerB = -2, SlotB = 0 });
		}
	}

	public void SwapWith(Slot other)
	{
		if (Player.InCutscene)
		{
			return;
		}

		// Both slots must accept the other's item, and the other item must not be NoSwap.
		if (!CanHoldItem(other.Item) || !other.CanHoldItem(Item) || other.Item.Data.NoSwap)
		{
			return;
		}

		_swapped = true;
		_lastSlotA = this;
		_itemA = Item;
		_lastSlotB = other;
		_itemB = other.Item;
		Item originalA = _itemA, originalB = _itemB;

		ItemData data = _itemA.Data;
		// Matching stackable items merge: the sum goes to the other slot, capped at MaxStack, and
		// the rest stays here. With MaxStack 10, here 7 and there 6 give 10 there and 3 here; 4
		// and 5 give 9 there and a blank here.
		if (_itemA.Type == _itemB.Type && _itemA.Soulbound == _itemB.Soulbound && data.MaxStack > 1)
		{
			int sum = _itemA.Count + _itemB.Count;

			if (sum > data.MaxStack)
			{
				// overflow:
				_itemB.Count = (byte)(sum - data.MaxStack);
				sum = data.MaxStack;
			}
			else
			{
				_itemB = Item.Blank;
			}

			_itemA.Count = (byte)sum;

			if (_itemA.Count == data.MaxStack && !string.IsNullOrEmpty(data.ConvertOnMaxStack))
			{
				ItemData newItem = GameData.Shared.ItemsId[data.ConvertOnMaxStack];

				// A stack reaching MaxStack that names a conversion becomes one new item of that
				// type with count 0, keeping soulbound, and the receiving slot plays the grow
				// effect.
				_itemA = new(newItem.Type, 0, _itemA.Soulbound);
				_lastSlotB.GrowEffect();
			}
		}

		_lastSlotA.SetItem(_itemB);
		_lastSlotB.SetItem(_itemA);
		// The items as they were before merging are put back into the revert fields, so a failed
		// acknowledgement restores the original contents.
		_itemA = originalA;
		_itemB = originalB;

		SoundManager.PlaySfx(SoundEffects.uiInventory, SoundManager.InventoryVolume, SoundManager.InventoryPitch);

		Client.SendPacket(new GmSwap
		{
			OwnerA = OwnerId, SlotA = (byte)Id, OwnerB = other.OwnerId,
			SlotB = (byte)other.Id
		});

		DarzaWindow.Broker.PlayHapticFeedbackShort();
	}

	public void UseItem()
	{
		ItemData data = Item.Data;

		// Healing items do nothing while health is already at its maximum.
		if (data.RestoreHp > 0)
		{
			if (World.Shared.Player == null)
			{
				return;
			}

			if (World.Shared?.Player != null)
			{
				Player player = World.Shared.Player;

				if (player.Health >= player.GetStat(PlayerStat.Health))
				{
					return;
				}
			}
		}

		if (data is EquipmentData
			{
				Projectiles.Length: > 0
			} equip)
		{
			if (World.Shared == null || World.Shared.Player == null)
			{
				return;
			}

			// Slot 1 holds the ability: when it can be used, the player aims and the ability fires
			// at the chosen point.
			if (Id == 1)
			{
				if (World.Shared.Player.CanUseAbility(equip, true))
				{
					World.Shared.GameScene.GameInput.Aim(point =>
					{
						World.Shared?.Player?.UseAbility(new(point.X, point.Y));
					});
				}
			}
			else
			{
				// In other slots only consumable projectile items act, after aiming at a target.
				if (equip.Consumable)
				{
					World.Shared.GameScene.GameInput.Aim(p =>
					{
						GamePoint target = new(p.X, p.Y);
						Activate(target);
						World.Shared.Player.ShootItem(Item, equip, target);
					});
				}
			}
		}
		else if (Id != 1)
		{
			// Items without projectiles are activated at once outside the ability slot.
			Activate(null);
		}
	}

	private bool IsDropped()
	{
		if (DarzaWindow.IsMobile)
		{
			// On mobile a drop needs the slot beyond 25% of the height and inside the left 70% of
			// the width; on desktop beyond 30% of the height.
			return ExactPosition.Y > (DarzaWindow.Height * 0.25f) && ExactPosition.X < (DarzaWindow.Width * 0.7f);
		}

		return ExactPosition.Y > (DarzaWindow.Height * 0.3f);
	}

	private Slot SlotAt()
	{
		Vector3 ep = ExactPosition;

		foreach (Slot[] slots in _activeSlots)
		{
			foreach (Slot slot in slots)
			{
				if (slot == null || slot == this)
				{
					continue;
				}

				// Hit boxes use DefaultSize, not the stretched Size, so wide sprites do not grow
				// the target; the first slot whose box holds this slot's centre wins.
				Vector2 os = new(slot.DefaultSize * slot._exactScale.X, slot.DefaultSize * slot._exactScale.Y);
				Rectangle r = new((int)(slot.ExactPosition.X - os.X * slot.Origin.X),
					(int)(slot.ExactPosition.Y - os.Y * slot.Origin.Y),
					(int)os.X, (int)os.Y);

				if (r.Contains((int)ep.X, (int)ep.Y))
				{
					return slot;
				}
			}
		}

		return null;
	}

	public override void Update(ClientTime time)
	{
		CurrentSkinEffect?.Update(time);

		Animation?.Update(time.ElapsedSec);

		base.Update(time);
	}

	public override void LateUpdate(ClientTime time)
	{
		if (CurrentSkinEffect != null)
		{
			// The effect sits 40% of the scaled height off the slot centre and scales with the
			// slot.
			Vector3 pScale = _exactScale * new Vector3(Size.X, Size.Y, Size.Y);
			CurrentSkinEffect.SetExactPosition(ExactPosition - new Vector3(0, pScale.Y, 0) * 0.4f);
			CurrentSkinEffect.SetExactScale(pScale);
			CurrentSkinEffect.LateUpdate(time);
		}

		// The count label is rescaled every frame to 40% of DefaultSize.
		_count.ScaleTo(DefaultSize * 0.4f);

		base.LateUpdate(time);
	}

	public void PlaySfx(SoundEffectAction action, float pitch = 0)
	{
		if (Item.Data == null || SoundManager.Muted)
		{
			return;
		}

		foreach (SoundEffectData se in Item.Data.SoundEffects)
		{
			// Each matching entry plays one of its effects picked at random; shoot sounds use the
			// weapon volume.
			if (se.Action == action && se.Effects.Length != 0)
			{
				float volume = SoundManager.SFXVolume;
				if (se.Action == SoundEffectAction.Shoot)
				{
					volume = SoundManager.WeaponSFXVolume;
				}

				SoundManager.PlaySfx(se.Effects[dRandom.Next(se.Effects.Length)], volume, pitch);
			}
		}
	}

	public static void AddSlots(Slot[] slots)
	{
		_activeSlots.Add(slots);
	}

	public static void RemoveSlots(Slot[] slots)
	{
		_activeSlots.Remove(slots);
	}

	#region Net swap

	/// <summary>
	/// Only one slot drags at a time; touch handlers ignore every other slot.
	/// </summary>
	public static Slot Dragging;

	/// <summary>
	/// Pending state between sending a GmSwap and its acknowledgement; while set, TouchDown blocks
	/// new drags.
	/// </summary>
	private static bool _swapped, _dropped;
	private static Slot _lastSlotA, _lastSlotB;
	private static Item _itemA, _itemB;

	public static void SwapAckSuccess()
	{
		_swapped = false;
		_dropped = false;
		_lastSlotA = null;
		_lastSlotB = null;
	}

	/// <summary>
	/// This will revert failed swapped or failed drop
	/// </summary>
	public static void SwapAckFailed()
	{
		// A pending swap restores both slots, otherwise a pending drop restores the dropped item;
		// the swap is checked first.
		if (_swapped)
		{
			_swapped = false;
			_lastSlotA.SetItem(_itemA);
			_lastSlotB.SetItem(_itemB);
		}
		else if (_dropped)
		{
			_dropped = false;
			_lastSlotA.SetItem(_itemA);
		}
	}

	public static void ResetSlots()
	{
		// Also reset swap
		SwapAckSuccess();

		// Registered arrays, the drag, the last tap and any use confirmation are all cleared.
		_activeSlots.Clear();
		Dragging = null;
		_lastTap = null;
		_useConfirmation?.Close();
		_useConfirmation = null;
	}

	#endregion
}
