/*
 * Builds the in-game scene and keeps the floating "activator" panel in step with whatever object
 * the world currently offers. Begin creates the world, the mobile UI and input, the container
 * display, the activator with its title label, an optional volume display and the mouse info
 * overlay, and it must run before UpdateScene or SceneResized because both read fields created
 * there. Each frame UpdateScene compares the activator's object with the one last highlighted,
 * then tweens glow colours and fades the panel in or out. The chat methods forward to GameUI.Chat,
 * and SceneResized rescales the activator pair from the scene height.
 */
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Darza.Game.UI.Mobile;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using System;

namespace FensaLia.Darza.Scenes
{
	public class GameScene : Scene
	{
		public GameUI GameUI;

		public GameInput GameInput;

		public ContainerDisplay ContainerDisplay;

		public string AccessToken;

		private World _world;

		private ObjectActivator _activator;

		private LabelNode _activatorTitle;

		private VolumeDisplay _mobileVolume;

		/// <summary>
		/// The object currently glowing and shown in the activator, or null; UpdateScene compares
		/// it with _activator.Object to detect changes.
		/// </summary>
		private ActivatableObject currentActivatable;

		public GameScene(string token)
			: base()
		{
			AccessToken = token;
		}

		public override void Begin(DarzaWindow window)
		{
			base.Begin(window);
			DarzaWindow.Broker.UpdateServer(Prefs.preferred_server_name);
			_world = new World(this);
			// Container display size as a share of scene height: at height 1000 this gives 110 on
			// mobile and 70 otherwise.
			float num = (DarzaWindow.IsMobile ? (Size.Y * 0.11f) : (Size.Y * 0.07f));
			ContainerDisplay = new ContainerDisplay(_world, num);
			ContainerDisplay.ParentAnchor = (DarzaWindow.IsMobile ? new Vector2(0.5f, 0.24f) : new Vector2(0.5f, 0.22f));
			ContainerDisplay.Origin = new Vector2(0.5f, 0.5f);
			ContainerDisplay.Layer = 8;
			_ = DarzaWindow.IsMobile;
			GameUI = new MobileUI(this);
			GameInput = new MobileInput(this);
			// The quest-arrow preferences are applied as soon as the UI exists, before it is
			// attached to the scene.
			bool value = Prefs.LoadOption(Options.DrawQuestArrow).GetValue<bool>();
			float value2 = Prefs.LoadOption(Options.QuestArrowScale).GetValue<float>();
			GameUI.SetQuestArrowHidden(!value);
			GameUI.SetQuestArrowScale(value2);
			ContainerDisplay.UI = GameUI;
			GameUI.Layer = 10;
			// The game UI starts hidden.
			GameUI.SetHidden(hidden: true);
			if (GameUI is DesktopUI desktopUI)
			{
				desktopUI.Hide(true);
			}
			UI.AddChild(GameUI);
			// Layers set the drawing order: input 7, containers 8, activator and title 9, UI 10,
			// volume 11, mouse info above all.
			GameInput.Layer = 7;
			UI.AddChild(GameInput);
			UI.AddChild(ContainerDisplay);
			GameObjectLayer gameObjectLayer = new GameObjectLayer();
			gameObjectLayer.ParentAnchor = new Vector2(0.5f, 0.725f);
			UI.AddChild(gameObjectLayer);
			// This first scale is replaced almost at once by the clamped value that SceneResized
			// computes below.
			Vector3 uIScale = GameUI.GetUIScale(Size.Y);
			_activatorTitle = new LabelNode();
			_activatorTitle.Font = GameFont.Jaunt;
			_activatorTitle.Scale = uIScale;
			_activatorTitle.Text = "";
			_activatorTitle.Layer = 9;
			// The title and activator start fully transparent, and FadeInActivator reveals them.
			_activatorTitle.Alpha = 0f;
			gameObjectLayer.AddChild(_activatorTitle);
			_activator = new ObjectActivator(_world);
			_activator.Alpha = 0f;
			_activator.ParentAnchor = new Vector2(0.5f, 0.33f);
			_activator.Origin = new Vector2(0f, 0f);
			_activator.Origin.Y = 0f;
			_activator.Layer = 9;
			_activator.Scale = uIScale;
			UI.AddChild(_activator);
			if (DarzaWindow.Platform == GamePlatform.Mobile)
			{
				// One unit is 1.5% of the scene height, and the volume display sits 9 units left
				// and 2 up from the bottom-right corner; at height 1000 the unit is 15 and the
				// offset is (-135, -30).
				float num2 = Size.Y * 0.015f;
				_mobileVolume = new VolumeDisplay(num2);
				_mobileVolume.ParentAnchor = new Vector2(1f, 1f);
				_mobileVolume.Position = new Vector3((0f - num2) * 9f, (0f - num2) * 2f, 0f);
				_mobileVolume.Layer = 11;
				AddChild(_mobileVolume);
			}
			// Run the resize logic once now so the activator pair gets the same scale rule as
			// after a real resize.
			SceneResized((int)Size.X, (int)Size.Y);
			MouseInfo mouseInfo = new MouseInfo(_world);
			mouseInfo.Layer = 999999999;
			UI.AddChild(mouseInfo);
		}

		public override void End()
		{
			base.End();
			Slot.ResetSlots();
		}

		private void FadeInActivator()
		{
			// Pending actions are removed first so that a fade-out's completion callback, which
			// blanks and hides the title or clears the buttons, cannot fire after a new fade-in
			// has begun.
			_activatorTitle.RemoveAllActions();
			_activator.RemoveAllActions();
			_activatorTitle.Hidden = false;
			_activatorTitle.RunAction(NodeAction.Sequence(NodeAction.FadeIn(0.3f)));
			_activatorTitle.RunAction(NodeAction.Sequence(NodeAction.MoveYTo(base.Position.Y + 10f, StepModifier.SineIn, 0.4f)));
			_activator.RunAction(NodeAction.Sequence(NodeAction.FadeIn(0.3f)));
			_activator.RunAction(NodeAction.Sequence(NodeAction.MoveYTo(base.Position.Y + 10f, StepModifier.SineIn, 0.4f)));
		}

		private void FadeOutActivator()
		{
			_activatorTitle.RemoveAllActions();
			_activator.RemoveAllActions();
			_activatorTitle.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.3f)));
			// Only after the slide-out ends is the title blanked and hidden, so the text stays
			// visible while it fades.
			_activatorTitle.RunAction(NodeAction.Sequence(NodeAction.MoveYTo(base.Position.Y - 10f, StepModifier.SineOut, 0.3f), NodeAction.RunAction(delegate
			{
				_activatorTitle.Text = "";
				_activatorTitle.Hidden = true;
			})));
			_activator.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.3f)));
			// The buttons are cleared only at the end of the slide-out, not at the start.
			_activator.RunAction(NodeAction.Sequence(NodeAction.MoveYTo(base.Position.Y - 10f, StepModifier.SineOut, 0.3f), NodeAction.RunAction(_activator.ClearButtons)));
		}

		public void HideActivator(bool hidden)
		{
			// Sets visibility directly, with no animation, and leaves alpha and pending actions
			// untouched.
			_activator.Hidden = hidden;
			_activatorTitle.Hidden = hidden;
		}

		public void ClearWorld()
		{
			_activator.Reset();
			_activatorTitle.Text = "";
		}

		public override void PlatformVolumeChanged(float volume)
		{
		}

		public void AddChatWithIcon(string icon, string name, string text, Color color)
		{
			// The null-conditional calls make this a no-op before Begin has created GameUI or
			// while the chat is absent.
			GameUI?.Chat?.AddChatWithIcon(icon, name, text, color);
		}

		public void AddChat(string name, string text, Color color, bool isPlayer = false, byte shieldTier = 0, bool isAdmin = false)
		{
			GameUI?.Chat?.AddChat(name, text, color, isPlayer, shieldTier, isAdmin);
		}

		public void AddGuildChat(string name, string text, Color color)
		{
			GameUI?.Chat?.AddGuildChat(name, text, color);
		}

		public void AddPmChat(string prefix, string name, string text, Color color)
		{
			GameUI?.Chat?.AddPmChat(prefix, name, text, color);
		}

		public void AddChat(string name, string text, Color color, bool isPlayer, GamePlatform platform, byte shieldTier = 0, bool isAdmin = false, short title = -1)
		{
			// This overload adds the message only when public chat is enabled, and it also passes
			// the title and platform through.
			if (Prefs.draw_public_chat)
			{
				GameUI.Chat.AddChat(name, text, color, isPlayer, shieldTier, isAdmin, title, platform);
			}
		}

		public override void UpdateScene(ClientTime time)
		{
			base.UpdateScene(time);
			// There are three cases: no object and one was highlighted, so dim it and fade out; a
			// different object, so swap the highlight and fade in; or the same object, so nothing
			// happens.
			ActivatableObject activatableObject = _activator.Object;
			if (activatableObject == null)
			{
				if (currentActivatable != null)
				{
					// The glow lerps from white to black over 0.35 s, dimming the object that is
					// no longer offered.
					currentActivatable.RunAction(NodeAction.LerpTo(0.35f, StepModifier.SineOut, Color.White, Color.Black, delegate(Color color, Node n)
					{
						((ActivatableObject)n).GlowColor = color;
					}));
					FadeOutActivator();
					currentActivatable = null;
				}
			}
			else if (currentActivatable != activatableObject)
			{
				// The previous object, if there was one, dims while the new one glows toward the
				// hover colour.
				currentActivatable?.RunAction(NodeAction.LerpTo(0.35f, StepModifier.SineOut, Color.White, Color.Black, delegate(Color color, Node n)
				{
					((ActivatableObject)n).GlowColor = color;
				}));
				currentActivatable = _activator.Object;
				currentActivatable.RunAction(NodeAction.LerpTo(0.35f, StepModifier.SineIn, Color.White, UIColors.ActivatableHover, delegate(Color color, Node n)
				{
					((ActivatableObject)n).GlowColor = color;
				}));
				// The title text is set before the fade-in so that it appears with the panel.
				_activatorTitle.Text = activatableObject.Title;
				FadeInActivator();
			}
		}

		public ObjectActivator GetActivator()
		{
			return _activator;
		}

		public void ToggleUIVisbility()
		{
			if (GameUI != null)
			{
				// The UI and the world's name layer toggle together; with no GameUI nothing
				// changes.
				GameUI.Hidden = !GameUI.Hidden;
				World.Shared.NameLayer.Hidden = !World.Shared.NameLayer.Hidden;
			}
		}

		public World GetWorld()
		{
			return _world;
		}

		public override void SceneResized(int width, int height)
		{
			base.SceneResized(width, height);
			Vector3 uIScale = GameUI.GetUIScale(height);
			// Scale is 80% of the UI scale, but never below 1: a UI scale of 2.5 gives 2.0, while
			// 1.0 gives 0.8, which is clamped to 1.
			float num = (float)Math.Max(1.0, (double)uIScale.X * 0.8);
			_activatorTitle.Scale = new Vector3(num);
			_activator.Scale = new Vector3(num);
		}
	}
}
