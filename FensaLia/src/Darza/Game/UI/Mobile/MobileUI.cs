/*
 * Builds and runs the touch-screen in-game HUD as a node tree under seven anchored region nodes,
 * and implements the GameUI callbacks that push stats, quests, gauges and map changes into it. The
 * constructor loads persisted options and subscribes to their change events. SetupUI then creates
 * the stat bars, chat and both button clusters, and UpdateScale lays them out. That order matters
 * because later steps read sizes and objects made by earlier ones. Each frame, Update reads
 * MobileInput joystick state to show or hide the guidance arrows, and slides the chat box up with
 * the on-screen keyboard. Quest changes swap a single boss health bar through a fade-out, fade-in
 * handshake, which parks the next quest in _pendingQuest while a fade is running.
 */
using System;
using JalbeVia.Data;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Attainments;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Darza.Game.UI.IxvatecPages;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Game.UI.Menus.Requests;
using FensaLia.Darza.Game.UI.Mobile.Tabs;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;

namespace FensaLia.Darza.Game.UI.Mobile
{
	/// <summary>
	/// Mobile GameUI implementation; most desktop-only callbacks further down have empty bodies, so
	/// those events have no effect on this HUD.
	/// </summary>
	public class MobileUI : GameUI
	{
		public MobileUI(Scene scene)
		{
			// Sets the shared static GameUI.UI to this instance before anything else runs, so it
			// is already set for the rest of construction.
			GameUI.UI = this;
			_drawGuidance = Prefs.LoadOption(Options.DrawGuidance);
			_buttonSize = Prefs.LoadOption(Options.ButtonSize);
			// A change to the ButtonSize option re-runs the bottom-right layout with the new boxed
			// value. This is the only subscription detached again in OnRemoveFromScene.
			_buttonSize.OnValueChanged += ResizeBottomRightCluster;
			showDebug = Prefs.LoadOption(Options.DisplayDebugData);
			// The debug, chat visibility and chat scale options each get a handler that copies the
			// new value into Prefs.
			showDebug.OnValueChanged += ShowDebugChanged;
			_drawPublicChat = Prefs.LoadOption(Options.DrawPublicChat);
			_drawPublicChat.OnValueChanged += DrawPublicChatChanged;
			_drawPrivateChat = Prefs.LoadOption(Options.DrawPrivateChat);
			_drawPrivateChat.OnValueChanged += DrawPrivateChatChanged;
			_drawGuildChat = Prefs.LoadOption(Options.DrawGuildChat);
			_drawGuildChat.OnValueChanged += DrawGuildChatChanged;
			_chatScale = Prefs.LoadOption(Options.ChatScale);
			_chatScale.OnValueChanged += ChatScaleChanged;
			// Eight placeholder slots, filled in MakeBottomRightCluster: index 0 backs Ability, 1
			// options, 2 nexus, 3 potion, 4 vaults, 5 hide-players, 6 camera offset and 7
			// auto-fire.
			PlaceHolderSlots = new Slot[8];
			Size = scene.Size;
			// With anchor and origin both at (0,0) and Size equal to the scene size, this root
			// node covers the whole scene from its corner.
			ParentAnchor = new Vector2(0f, 0f);
			Origin = new Vector2(0f, 0f);
			_middleRegion = new Node
			{
				ParentAnchor = new Vector2(0.5f, 0.5f),
				Layer = 1000
			};
			_centerRegion = new Node
			{
				ParentAnchor = new Vector2(0.5f, 0f)
			};
			_centerRegion2 = new Node
			{
				ParentAnchor = new Vector2(0.5f, 0f)
			};
			_bottomLeftRegion = new Node
			{
				ParentAnchor = new Vector2(0f, 0f)
			};
			// The corner regions are inset by the window offsets. The right-hand one uses a
			// negative X so that its inset points inward from its x=1 anchor.
			_bottomLeftRegion.Position.X = (float)DarzaWindow.WidthOffset;
			_bottomLeftRegion.Position.Y = (float)DarzaWindow.HeightOffset;
			_bottomRightRegion = new Node
			{
				ParentAnchor = new Vector2(1f, 0f)
			};
			_bottomRightRegion.Position.X = (float)(-(float)DarzaWindow.WidthOffset);
			_bottomRightRegion.Position.Y = (float)DarzaWindow.HeightOffset;
			_topLeftRegion = new Node
			{
				ParentAnchor = new Vector2(0f, 1f)
			};
			_topLeftRegion.Position.X = (float)DarzaWindow.WidthOffset;
			_topLeftRegion.Position.Y = (float)DarzaWindow.HeightOffset;
			// The top-right region gets no inset here; its horizontal offset is applied to Tabs by
			// SetOffsetRight.
			_topRightRegion = new Node
			{
				ParentAnchor = new Vector2(1f, 1f)
			};
			AddChild(_middleRegion);
			AddChild(_centerRegion);
			AddChild(_centerRegion2);
			AddChild(_bottomRightRegion);
			AddChild(_bottomLeftRegion);
			AddChild(_topLeftRegion);
			AddChild(_topRightRegion);
			// The item layer must exist before SetupUI, because MakeBottomRightCluster registers
			// the placeholder slots through ItemLayer, which returns _items.
			_items = new ItemDrawLayer();
			AddChild(_items);
			// Creates hpBar, Chat, ChatBox and every button. UpdateScale, SetOffsetLeft and
			// SetOffsetRight below all dereference these, so this call has to come first.
			SetupUI();
			Tabs = new TabController(Size, this)
			{
				Origin = new Vector2(1f, 1f)
			};
			// When the tab controller hides or shows its buttons, the bottom-right cluster fades
			// the other way through OnHideTabs and OnShowTabs.
			Tabs.OnHideButtons = new Action(OnHideTabs);
			Tabs.OnShowButtons = new Action(OnShowTabs);
			_topRightRegion.AddChild(Tabs);
			_questIndicatorParent = new Node();
			_middleRegion.AddChild(_questIndicatorParent);
			_questIndicator = new QuestIndicator(scene.Size);
			_questIndicatorParent.AddChild(_questIndicator);
			// The indicator starts with no quest until SetQuest supplies one.
			_questIndicator.RemoveQuest();
			// First layout pass. It needs hpBar's size and Chat from SetupUI.
			UpdateScale();
			World.PlayerCreated += PlayerCreated;
			// Plain assignment, unlike the += subscription on the line above.
			World.PlayerPotionItemUpdated = PlayerPotionIndexUpdated;
			// Both offset setters recompute the chat box width from _originalChatBoxSize, which
			// SetupUI records, and SetOffsetRight also moves Tabs. They must therefore stay after
			// SetupUI and after Tabs is created.
			SetOffsetLeft(Prefs.ui_offset_left);
			SetOffsetRight(Prefs.ui_offset_right);
			// A full-size black square starting fully transparent. FadeIn, FadeOut and FadeInOut
			// animate it under the "Fade" action key.
			BlackScreen = TextureManager.LocalSprites.CreateSquare();
			BlackScreen.Color = Color.Black;
			BlackScreen.Size = Size;
			BlackScreen.Alpha = 0f;
			_middleRegion.AddChild(BlackScreen);
		}

		public override void SetQuestArrowHidden(bool hidden)
		{
			// Toggles the wrapper node, so the indicator's own state set through SetQuest and
			// RemoveQuest is left as it is.
			_questIndicatorParent.Hidden = hidden;
		}

		public override void SetQuestArrowScale(float scale)
		{
			// The option factor multiplies the cached base scale rather than the current scale, so
			// repeated calls do not compound. For example, a ScaleCache of 2 with a factor of 0.5
			// gives 1, and then 0.75 gives 1.5.
			_questIndicator.Scale = _questIndicator.ScaleCache * scale;
			_questIndicator.ScaleFromOption = scale;
		}

		/// <summary>
		/// Option handlers receive the new value boxed as object. The casts here and in the
		/// handlers below assume the option stores exactly a bool or a float.
		/// </summary>
		private void ShowDebugChanged(object obj)
		{
			Prefs.show_debug = (bool)obj;
			// Unlike the three chat visibility handlers below, this one and ChatScaleChanged do
			// not call GameSettings.Flush.
			Scene.DebugLabel.Hidden = !Prefs.show_debug;
		}

		private void DrawPublicChatChanged(object obj)
		{
			Prefs.draw_public_chat = (bool)obj;
			GameSettings.Flush();
		}

		private void DrawPrivateChatChanged(object obj)
		{
			Prefs.draw_private_chat = (bool)obj;
			GameSettings.Flush();
		}

		private void DrawGuildChatChanged(object obj)
		{
			Prefs.draw_guild_chat = (bool)obj;
			GameSettings.Flush();
		}

		private void ChatScaleChanged(object obj)
		{
			Prefs.chat_scale = (float)obj;
			// The same uniform scale is applied when SetupUI creates Chat.
			Chat.Scale = new Vector3(Prefs.chat_scale);
		}

		private void OnHideTabs()
		{
			// Fades out the cluster with the same duration, easing and third argument that
			// OnShowTabs uses to fade it back in. _options is not included in the fade.
			_toggleHidePlayers.RunAction(NodeAction.FadeOut(0.3f, StepModifier.EaseOutSlow, 0.66f));
			Vaults.RunAction(NodeAction.FadeOut(0.3f, StepModifier.EaseOutSlow, 0.66f));
			Ability.RunAction(NodeAction.FadeOut(0.3f, StepModifier.EaseOutSlow, 0.66f));
			_nexus.RunAction(NodeAction.FadeOut(0.3f, StepModifier.EaseOutSlow, 0.66f));
			_camOffset.RunAction(NodeAction.FadeOut(0.3f, StepModifier.EaseOutSlow, 0.66f));
			_autoFire.RunAction(NodeAction.FadeOut(0.3f, StepModifier.EaseOutSlow, 0.66f));
			// A hidden potion button is skipped, so the fade does not act on it while there is no
			// potion.
			if (!Potion.Hidden)
			{
				Potion.RunAction(NodeAction.FadeOut(0.3f, StepModifier.EaseOutSlow, 0.66f));
			}
			Slot[] placeHolderSlots = PlaceHolderSlots;
			for (int i = 0; i < placeHolderSlots.Length; i++)
			{
				// The placeholder slots use 1 as the third fade argument, where the buttons use
				// 0.66.
				placeHolderSlots[i].RunAction(NodeAction.FadeOut(0.3f, StepModifier.EaseOutSlow, 1f));
			}
		}

		private void OnShowTabs()
		{
			_toggleHidePlayers.RunAction(NodeAction.FadeIn(0.3f, StepModifier.EaseInSlow, 0.66f));
			Vaults.RunAction(NodeAction.FadeIn(0.3f, StepModifier.EaseInSlow, 0.66f));
			Ability.RunAction(NodeAction.FadeIn(0.3f, StepModifier.EaseInSlow, 0.66f));
			_nexus.RunAction(NodeAction.FadeIn(0.3f, StepModifier.EaseInSlow, 0.66f));
			_camOffset.RunAction(NodeAction.FadeIn(0.3f, StepModifier.EaseInSlow, 0.66f));
			_autoFire.RunAction(NodeAction.FadeIn(0.3f, StepModifier.EaseInSlow, 0.66f));
			if (!Potion.Hidden)
			{
				Potion.RunAction(NodeAction.FadeIn(0.3f, StepModifier.EaseInSlow, 0.66f));
			}
			Slot[] placeHolderSlots = PlaceHolderSlots;
			for (int i = 0; i < placeHolderSlots.Length; i++)
			{
				placeHolderSlots[i].RunAction(NodeAction.FadeIn(0.3f, StepModifier.EaseInSlow, 1f));
			}
		}

		/// <summary>
		/// Hides the bars, the joystick arrows and the options button. The three texts live in
		/// slotsGol under _centerRegion2, which stays visible, so each text is hidden individually.
		/// </summary>
		public void ShowOnlyTabs()
		{
			_middleRegion.Hidden = true;
			_centerRegion.Hidden = true;
			_options.Hidden = true;
			xpText.Hidden = true;
			hpText.Hidden = true;
			mpText.Hidden = true;
		}

		/// <summary>
		/// The chat box width is the recorded full width minus both side offsets. For example, an
		/// original width of 900 with right 40 and left 20 gives 840. The left value is read from
		/// Prefs.ui_offset_left, so that pref must hold the left offset currently applied.
		/// </summary>
		public void SetOffsetRight(int offset)
		{
			Tabs.Position.X = (float)(-(float)offset);
			_bottomRightRegion.Position.X = (float)(-(float)offset);
			ChatBox.Size.X = _originalChatBoxSize - (float)offset - (float)Prefs.ui_offset_left;
			Tabs.SetBackgroundOffset(offset);
		}

		public void SetOffsetLeft(int offset)
		{
			_bottomLeftRegion.Position.X = (float)offset;
			_topLeftRegion.Position.X = (float)offset;
			// The mirror of SetOffsetRight: this side's offset comes from the argument and the
			// other side's from Prefs.ui_offset_right.
			ChatBox.Size.X = _originalChatBoxSize - (float)offset - (float)Prefs.ui_offset_right;
		}

		/// <summary>
		/// Hides the stat bars, the bottom-right cluster and the tabs, but leaves the middle
		/// region, both left regions and shieldText as they are. The texts are hidden separately
		/// because their parent region is not touched.
		/// </summary>
		public override void SetHidden(bool hidden)
		{
			_centerRegion.Hidden = hidden;
			_bottomRightRegion.Hidden = hidden;
			_topRightRegion.Hidden = hidden;
			xpText.Hidden = hidden;
			hpText.Hidden = hidden;
			mpText.Hidden = hidden;
		}

		protected override void OnRemoveFromScene(Scene scene)
		{
			base.OnRemoveFromScene(scene);
			// Only the ButtonSize handler is detached here.
			_buttonSize.OnValueChanged -= ResizeBottomRightCluster;
		}

		private void SetupUI()
		{
			GameTexture sprites = TextureManager.LocalTextures.UI;
			// Each bar is both a child of _centerRegion and registered as draw-only in this
			// cropped layer, which is itself a child of _centerRegion.
			cropped = new CroppedObjectLayer();
			_centerRegion.AddChild(cropped);
			hpBar = new StatBar(TextureManager.LocalSprites.Mobile_Health_Bar_Red_Background, TextureManager.LocalSprites.Mobile_Health_Bar_Red, TextureManager.LocalSprites.Mobile_Health_Bar_Red_Hit, TextureManager.LocalSprites.Mobile_Health_Bar_White, TextureManager.LocalSprites.Invisible, false)
			{
				Origin = new Vector2(0.5f, 0f)
			};
			_centerRegion.AddChild(hpBar);
			cropped.AddDrawOnly(hpBar);
			shieldBar = new StatBar(TextureManager.LocalSprites.Mobile_Shield_Bar_Background, TextureManager.LocalSprites.Mobile_Shield_Bar, TextureManager.LocalSprites.Mobile_Shield_Bar_Hit, TextureManager.LocalSprites.Mobile_Health_Bar_White, TextureManager.LocalSprites.Invisible, false)
			{
				Origin = new Vector2(0.5f, 0f)
			};
			_centerRegion.AddChild(shieldBar);
			cropped.AddDrawOnly(shieldBar);
			mpBar = new StatBar(TextureManager.LocalSprites.Mobile_Health_Bar_Blue_Background, TextureManager.LocalSprites.Mobile_Health_Bar_Blue, TextureManager.LocalSprites.Mobile_Health_Bar_Blue_Hit, TextureManager.LocalSprites.Mobile_Health_Bar_White, TextureManager.LocalSprites.Invisible, false)
			{
				Origin = new Vector2(0.5f, 0f)
			};
			_centerRegion.AddChild(mpBar);
			cropped.AddDrawOnly(mpBar);
			xpBar = new StatBar(TextureManager.LocalSprites.Mobile_Health_Bar_Green_Background, TextureManager.LocalSprites.Mobile_Health_Bar_Green, TextureManager.LocalSprites.Mobile_Health_Bar_Green_Hit, TextureManager.LocalSprites.Mobile_Health_Bar_White, TextureManager.LocalSprites.Invisible, false)
			{
				Origin = new Vector2(0.5f, 0f)
			};
			_centerRegion.AddChild(xpBar);
			cropped.AddDrawOnly(xpBar);
			// The glory bar starts hidden; UpdateExp swaps it with the xp bar at level 20.
			gloryBar = new StatBar(TextureManager.LocalSprites.Mobile_Health_Bar_Orange_Background, TextureManager.LocalSprites.Mobile_Health_Bar_Orange, TextureManager.LocalSprites.Mobile_Health_Bar_Orange_Hit, TextureManager.LocalSprites.Mobile_Health_Bar_White, TextureManager.LocalSprites.Invisible, false)
			{
				Hidden = true,
				Origin = new Vector2(0.5f, 0f)
			};
			_centerRegion.AddChild(gloryBar);
			cropped.AddDrawOnly(gloryBar);
			// The text layer copies _centerRegion2's origin and anchor. Because UpdateScale gives
			// _centerRegion2 the same scale as _centerRegion, the texts line up with the bars.
			slotsGol = new GameObjectLayer
			{
				Origin = _centerRegion2.Origin,
				ParentAnchor = _centerRegion2.ParentAnchor
			};
			_centerRegion2.AddChild(slotsGol);
			hpText = CreateBarText(16f);
			hpText.Text = "";
			slotsGol.AddChild(hpText);
			mpText = CreateBarText(16f);
			mpText.Text = "";
			slotsGol.AddChild(mpText);
			xpText = CreateBarText(16f);
			xpText.Text = "";
			slotsGol.AddChild(xpText);
			shieldText = CreateBarText(16f);
			shieldText.Text = "";
			// The shield text starts fully transparent; UpdateShield fades it in only when a
			// positive shield value arrives.
			shieldText.Alpha = 0f;
			slotsGol.AddChild(shieldText);
			// The chat panel is 80% of the scene width and half its height. UpdateScale reapplies
			// this size and positions it on every layout pass.
			Chat = new SideChat(new Vector2(Size.X * 0.8f, Size.Y * 0.5f));
			Chat.Scale = new Vector3(Prefs.chat_scale);
			_bottomLeftRegion.AddChild(Chat);
			// The box is the scene width minus three window width offsets, and 7% of the scene
			// height. For example, 1920x1080 with an offset of 40 gives 1800 by 75.6.
			Vector2 size = new Vector2(Size.X - (float)(DarzaWindow.WidthOffset * 3), Size.Y * 0.07f);
			ChatBox = TextureManager.LocalSprites.CreateChatBox(size, size.Y * 0.9f);
			ChatBox.Position.X = (float)DarzaWindow.WidthOffset;
			ChatBox.Position.Y = 0f;
			ChatBox.SampleState = SampleStates.Point;
			ChatBox.Origin = new Vector2(0f, 0f);
			ChatBox.TextColor = Color.White;
			ChatBox.CaretColor = Color.White;
			ChatBox.Hidden = true;
			ChatBox.AllowFormatting = false;
			// Enter goes through ChatFinished and sends the text. The Cancel label below only
			// discards it.
			ChatBox.OnEnter = new Action(ChatFinished);
			_bottomLeftRegion.AddChild(ChatBox);
			LabelNode labelNode = new LabelNode
			{
				Font = GameFont.Jaunt32,
				Bold = true,
				Outlined = true,
				Touchable = true,
				TouchColorShift = true,
				Origin = new Vector2(0f, 0.5f),
				ParentAnchor = new Vector2(1f, 0.5f),
				OnTouchEnd = delegate(Node n, TouchLocation t, bool c)
				{
					// The cancel action runs only when the touch-end bool is true, the same gate
					// BottomLeftButtonPressed uses.
					if (c)
					{
						CancelChat();
					}
				},
				Text = "Cancel"
			};
			labelNode.Position.X = size.Y * 0.15f;
			LabelNode labelNode2 = labelNode;
			labelNode2.ScaleTo(size.Y * 0.8f);
			ChatBox.AddChild(labelNode2);
			// Narrows the box so that the Cancel label's scaled width plus a gap of 0.3 times the
			// box height fits inside the original width.
			ChatBox.Size.X = size.X - labelNode2.Size.X * labelNode2.Scale.X - size.Y * 0.3f;
			// Recorded before any side offset is subtracted; both offset setters start from this
			// width.
			_originalChatBoxSize = ChatBox.Size.X;
			ChatBox.Size.X -= (float)Prefs.ui_offset_right;
			// The top-left cluster is built first. AddNewBar and the unlock counters later
			// position themselves from _optionsSprite, which is created there.
			MakeTopLeftCluster();
			MakeBottomRightCluster();
			// Both arrows start hidden. Update fades them in and out and sets their rotation and
			// position every frame.
			_moveArrow = new SpriteNode(sprites, TextureManager.LocalSprites.Arrow);
			_moveArrow.ScaleAspectHeight(Size.Y * 0.03f);
			_moveArrow.Origin = new Vector2(1f, 0.5f);
			_moveArrow.Color = UIColors.MoveArrow;
			_moveArrow.Hidden = true;
			_middleRegion.AddChild(_moveArrow);
			_attackArrow = new SpriteNode(sprites, TextureManager.LocalSprites.Arrow);
			_attackArrow.ScaleAspectHeight(Size.Y * 0.03f);
			_attackArrow.Origin = new Vector2(1f, 0.5f);
			_attackArrow.Color = UIColors.ShootArrow;
			_attackArrow.Hidden = true;
			_middleRegion.AddChild(_attackArrow);
			RequestsManager = new GameRequestsManager();
			RequestsManager.ParentAnchor = new Vector2(0f, 1f);
			AddChild(RequestsManager);
		}

		private static LabelNode CreateBarText(float size)
		{
			// Origin y of -0.5 puts the label's anchor point below its bounds. UpdateScale then
			// places each text at its bar's position plus (1,-0.25).
			LabelNode labelNode = new LabelNode
			{
				Font = GameFont.Jaunt32,
				Alignment = Alignment.Center,
				Origin = new Vector2(0.5f, -0.5f)
			};
			// The size argument goes to ScaleTo, so every bar text is scaled to 16.
			labelNode.ScaleTo(size);
			return labelNode;
		}

		private void PlayerCreated(Player player)
		{
			CharacterData characterData = (CharacterData)player.Data;
		}

		private void PlayerPotionIndexUpdated(int index, Item item)
		{
			// Any negative index hides the button, but only -1 clears it to Item.Blank. An index
			// of -2, for example, hides the button yet still passes the given item to SetItem.
			Potion.Hidden = (index < 0);
			if (index == -1)
			{
				Potion.SetItem(Item.Blank);
				return;
			}
			Potion.SetItem(item);
		}

		private void MakeBottomRightCluster()
		{
			// Each slot is blank, untouchable and hidden. It only backs the button that wraps it
			// and is registered with the item layer.
			for (int i = 0; i < PlaceHolderSlots.Length; i++)
			{
				PlaceHolderSlots[i] = new Slot(i, 50f, SlotType.Blank, TextureManager.GetSlotTypeSprite(SlotType.Blank), false);
				PlaceHolderSlots[i].Touchable = false;
				PlaceHolderSlots[i].Origin = new Vector2(0.5f, 0.5f);
				PlaceHolderSlots[i].ParentAnchor = new Vector2(0.5f, 0.5f);
				PlaceHolderSlots[i].Hidden = true;
			}
			ItemLayer.AddSlots(PlaceHolderSlots);
			// The ability button handles the whole touch lifecycle (begin, move, end) because it
			// drives an aiming joystick. The other buttons react to only one or two phases.
			Ability = new AbilityButton(0f, PlaceHolderSlots[0])
			{
				Origin = new Vector2(1f, 0f),
				OnTouchBegan = new Action<Node, TouchLocation>(AbilityTouchBegin),
				OnTouchMoved = new Action<Node, TouchLocation>(AbilityTouchMoved),
				OnTouchEnd = new Action<Node, TouchLocation, bool>(AbilityTouchEnded)
			};
			// Every cluster button rests at alpha 0.66, the same figure passed to the tab fades.
			Ability.Alpha = 0.66f;
			_bottomRightRegion.AddChild(Ability);
			Vaults = new PlaceholderButton(0f, SlotTypeSprites.ShowBagContents, PlaceHolderSlots[4])
			{
				Origin = new Vector2(0.5f, 0f),
				OnTouchBegan = new Action<Node, TouchLocation>(VaultsTouchBegin),
				OnTouchEnd = new Action<Node, TouchLocation, bool>(VaultsTouchEnded)
			};
			Vaults.Alpha = 0.66f;
			_bottomRightRegion.AddChild(Vaults);
			_toggleHidePlayers = new PlaceholderButton(0f, SlotTypeSprites.PlayerToggle, PlaceHolderSlots[5])
			{
				Origin = new Vector2(0.5f, 0f),
				OnTouchBegan = new Action<Node, TouchLocation>(HidePlayersTouchBegin)
			};
			_toggleHidePlayers.Alpha = 0.66f;
			_bottomRightRegion.AddChild(_toggleHidePlayers);
			_camOffset = new PlaceholderButton(0f, SlotTypeSprites.CameraOffset, PlaceHolderSlots[6])
			{
				Origin = new Vector2(0.5f, 0f),
				OnTouchBegan = new Action<Node, TouchLocation>(CameraOffsetBegin)
			};
			_camOffset.Alpha = 0.66f;
			_bottomRightRegion.AddChild(_camOffset);
			_autoFire = new PlaceholderButton(0f, SlotTypeSprites.Autofire, PlaceHolderSlots[7])
			{
				Origin = new Vector2(0.5f, 0f),
				OnTouchBegan = new Action<Node, TouchLocation>(ToggleAutoFireBegin)
			};
			_autoFire.Alpha = 0.66f;
			_bottomRightRegion.AddChild(_autoFire);
			// _options starts on slot 1, but NexusUp and NewWorld repeatedly reset it to hidden at
			// the nexus button's position.
			_options = new PlaceholderButton(0f, SlotTypeSprites.Settings, PlaceHolderSlots[1])
			{
				Origin = new Vector2(0.5f, 0f),
				OnTouchEnd = new Action<Node, TouchLocation, bool>(BottomLeftButtonPressed)
			};
			_options.Alpha = 0.66f;
			_bottomRightRegion.AddChild(_options);
			_nexus = new PlaceholderButton(0f, SlotTypeSprites.Home, PlaceHolderSlots[2])
			{
				Origin = new Vector2(0.5f, 0f),
				OnTouchBegan = new Action<Node, TouchLocation>(NexusDown),
				OnTouchEnd = new Action<Node, TouchLocation, bool>(NexusUp)
			};
			_nexus.Alpha = 0.66f;
			_bottomRightRegion.AddChild(_nexus);
			// The potion button stays hidden until PlayerPotionIndexUpdated reports a non-negative
			// index.
			Potion = new PlaceholderButton(0f, SlotTypeSprites.Potion, PlaceHolderSlots[3])
			{
				Origin = new Vector2(1f, 0f),
				Hidden = true,
				OnTouchEnd = new Action<Node, TouchLocation, bool>(BottomLeftButtonPressed)
			};
			Potion.Alpha = 0.66f;
			_bottomRightRegion.AddChild(Potion);
			// The initial layout uses the stored ButtonSize value; later changes arrive through
			// the option's change event.
			this.ResizeBottomRightCluster(_buttonSize.GetValue<float>());
		}

		private void ResizeBottomRightCluster(object value)
		{
			// The base size grows linearly from 10% of the scene height at option 0 by another 30%
			// per unit. For example, a height of 1080 with option 0.5 gives 270, so Ability is
			// about 245, the nexus 216, options and potion 135, and the four small buttons 90.
			float num = Size.Y * (0.1f + 0.3f * (float)value);
			// A margin of 1% of the height: 10.8 at 1080. Every position below is built from this
			// margin and from num3, which is num times 1.06.
			float num2 = Size.Y * 0.01f;
			Ability.Resize(num / 1.1f);
			_nexus.Resize(num / 1.25f);
			_options.Resize(num / 2f);
			Potion.Resize(num / 2f);
			Vaults.Resize(num / 3f);
			_toggleHidePlayers.Resize(num / 3f);
			_autoFire.Resize(num / 3f);
			_camOffset.Resize(num / 3f);
			float num3 = num * 1.06f;
			// Positions are relative to the bottom-right region and depend on ScaledSize, so each
			// Resize call above must run before its button's position is computed.
			Vaults.Position = new Vector3(num2 - Vaults.ScaledSize.X * 0.01f, num2 + num3 * 0.1f, 0f);
			_toggleHidePlayers.Position = new Vector3(num2 - _toggleHidePlayers.ScaledSize.X * 3f, num2 + num3 * 0.85f, 0f);
			_autoFire.Position = new Vector3(num2 - _autoFire.ScaledSize.X * 0.01f, num2 + num3 * 0.5f, 0f);
			_camOffset.Position = new Vector3(num2 - _camOffset.ScaledSize.X * 3.75f, num2 + num3 * 0.55f, 0f);
			// The nexus is the only button offset by a negative margin, and it sits a full num3 up
			// from the margin.
			_nexus.Position = new Vector3(-num2 - _nexus.ScaledSize.X * 0.25f, num2 + num3, 0f);
			Potion.Position = new Vector3(num2 - Potion.ScaledSize.X * 3f, num2 * 10f, 0f);
			Ability.Position = new Vector3(-num2 * 3.5f, num2 * 2f, 0f);
		}

		/// <summary>
		/// The chat and teleport buttons are placed in the bottom-left region. The rest of this
		/// cluster hangs from the top-left region with origin (0,1) and a y of -20.
		/// </summary>
		private void MakeTopLeftCluster()
		{
			// Button height is 6.8% of the scene height, for example 73.44 at 1080.
			float scale = Size.Y * 0.068f;
			float y = 20f;
			GameObjectLayer gameObjectLayer = new GameObjectLayer();
			_topLeftRegion.AddChild(gameObjectLayer);
			float num = y;
			_chatButton = new ChatButton();
			_chatButton.Origin = new Vector2(0f, 0f);
			_chatButton.Position = new Vector3(0f, num, 0f);
			_chatButton.ScaleAspectHeight(scale);
			_chatButton.Touchable = true;
			_chatButton.TouchColorShift = true;
			_chatButton.OnTouchEnd = new Action<Node, TouchLocation, bool>(BottomLeftButtonPressed);
			_bottomLeftRegion.AddChild(_chatButton);
			_tpButton = new TPButton();
			_tpButton.Origin = new Vector2(0f, 0f);
			// The teleport button sits one third of the chat button's width to the right of it.
			_tpButton.Position = new Vector3(_chatButton.ScaledSize.X * 1.33f, num, 0f);
			_tpButton.ScaleAspectHeight(scale);
			_tpButton.Touchable = true;
			_tpButton.TouchColorShift = true;
			_tpButton.OnTouchEnd = new Action<Node, TouchLocation, bool>(BottomLeftButtonPressed);
			_bottomLeftRegion.AddChild(_tpButton);
			_bossHpBarLayer = new GameObjectLayer();
			_topLeftRegion.AddChild(_bossHpBarLayer);
			lootBoostDisplay = new LootBoostDisplay(Size.Y * 0.065f);
			lootBoostDisplay.Origin = new Vector2(0f, 1f);
			lootBoostDisplay.Position = new Vector3(Size.X * 0.1f, -y, 0f);
			lootBoostDisplay.Hidden = true;
			lootBoostDisplay.SampleState = SampleStates.Point;
			_topLeftRegion.AddChild(lootBoostDisplay);
			float num2 = 0.33f;
			_optionsSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Settings));
			_optionsSprite.Origin = new Vector2(0f, 1f);
			_optionsSprite.Position = new Vector3(0f, -y, 0f);
			_optionsSprite.ScaleAspectHeight(scale);
			_optionsSprite.Touchable = true;
			_optionsSprite.TouchColorShift = true;
			_optionsSprite.OnTouchEnd = new Action<Node, TouchLocation, bool>(BottomLeftButtonPressed);
			_optionsSprite.SampleState = SampleStates.Point;
			_topLeftRegion.AddChild(_optionsSprite);
			_challengeSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Challenges));
			_challengeSprite.Origin = new Vector2(0f, 1f);
			// Each next icon in the row starts at the previous icon's right edge plus a gap of
			// 0.33 of a width.
			_challengeSprite.Position = new Vector3(_optionsSprite.Position.X + _optionsSprite.ScaledSize.X + _optionsSprite.ScaledSize.X * num2, -y, 0f);
			_challengeSprite.ScaleAspectHeight(scale);
			_challengeSprite.Touchable = true;
			_challengeSprite.TouchColorShift = true;
			_challengeSprite.OnTouchEnd = new Action<Node, TouchLocation, bool>(BottomLeftButtonPressed);
			_challengeSprite.SampleState = SampleStates.Point;
			_topLeftRegion.AddChild(_challengeSprite);
			_packagesSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.PackageBag));
			_packagesSprite.ScaleAspectHeight(scale * 1f);
			_packagesSprite.Touchable = true;
			_packagesSprite.TouchColorShift = true;
			_packagesSprite.Origin = new Vector2(0f, 1f);
			_packagesSprite.Position = new Vector3(_challengeSprite.Position.X + _challengeSprite.ScaledSize.X + _packagesSprite.ScaledSize.X * num2, -y, 0f);
			_packagesSprite.OnTouchEnd = new Action<Node, TouchLocation, bool>(BottomLeftButtonPressed);
			_packagesSprite.SampleState = SampleStates.Point;
			// The packages icon is hidden when Player.Packages is empty. NewWorld re-evaluates
			// this for every map.
			_packagesSprite.Hidden = (Player.Packages.Length == 0);
			_topLeftRegion.AddChild(_packagesSprite);
			_testButton = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.You));
			_testButton.ScaleAspectHeight(scale * 1f);
			_testButton.Origin = new Vector2(0f, 1f);
			_testButton.Position = new Vector3(_packagesSprite.Position.X + _packagesSprite.ScaledSize.X + _testButton.ScaledSize.X * num2, -y, 0f);
			_testButton.Touchable = true;
			_testButton.TouchColorShift = true;
			_testButton.OnTouchEnd = new Action<Node, TouchLocation, bool>(BottomLeftButtonPressed);
			_testButton.SampleState = SampleStates.Point;
			// The position is remembered so that NewWorld can move this icon into the packages
			// icon's place when packages are hidden, and back again afterwards.
			_testButtonPosition = _testButton.Position;
			_topLeftRegion.AddChild(_testButton);
			_characterUnlocks = new ItemObject(TextureManager.GetSprite("Items", 1007, false));
			// The unlock counters sit two options-icon heights, plus ten times its scale, below
			// the row. They stay hidden until NewWorld enters the matching map.
			_characterUnlocks.Position = new Vector3(0f, -_optionsSprite.ScaledSize.Y * 2f - _optionsSprite.Scale.Y * 10f, 0f);
			_characterUnlocks.Origin = new Vector2(0f, 1f);
			_characterUnlocks.SampleState = SampleStates.Point;
			_characterUnlocks.ScaleAspectHeight(scale * 0.75f);
			_characterUnlocks.Touchable = true;
			_characterUnlocks.HoverText = "Character Unlocks";
			_characterUnlocks.Hidden = true;
			gameObjectLayer.AddChild(_characterUnlocks);
			_characterUnlocksLabel = new LabelNode();
			_characterUnlocksLabel.Font = GameFont.Jaunt32;
			_characterUnlocksLabel.ScaleTo(scale * 0.75f);
			_characterUnlocksLabel.Origin = new Vector2(0f, 1f);
			// The label starts just right of its icon, three icon-scale units further over, and is
			// raised by an extra 6 against the icon.
			_characterUnlocksLabel.Position = new Vector3(_characterUnlocks.ScaledSize.X + _characterUnlocks.Scale.X * 3f, -_optionsSprite.ScaledSize.Y * 2f + (_optionsSprite.Scale.Y * -10f - 6f), 0f);
			_characterUnlocksLabel.ParentAnchor = new Vector2(0f, 1f);
			_characterUnlocksLabel.Text = "0";
			_characterUnlocksLabel.Touchable = true;
			_characterUnlocksLabel.HoverText = "Character Unlocks";
			_characterUnlocksLabel.Hidden = true;
			gameObjectLayer.AddChild(_characterUnlocksLabel);
			_vaultUnlocks = new ItemObject(TextureManager.GetSprite("Environment_8x8", 36, false));
			_vaultUnlocks.Position = new Vector3(0f, -_optionsSprite.ScaledSize.Y * 2f - _optionsSprite.Scale.Y * 10f, 0f);
			_vaultUnlocks.Origin = new Vector2(0f, 1f);
			_vaultUnlocks.SampleState = SampleStates.Point;
			_vaultUnlocks.ScaleAspectHeight(scale * 0.75f);
			_vaultUnlocks.Touchable = true;
			_vaultUnlocks.HoverText = "Vault Unlocks";
			_vaultUnlocks.Hidden = true;
			gameObjectLayer.AddChild(_vaultUnlocks);
			_vaultUnlocksLabel = new LabelNode();
			_vaultUnlocksLabel.Font = GameFont.Jaunt32;
			_vaultUnlocksLabel.ScaleTo(scale * 0.75f);
			_vaultUnlocksLabel.Origin = new Vector2(0f, 1f);
			_vaultUnlocksLabel.Position = new Vector3(_vaultUnlocks.ScaledSize.X + _vaultUnlocks.Scale.X * 3f, -_optionsSprite.ScaledSize.Y * 2f + (_optionsSprite.Scale.Y * -10f - 6f), 0f);
			_vaultUnlocksLabel.ParentAnchor = new Vector2(0f, 1f);
			_vaultUnlocksLabel.Text = "0";
			_vaultUnlocksLabel.Touchable = true;
			_vaultUnlocksLabel.HoverText = "Vault Unlocks";
			_vaultUnlocksLabel.Hidden = true;
			gameObjectLayer.AddChild(_vaultUnlocksLabel);
			GaugesManager = new InstanceGaugesManager();
			GaugesManager.Origin = new Vector2(0f, 1f);
			// The gauges sit below the unlock counters, 25 options-scale units further down
			// instead of 10.
			GaugesManager.Position = new Vector3(0f, -_optionsSprite.ScaledSize.Y * 2f - _optionsSprite.Scale.Y * 25f, 0f);
			GaugesManager.ScaleAspectHeight(scale * 0.015f);
			_topLeftRegion.AddChild(GaugesManager);
		}

		private void BottomLeftButtonPressed(Node n, TouchLocation t, bool c)
		{
			// Touch ends with a false bool are ignored. Dispatch is then by reference identity,
			// and any node without a branch does nothing.
			if (!c)
			{
				return;
			}
			if (n == _chatButton)
			{
				ChatPressed();
				return;
			}
			if (n == _tpButton)
			{
				TPPressed();
				return;
			}
			if (n == _challengeSprite)
			{
				ChallengesPressed();
				return;
			}
			if (n == _packagesSprite)
			{
				TogglePackages();
				return;
			}
			if (n == Potion)
			{
				PotionPressed();
				return;
			}
			if (n == _optionsSprite)
			{
				OptionsPressed();
				return;
			}
			if (n == _testButton)
			{
				ToggleTest();
				return;
			}
		}

		private void NexusDown(Node n, TouchLocation t)
		{
			DarzaWindow.Broker.PlayHapticFeedbackShort();
		}

		/// <summary>
		/// A completed release on the nexus sends the escape packet. Otherwise, if the touch ended
		/// over the options button (after FromSceneParent converts the touch point into its
		/// parent's space), the options menu opens.
		/// </summary>
		private void NexusUp(Node n, TouchLocation t, bool c)
		{
			if (c)
			{
				NexusPressed();
			}
			else if (_options.Contains(_options.FromSceneParent(new Vector3(t.Position, 0f))))
			{
				OptionsPressed();
			}
			// Whatever the outcome, the options button is reset to hidden, unscaled and at the
			// nexus position, with its running actions cleared.
			_options.RemoveAllActions();
			_options.Position = _nexus.Position;
			_options.Hidden = true;
			_options.Scale = new Vector3(1f);
		}

		private void CancelChat()
		{
			// Clearing the text before unfocusing means a cancelled message is never sent.
			ChatBox.Text = "";
			Scene.Unfocus();
		}

		private void ChatFinished()
		{
			// The text is copied before the box is cleared, so SendChat still gets what was typed.
			string text = ChatBox.Text;
			ChatBox.Text = "";
			Scene.Unfocus();
			SendChat(text);
		}

		private void ChatPressed()
		{
			// While the scene already has focus, the press is ignored, so the chat box is not
			// refocused.
			if (Scene.Focused)
			{
				return;
			}
			Scene.Focus(ChatBox);
			// Resetting Y to 0 makes Update's keyboard slide start again from the bottom.
			ChatBox.Position.Y = 0f;
			DarzaWindow.Broker.PlayHapticFeedbackShort();
		}

		private void TPPressed()
		{
		}

		private void ChallengesPressed()
		{
			// Each press detaches any previous milestones menu and opens a fresh one at layer
			// 9999, so only one stays attached through this field.
			if (_attainmentsMenu != null)
			{
				_attainmentsMenu.RemoveFromParent();
			}
			_attainmentsMenu = new AttainmentsMenu(Size, AttainmentCategory.Milestones);
			_attainmentsMenu.Layer = 9999;
			Scene.UI.AddChild(_attainmentsMenu);
			DarzaWindow.Broker.PlayHapticFeedbackShort();
		}

		private void TogglePackages()
		{
			// Each press removes any existing store menu and opens a new one. This field holds
			// that menu.
			if (_packagesButton != null)
			{
				_packagesButton.RemoveFromParent();
			}
			_packagesButton = new PlatinosStoreMenu(Scene.Size);
			_packagesButton.Layer = 1000;
			Scene.UI.AddChild(_packagesButton);
		}

		private void ToggleTest()
		{
			// A true toggle: a null field means the menu is closed. Clearing the field after
			// removal lets the next press build a new menu.
			if (_accountCustomizationMenu == null)
			{
				_accountCustomizationMenu = CreateAccountCustomizationMenu();
				Scene.UI.AddChild(_accountCustomizationMenu);
				return;
			}
			_accountCustomizationMenu.RemoveFromParent();
			_accountCustomizationMenu = null;
		}

		private IxvatecAccountCustomizationMenu CreateAccountCustomizationMenu()
		{
			return new IxvatecAccountCustomizationMenu(Scene.Size)
			{
				Layer = 9998
			};
		}

		private void NexusPressed()
		{
			// Sends GmEscape with a null second argument; no local state changes here.
			Client.SendPacket(new GmEscape(), null);
		}

		public override void OptionsPressed()
		{
			// Opens a new options menu on the touch page each time it is called. Nothing here
			// checks for one already open.
			OptionsMenu optionsMenu = new OptionsMenu(Size, OptionsMenu.OptionPage.Touch);
			Scene.Screens.AddChild(optionsMenu);
		}

		private void PotionPressed()
		{
			Player player;
			// Does nothing when there is no world, no player or no potion (index -1).
			if (World.Shared == null || (player = World.Shared.Player) == null || player.PotionIndex == -1)
			{
				return;
			}
			int stat = player.GetStat(PlayerStat.MaximumHealth);
			// Skips the potion while health is at or above maximum. For example, 500 of 500
			// returns here and 499 of 500 drinks.
			if (player.Health >= stat)
			{
				return;
			}
			// Activates the inventory slot at the player's potion index.
			Player.Slots[World.Shared.Player.PotionIndex].Activate(null);
		}

		private void AbilityTouchBegin(Node n, TouchLocation t)
		{
			// The same guard chain runs on release: a player must exist, item slot 1 must hold
			// non-blank equipment data, and CanUseAbility must pass.
			Player player = (World.Shared != null) ? World.Shared.Player : null;
			if (player == null)
			{
				return;
			}
			Item item = player.Items[1];
			if (item.IsBlank)
			{
				return;
			}
			EquipmentData equipment = item.Data as EquipmentData;
			if (equipment == null)
			{
				return;
			}
			if (!player.CanUseAbility(equipment, true))
			{
				return;
			}
			DarzaWindow.Broker.PlayHapticFeedbackShort();
			MobileInput obj = (MobileInput)((GameScene)Scene).GameInput;
			// The aim callback re-reads the player when it fires, because the player present at
			// touch-down may be gone by then.
			obj.Aim(delegate(Vector2 point)
			{
				Player player2 = (World.Shared != null) ? World.Shared.Player : null;
				if (player2 == null)
				{
					return;
				}
				DarzaWindow.Broker.PlayHapticFeedbackShort();
				player2.UseAbility(new GamePoint((double)point.X, (double)point.Y));
			});
			// The touch is forwarded to the input after Aim is registered, then the joysticks are
			// enabled, so this button acts as the start of an aiming drag.
			obj.TouchBegan(t);
			obj.EnableJoysticks();
		}

		private void AbilityTouchEnded(Node n, TouchLocation t, bool c)
		{
			Player player = (World.Shared != null) ? World.Shared.Player : null;
			if (player == null)
			{
				return;
			}
			Item item = player.Items[1];
			if (item.IsBlank)
			{
				return;
			}
			EquipmentData equipment = item.Data as EquipmentData;
			if (equipment == null)
			{
				return;
			}
			bool flag = player.CanUseAbility(equipment, true);
			((MobileInput)((GameScene)Scene).GameInput).TouchEnded(t, !c && flag);
			if (c && flag)
			{
				Player player2 = (World.Shared != null) ? World.Shared.Player : null;
				if (player2 == null)
				{
					return;
				}
				// The target is the player's position plus the shoot direction times 5. For
				// example, a player at (10,10) with a ShootAngle position of (1,0) targets
				// (15,10).
				GamePoint gamePoint = new GamePoint((double)player2.Position.X, (double)player2.Position.Y) + ((GameScene)Scene).GameInput.ShootAngle.Position * 5f;
				player2.UseAbility(new GamePoint(gamePoint.X, gamePoint.Y));
			}
		}

		private void AbilityTouchMoved(Node n, TouchLocation t)
		{
			// Moves are forwarded only while the scene is a GameScene, since the aiming state
			// lives in its MobileInput.
			GameScene gameScene = Scene as GameScene;
			if (gameScene != null)
			{
				((MobileInput)gameScene.GameInput).TouchMoved(t);
			}
		}

		private void VaultsTouchBegin(Node n, TouchLocation t)
		{
			// Pressing adds a preview to every container preview object, looked up again by
			// GameId. Releasing removes each preview unless that object is hovered.
			foreach (GameObject containerPreviewObject in World.Shared.ContainerPreviewObjects)
			{
				World.Shared.GetGameObject(containerPreviewObject.GameId).AddContainerPreviewIfBlank();
			}
		}

		private void VaultsTouchEnded(Node n, TouchLocation t, bool c)
		{
			foreach (GameObject containerPreviewObject in World.Shared.ContainerPreviewObjects)
			{
				GameObject gameObject = World.Shared.GetGameObject(containerPreviewObject.GameId);
				if (!gameObject.Hovered)
				{
					gameObject.RemoveContainerPreview();
				}
			}
		}

		private void HidePlayersTouchBegin(Node n, TouchLocation t)
		{
			// Sets the opposite of the current Prefs.hide_players value.
			World.Shared.HidePlayersSet(!Prefs.hide_players);
		}

		private void CameraOffsetBegin(Node n, TouchLocation t)
		{
			World world = World.Shared;
			if (world != null)
			{
				world.SetCameraOffset();
			}
		}

		private void ToggleAutoFireBegin(Node n, TouchLocation t)
		{
			GameScene gameScene = Scene as GameScene;
			if (gameScene == null)
			{
				return;
			}
			// Flips auto-shooting on the scene's input; this does nothing outside a GameScene.
			gameScene.GameInput.AutoShooting = !gameScene.GameInput.AutoShooting;
		}

		private void UpdateScale()
		{
			// The region scale makes the health bar 6% of the scene height. For example, a height
			// of 1080 with a bar 20 high gives 64.8/20 = 3.24. Bar positions below are in
			// region-local units before this scale.
			float num = Size.Y * 0.06f / hpBar.Size.Y;
			_centerRegion.Scale = new Vector3(num, num, num);
			_centerRegion2.Scale = new Vector3(num, num, num);
			float num2 = 15f;
			hpBar.Position = new Vector3(0f, num2, 0f);
			hpText.Position = hpBar.Position + new Vector3(1f, -0.25f, 0f);
			// The mana and shield bars share one position to the right of health. xp and glory
			// mirror it to the left through the -1 factor.
			mpBar.Position = new Vector3(hpBar.Position.X + hpBar.ScaledSize.X + 15f, num2, 0f);
			mpText.Position = mpBar.Position + new Vector3(1f, -0.25f, 0f);
			xpBar.Position = new Vector3(-1f * (hpBar.Position.X + hpBar.ScaledSize.X + 15f), num2, 0f);
			gloryBar.Position = xpBar.Position;
			xpText.Position = xpBar.Position + new Vector3(1f, -0.25f, 0f);
			shieldBar.Position = new Vector3(hpBar.Position.X + hpBar.ScaledSize.X + 15f, num2, 0f);
			shieldText.Position = shieldBar.Position + new Vector3(1f, -0.25f, 0f);
			// Chat is re-sized and placed at 1% from the left and 10% of the height up on every
			// pass, including after a scene resize.
			Chat.Resize(new Vector2(Size.X * 0.8f, Size.Y * 0.5f));
			Chat.Position = new Vector3(Size.X * 0.01f, Size.Y * 0.1f, 0f);
		}

		public override void SceneResized(int width, int height)
		{
			base.SceneResized(width, height);
			// Size is replaced before UpdateScale so that the new layout reads the new height. The
			// bottom-right cluster is not re-sized here.
			Size = new Vector2((float)width, (float)height);
			UpdateScale();
		}

		public override void UpdateExp(int value, int max, int level)
		{
			// Below level 20 the text is "Lvl N ". At level 20 it comes from ExperienceLabel, with
			// null turned into an empty string.
			xpText.Text = ((level != 20) ? string.Format("Lvl {0} ", level) : (GameFormats.ExperienceLabel(value, max, level) ?? ""));
			// At level 20 the xp bar is swapped for the glory bar, and no bar value is set in that
			// branch.
			if (level == 20)
			{
				xpBar.Hidden = true;
				gloryBar.Hidden = false;
			}
			else
			{
				xpBar.SetValue(max, value);
				xpBar.Hidden = false;
				gloryBar.Hidden = true;
			}
			UpdateScale();
		}

		/// <summary>
		/// Shield values are shown against the highest value seen since the shield last dropped to
		/// zero. For example, updates of 40 then 30 show "30 / 40" with the bar at 30 of 40.
		/// </summary>
		public override void UpdateShield(int value)
		{
			bool flag = value > 0;
			if (value > 0)
			{
				if (value > highestShield)
				{
					highestShield = value;
				}
				shieldText.Text = string.Format("{0} / {1}", value, highestShield);
				// The bar is set on every positive update, including when the value equals the recorded maximum.
				if (highestShield != 0)
				{
					shieldBar.SetValue(highestShield, value);
				}
			}
			else
			{
				// Resetting on zero or negative values makes the next shield start a fresh
				// maximum.
				highestShield = 0;
			}
			if (flag)
			{
				// The fade-in only starts when the bar is hidden or fading out, so repeated positive
				// updates do not restart the animation.
				if (shieldBar.Hidden || shield_bar_fading)
				{
					shield_bar_fading = false;
					shieldBar.Hidden = false;
					shieldText.Hidden = false;
					shieldBar.RemoveAllActions();
					shieldText.RemoveAllActions();
					shieldBar.RunAction(NodeAction.FadeIn(0.31f, StepModifier.EaseInSlow, 1f));
					shieldText.RunAction(NodeAction.FadeIn(0.31f, StepModifier.EaseInSlow, 1f));
				}
			}
			else if (!shield_bar_fading)
			{
				// The flag blocks restarting the fade on repeated zero updates. Each completion
				// callback clears it and hides its own node, and a positive update during the fade
				// cancels both sequences and fades back in.
				shield_bar_fading = true;
				shieldBar.RemoveAllActions();
				shieldText.RemoveAllActions();
				shieldBar.RunAction(NodeAction.Sequence(new NodeAction[]
				{
					NodeAction.FadeOut(0.31f, StepModifier.EaseOutSlow, 1f),
					NodeAction.RunAction(delegate
					{
						shield_bar_fading = false;
						shieldBar.Hidden = true;
					})
				}));
				shieldText.RunAction(NodeAction.Sequence(new NodeAction[]
				{
					NodeAction.FadeOut(0.31f, StepModifier.EaseOutSlow, 1f),
					NodeAction.RunAction(delegate
					{
						shield_bar_fading = false;
						shieldText.Hidden = true;
					})
				}));
			}
			UpdateScale();
		}

		public override void UpdateHealth(int value, int max, int addition)
		{
			// The bar's maximum includes the addition. For example, a value of 300 with max 500
			// and addition 50 fills 300 of 550. The bar is left unchanged when max is 0.
			hpText.Text = GameFormats.ResourceLabel(value, max, addition);
			if (max != 0)
			{
				hpBar.SetValue(max + addition, value);
			}
			Player player = (World.Shared != null) ? World.Shared.Player : null;
			if (player == null)
			{
				return;
			}
			CharacterData characterData = (CharacterData)player.Data;
			// The text color comes from comparing the current max with the character class's
			// maximum health stat. It is skipped when there is no player.
			hpText.Color = GameFormats.StatColor(max, characterData.Stats[PlayerStat.MaximumHealth].Max, 0);
			UpdateScale();
		}

		public override void UpdateMana(int value, int max, int addition)
		{
			mpText.Text = GameFormats.ResourceLabel(value, max, addition);
			if (max != 0)
			{
				mpBar.SetValue(max + addition, value);
			}
			Player player = (World.Shared != null) ? World.Shared.Player : null;
			if (player == null)
			{
				return;
			}
			CharacterData characterData = (CharacterData)player.Data;
			mpText.Color = GameFormats.StatColor(max, characterData.Stats[PlayerStat.MaximumMana].Max, 0);
			UpdateScale();
		}

		public override void HideMana(bool hidden)
		{
			// The mana bar and text are forced hidden when the player's Data.Type is 519, whatever
			// the argument says.
			int? num = (World.Shared != null) ? new int?((int)World.Shared.Player.Data.Type) : default(int?);
			int valueOrDefault = num.GetValueOrDefault();
			int? num2 = (valueOrDefault != 519) ? num : new int?(valueOrDefault);
			if (num2.GetValueOrDefault() == 519 & num2 != null)
			{
				hidden = true;
			}
			mpBar.Hidden = hidden;
			mpText.Hidden = hidden;
		}

		public override void UpdateGold(int value)
		{
		}

		public override void UpdatePlatinum(int value)
		{
		}

		public override void UpdateGlory(int value)
		{
		}

		public override void Update(ClientTime time)
		{
			base.Update(time);
			GameScene gameScene = Scene as GameScene;
			if (gameScene == null)
			{
				return;
			}
			MobileInput mobileInput = (MobileInput)gameScene.GameInput;
			bool leftActive = mobileInput.LeftActive;
			bool rightActive = mobileInput.RightActive;
			// Tabs and tooltips close only on the rising edge, when a stick becomes active after
			// being inactive. Holding a stick does not close them again each frame.
			if ((leftActive && !_wasMoving) || (rightActive && !_wasShooting))
			{
				Tabs.CloseTab();
				World.Shared?.CloseTooltip();
			}
			_wasMoving = leftActive;
			_wasShooting = rightActive;
			if (World.Shared?.Player != null)
			{
				bool value = _drawGuidance.GetValue<bool>();
				oldMoveHidden = hiddenMove;
				// The move arrow shows only when guidance is on and the left stick is both active
				// and distanced. It fades only when that visibility actually changes from the
				// previous frame.
				hiddenMove = (!value || !mobileInput.LeftDistanced || !mobileInput.LeftActive);
				if (oldMoveHidden != hiddenMove)
				{
					if (!hiddenMove)
					{
						_moveArrow.Hidden = false;
						_moveArrow.RemoveAllActions();
						_moveArrow.RunAction(NodeAction.FadeIn(0.33f, StepModifier.EaseInSlow, 1f));
					}
					else
					{
						_moveArrow.RemoveAllActions();
						_moveArrow.RunAction(NodeAction.Sequence(new NodeAction[]
						{
							NodeAction.FadeOut(0.33f, StepModifier.EaseInSlow, 1f),
							NodeAction.RunAction(delegate
							{
								_moveArrow.Hidden = true;
							})
						}));
					}
				}
				_moveArrow.Rotation = mobileInput.MoveAngle.Radians;
				GamePoint position = mobileInput.MoveAngle.Position;
				// The arrow points along the move direction at 7.5% of the scene height from the
				// center (81 at 1080), raised by 0.4 of the player's exact Y scale. The attack
				// arrow below uses 10.5% (113.4).
				_moveArrow.Position = new Vector3((float)position.X, (float)position.Y, 0f) * Size.Y * 0.075f + new Vector3(0f, World.Shared.Player.ExactScale.Y * 0.8f * 0.5f, 0f);
				oldShootHidden = hiddenShoot;
				// The attack arrow needs only guidance and an active right stick; there is no
				// distance condition.
				hiddenShoot = (!value || !rightActive);
				if (oldShootHidden != hiddenShoot)
				{
					if (!hiddenShoot)
					{
						_attackArrow.Hidden = false;
						_attackArrow.RemoveAllActions();
						_attackArrow.RunAction(NodeAction.FadeIn(0.33f, StepModifier.EaseInSlow, 1f));
					}
					else
					{
						_attackArrow.RemoveAllActions();
						_attackArrow.RunAction(NodeAction.Sequence(new NodeAction[]
						{
							NodeAction.FadeOut(0.33f, StepModifier.EaseInSlow, 1f),
							NodeAction.RunAction(delegate
							{
								_attackArrow.Hidden = true;
							})
						}));
					}
				}
				_attackArrow.Rotation = mobileInput.ShootAngle.Radians;
				GamePoint position2 = mobileInput.ShootAngle.Position;
				_attackArrow.Position = new Vector3((float)position2.X, (float)position2.Y, 0f) * Size.Y * 0.105f + new Vector3(0f, World.Shared.Player.ExactScale.Y * 0.8f * 0.5f, 0f);
			}
			// The assignment inside the condition makes the chat box visible exactly while the
			// keyboard is shown. Only then does the slide run.
			if (!(ChatBox.Hidden = !DarzaWindow.Broker.KeyboardShown))
			{
				float num = DarzaWindow.Broker.KeyboardHeight;
				float elapsedSec = time.ElapsedSec;
				float num2 = 2f;
				float height = DarzaWindow.Broker.KeyboardHeight;
				// The box rises at two keyboard heights per second and is clamped to the keyboard
				// height. For example, a 600 keyboard at 0.016 s per frame moves 19.2 per frame
				// and arrives in about 0.5 s.
				float num3 = elapsedSec * num2 * height;
				if (ChatBox.Position.Y < num)
				{
					ChatBox.Position.Y = Math.Min(DarzaWindow.Broker.KeyboardHeight, ChatBox.Position.Y + num3);
				}
			}
		}

		public override void NewWorld(GmMapInfo mapInfo)
		{
			// Exact map names choose the per-map layout: the nexus sprite for "The Tavern", vault
			// counters for "Vault", and character counters with the test icon hidden for "The
			// Beyond".
			bool hidden = mapInfo.Name == "The Tavern";
			bool flag = mapInfo.Name == "Vault";
			bool hidden2 = mapInfo.Name == "The Beyond";
			_testButton.Hidden = hidden2;
			// Resets the options button to the same hidden, unscaled state at the nexus position
			// that NexusUp leaves it in.
			_options.Hidden = true;
			_options.Position = _nexus.Position;
			_options.Scale = new Vector3(1f);
			_nexus.SetPlaceholder(hidden ? SlotTypeSprites.BackToNexus : SlotTypeSprites.Home);
			_packagesSprite.Hidden = (flag || Player.Packages.Length == 0);
			_characterUnlocksLabel.Hidden = !hidden2;
			_characterUnlocks.Hidden = !hidden2;
			_vaultUnlocksLabel.Hidden = !flag;
			_vaultUnlocks.Hidden = !flag;
			// The boss bar and pending quest are dropped without a fade when a new map loads.
			_bossHealthBarFading = false;
			if (_bossHealthBar != null)
			{
				_bossHealthBar.RemoveFromParent();
			}
			_bossHealthBar = null;
			_pendingQuest = null;
			// Uses the same condition that hides the packages icon, so the test icon fills that
			// gap and returns to its saved place otherwise.
			if (mapInfo.Name == "Vault" || Player.Packages.Length == 0)
			{
				_testButton.Position = _packagesSprite.Position;
				return;
			}
			_testButton.Position = _testButtonPosition;
		}

		public override void SetQuest(GameObject quest)
		{
			// A null quest clears the indicator and unlinks the entity from its health bar, then
			// fades the current bar out. The pending quest is cleared first so that no new bar
			// appears when the fade ends.
			if (quest == null)
			{
				_questIndicator.RemoveQuest();
				if (_questIndicator.Quest is Entity)
				{
					(_questIndicator.Quest as Entity).BossHealthBar = null;
				}
				_pendingQuest = null;
				FadeOutBossHealthBar();
				return;
			}
			_questIndicator.SetQuest(quest);
			// A visible bar that is not fading starts its fade-out, and the new quest waits in
			// _pendingQuest until the fade callback builds its bar. For example, a switch from A
			// to B fades A's bar and then shows B's.
			if (_bossHealthBar != null && !_bossHealthBarFading)
			{
				_pendingQuest = quest;
				FadeOutBossHealthBar();
				return;
			}
			// During a running fade, only the pending quest is replaced, so several quick changes
			// show just the last one.
			if (_bossHealthBarFading)
			{
				_pendingQuest = quest;
				return;
			}
			AddNewBar(quest);
		}

		public override BossHealthBar GetBoss()
		{
			return _bossHealthBar;
		}

		private void AddNewBar(GameObject quest)
		{
			// The boss bar is 6.6% of the scene height and hangs below the options icon by that
			// icon's height plus 30 times the options button's scale, which NewWorld and NexusUp
			// reset to 1.
			float scale = Size.Y * 0.066f;
			_bossHealthBar = new BossHealthBar(quest);
			_bossHealthBar.Origin = new Vector2(0f, 1f);
			_bossHealthBar.Position = new Vector3(0f, -_optionsSprite.ScaledSize.Y - _options.Scale.Y * 30f, 0f);
			// The bar starts hidden and fully transparent; FadeInBossHealthBar reveals it.
			_bossHealthBar.Hidden = true;
			_bossHealthBar.Alpha = 0f;
			_bossHealthBar.ScaleAspectHeight(scale);
			_bossHpBarLayer.AddChild(_bossHealthBar);
			// For an entity quest, the entity is given a reference to the bar and the bar starts
			// at the entity's current health.
			if (quest is Entity)
			{
				(quest as Entity).BossHealthBar = _bossHealthBar;
				if (_bossHealthBar != null)
				{
					_bossHealthBar.SetValue((quest as Entity).MaxHealth, (quest as Entity).Health);
				}
			}
			FadeInBossHealthBar();
		}

		public void FadeInBossHealthBar()
		{
			_bossHealthBar.Hidden = false;
			// The action is named "fade_in"; FadeOutBossHealthBar runs its sequence under
			// "fade_out".
			_bossHealthBar.RunAction(NodeAction.Sequence(new NodeAction[]
			{
				NodeAction.FadeIn(0.66f, StepModifier.EaseInSlow, 1f)
			}), "fade_in");
		}

		public void FadeOutBossHealthBar()
		{
			if (_bossHealthBar == null)
			{
				return;
			}
			// A bar that never became visible is detached at once, without a fade or callback.
			if (_bossHealthBar.Hidden)
			{
				_bossHealthBar.RemoveFromParent();
				return;
			}
			// The bar is captured locally so the callback hides the bar that actually faded. It
			// clears the field only if that field still points to the same bar.
			BossHealthBar current_bar = _bossHealthBar;
			_bossHealthBarFading = true;
			_bossHealthBar.RunAction(NodeAction.Sequence(new NodeAction[]
			{
				NodeAction.FadeOut(0.66f, StepModifier.EaseOutSlow, 1f),
				NodeAction.RunAction(delegate
				{
					current_bar.Hidden = true;
					_bossHealthBarFading = false;
					if (_bossHealthBar == current_bar)
					{
						_bossHealthBar = null;
					}
					// The queued quest is built only after the fading flag is cleared. Otherwise
					// AddNewBar's new bar would start while the state still reads as fading.
					if (_pendingQuest != null)
					{
						AddNewBar(_pendingQuest);
						_pendingQuest = null;
					}
				}),
				NodeAction.RemoveFromParent()
			}), "fade_out");
		}

		public override void UpdateGuild(string name, int rank, int level)
		{
		}

		public override void UpdateLootBoost(double time)
		{
			lootBoostDisplay.SetTime((float)time);
		}

		public override void ReceivedTradeRequest(string fromPlayer)
		{
		}

		public override void ReceivedGuildInvite(string fromPlayer, string guild)
		{
		}

		public override void SetHasBackpack(bool value)
		{
		}

		public override void CloseWidgets()
		{
		}

		public override Vector3 GetUIScale(float height)
		{
			// The height argument is not used; the result is the scale UpdateScale last gave the
			// center region.
			return _centerRegion.Scale;
		}

		public override void LateUpdate(ClientTime time)
		{
			base.LateUpdate(time);
		}

		public override void SetText(string input)
		{
		}

		public override void UpdateTimer(DateTime time)
		{
		}

		public override void UpdateTPS(float tps)
		{
		}

		public override void UpdateDPS(float dps)
		{
		}

		public override void UpdateHPS(float tps)
		{
		}

		public override void UpdateMPS(float tps)
		{
		}

		public override void UpdateBossDamage(int damage)
		{
		}

		public override void RepositionIconInfos()
		{
		}

		public override void TimerHidden(bool hidden)
		{
		}

		public override void DPSTrackerHidden(bool hidden)
		{
		}

		public override void HPSTrackerHidden(bool hidden)
		{
		}

		public override void MPSTrackerHidden(bool hidden)
		{
		}

		public override void TPSTrackerHidden(bool hidden)
		{
		}

		public override void FadeInOut(float time)
		{
			// All three fades share the "Fade" key, so each new call removes any fade still
			// running before starting its own. FadeInOut lasts twice the given time in total.
			BlackScreen.RemoveAction("Fade");
			BlackScreen.RunAction(NodeAction.Sequence(new NodeAction[]
			{
				NodeAction.FadeIn(time, StepModifier.EaseOutSlow, 1f),
				NodeAction.FadeOut(time, StepModifier.EaseOutSlow, 1f)
			}), "Fade");
		}

		public override void FadeIn(float time)
		{
			BlackScreen.RemoveAction("Fade");
			BlackScreen.RunAction(NodeAction.FadeIn(time, StepModifier.EaseInSlow, 1f), "Fade");
		}

		public override void FadeOut(float time)
		{
			BlackScreen.RemoveAction("Fade");
			BlackScreen.RunAction(NodeAction.FadeOut(time, StepModifier.EaseOutSlow, 1f), "Fade");
		}

		public override void SetCutsceneMode(bool hidden)
		{
		}

		public override void UpdateCharacterUnlocks(int value)
		{
			// Repositions with the same formulas as MakeTopLeftCluster before and after setting
			// the new text.
			_characterUnlocks.Position = new Vector3(0f, -_optionsSprite.ScaledSize.Y * 2f - _optionsSprite.Scale.Y * 10f, 0f);
			_characterUnlocksLabel.Text = value.ToString();
			_characterUnlocksLabel.Position = new Vector3(_characterUnlocks.ScaledSize.X + _characterUnlocks.Scale.X * 3f, -_optionsSprite.ScaledSize.Y * 2f + (_optionsSprite.Scale.Y * -10f - 6f), 0f);
		}

		public override void UpdateVaultUnlocks(int value)
		{
			_vaultUnlocks.Position = new Vector3(0f, -_optionsSprite.ScaledSize.Y * 2f - _optionsSprite.Scale.Y * 10f, 0f);
			_vaultUnlocksLabel.Text = value.ToString();
			_vaultUnlocksLabel.Position = new Vector3(_vaultUnlocks.ScaledSize.X + _vaultUnlocks.Scale.X * 3f, -_optionsSprite.ScaledSize.Y * 2f + (_optionsSprite.Scale.Y * -10f - 6f), 0f);
		}

		public override void SetGauge(string key, string name, byte max, byte count, int sort)
		{
			InstanceGaugesNode instanceGaugesNode;
			// An existing key only gets its count updated and a bounce; name, max and sort apply
			// only when the gauge is first created.
			if (GaugesManager.ContainsGauge(key))
			{
				instanceGaugesNode = GaugesManager.GetGauge(key);
				instanceGaugesNode.UpdateCount(count);
				instanceGaugesNode.Bounce();
				return;
			}
			// A new gauge is given its sort value before it is added, then receives the same count
			// update and bounce.
			instanceGaugesNode = new InstanceGaugesNode(name, max);
			instanceGaugesNode.Sort = sort;
			GaugesManager.TryAddGauge(key, instanceGaugesNode);
			instanceGaugesNode.UpdateCount(count);
			instanceGaugesNode.Bounce();
		}

		public override void RemoveGauge(string key)
		{
			GaugesManager.TryRemoveGauge(key);
		}

		public override void ClearGauges()
		{
			GaugesManager.ClearGauges();
		}

		public override ItemDrawLayer ItemLayer
		{
			get
			{
				return _items;
			}
		}

		public const float Resource_Bar_Size = 200f;

		private readonly Option _drawGuidance;

		private readonly Option showDebug;

		private readonly Option _chatScale;

		private readonly InputOption toggleHidePlayers;

		public readonly TabController Tabs;

		private SpriteNode _attackArrow;

		private SpriteNode _moveArrow;

		/// <summary>
		/// The previous frame's left and right stick state, used by Update to detect the rising
		/// edge that closes tabs.
		/// </summary>
		private bool _wasMoving;

		private bool _wasShooting;

		private CroppedObjectLayer cropped;

		/// <summary>
		/// The current visibility decisions for the move and attack arrows. The old* fields hold
		/// the previous frame's values so that fades start only on a change.
		/// </summary>
		private bool hiddenMove;

		private bool hiddenShoot;

		/// <summary>
		/// The highest shield value seen since the shield last dropped to zero or below; it is the
		/// denominator in the shield text.
		/// </summary>
		private int highestShield;

		private LootBoostDisplay lootBoostDisplay;

		private bool oldMoveHidden;

		private bool oldShootHidden;

		public Slot[] PlaceHolderSlots;

		private readonly Node _questIndicatorParent;

		private readonly QuestIndicator _questIndicator;

		/// <summary>
		/// True while the shield bar and text are fading out after the shield drops to zero.
		/// </summary>
		private bool shield_bar_fading;

		private GameObjectLayer slotsGol;

		private AttainmentsMenu _attainmentsMenu;

		private IxvatecAccountCustomizationMenu _accountCustomizationMenu;

		private SpriteNode _packagesButton;

		/// <summary>
		/// The quest whose boss bar is waiting for the current bar's fade-out to finish.
		/// </summary>
		private GameObject _pendingQuest;

		private BossHealthBar _bossHealthBar;

		/// <summary>
		/// True between the start of a boss bar fade-out and its completion callback; SetQuest
		/// queues quests while it is set.
		/// </summary>
		private bool _bossHealthBarFading;

		private ItemObject _characterUnlocks;

		private LabelNode _characterUnlocksLabel;

		private ItemObject _vaultUnlocks;

		private LabelNode _vaultUnlocksLabel;

		private GameObjectLayer _bossHpBarLayer;

		private readonly Option _drawPublicChat;

		private readonly Option _drawPrivateChat;

		private readonly Option _drawGuildChat;

		/// <summary>
		/// The chat box width after room for the Cancel label is reserved, before side offsets.
		/// Both offset setters subtract from this value.
		/// </summary>
		private float _originalChatBoxSize;

		private const float ChatTimeToHold = 0.2f;

		private float _chatHeldTimeRemaining = 0.2f;

		private bool _chatHeld;

		private bool _chatHeldCalled;

		private readonly Node _centerRegion;

		private readonly Node _centerRegion2;

		private readonly Node _middleRegion;

		private readonly Node _topRightRegion;

		private readonly Node _topLeftRegion;

		private readonly Node _bottomLeftRegion;

		private readonly Node _bottomRightRegion;

		private StatBar hpBar;

		private LabelNode hpText;

		private StatBar mpBar;

		private LabelNode mpText;

		private LabelNode xpText;

		private StatBar xpBar;

		private StatBar gloryBar;

		private StatBar shieldBar;

		private LabelNode shieldText;

		private readonly ItemDrawLayer _items;

		private ChatButton _chatButton;

		private TPButton _tpButton;

		private SpriteNode _packagesSprite;

		private SpriteNode _challengeSprite;

		private SpriteNode _optionsSprite;

		private SpriteNode _testButton;

		/// <summary>
		/// The test icon's original spot in the top-left row, restored by NewWorld when packages
		/// are visible.
		/// </summary>
		private Vector3 _testButtonPosition;

		private PlaceholderButton _options;

		private PlaceholderButton _nexus;

		public AbilityButton Ability;

		public PlaceholderButton Potion;

		private readonly Option _buttonSize;

		private PlaceholderButton Vaults;

		private PlaceholderButton _toggleHidePlayers;

		private PlaceholderButton _autoFire;

		private PlaceholderButton _camOffset;
	}
}
