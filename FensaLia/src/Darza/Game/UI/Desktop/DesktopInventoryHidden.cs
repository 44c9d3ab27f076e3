/*
 * Builds a thin desktop HUD strip with health, mana, shield, experience and glory bars, their text
 * labels, and a row of three icon buttons (currencies, stats, characters). Each button owns a
 * popup widget. Hovering an icon shows its widget unless it is locked, and a completed touch
 * toggles the lock and darkens the icon. The Hide methods clear all locks. Outside code pushes
 * values in through the Update methods, and UpdateShield also tracks a peak value and fades the
 * shield bar in and out with node actions. The constructor builds the widgets, which OnAddToScene
 * later registers with the scene's tooltip layer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Game.UI.Desktop.Menus;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Data.Entities;
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Scenes;

namespace FensaLia.Darza.Game.UI.Desktop
{
	//UI used in a hidden state
	public class DesktopInventoryHidden : SpriteNode
	{
		Node _centerRegion;
		ItemDrawLayer _items;
		/// <summary>
		/// Child layer on which every stat bar is also registered as draw-only, besides being a
		/// direct child of this sprite.
		/// </summary>
		CroppedObjectLayer _cropped;
		/// <summary>
		/// Holds the bar labels; its bottom-left anchor matches the bars' anchor, so label
		/// positions can be computed from bar positions in the same space.
		/// </summary>
		readonly GameObjectLayer _slotsGol = new GameObjectLayer();

		StatBar _hpBar;
		LabelNode _hpText;
		StatBar _mpBar;
		LabelNode _mpText;
		StatBar _shieldBar;
		/// <summary>
		/// True while the shield fade-out sequence runs; cleared by that sequence's final callback
		/// or by a positive UpdateShield that interrupts it.
		/// </summary>
		bool _shieldBarFading;
		LabelNode _shieldText;
		/// <summary>
		/// Peak positive shield since the value last dropped to zero or below; it is the
		/// denominator for the shield label and bar.
		/// </summary>
		int _highestShield;
		StatBar _gloryBar;
		StatBar _xpBar;
		LabelNode _xpText;

		SpriteNode _characterSprite;
		CharactersWidget _charactersWidget;
		/// <summary>
		/// While a lock flag is true, hover enter and exit leave that widget alone and its icon is
		/// tinted DarkGray.
		/// </summary>
		bool _charactersWidgetLocked;
		SpriteNode _currenciesSprite;
		CurrenciesWidget _currenciesWidget;
		bool _currencyLocked;
		SpriteNode _statsSprite;
		StatsWidget _statsWidget;
		bool _statsWidgetLocked;

		public DesktopInventoryHidden(Node centerRegion, ItemDrawLayer items) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Desktop_Inventory_Thin)
		{
			_centerRegion = centerRegion;
			_items = items;

			_cropped = new CroppedObjectLayer();

			AddChild(_cropped);

			Origin = new Vector2(0.5f, 0f);
			Position = new Vector3(0, 10, 0);

			SampleState = SampleStates.Point;
			SortFunction = SortFunction.AddOrder;

			// StatBar takes background, fill, hit, white and frame sprites; only the health bar
			// gets a real frame, the others pass Invisible.
			_hpBar = new StatBar(TextureManager.LocalSprites.Desktop_Health_Bar_Background, TextureManager.LocalSprites.Desktop_Health_Bar, TextureManager.LocalSprites.Desktop_Health_Bar_Hit, TextureManager.LocalSprites.Desktop_Health_Bar_White, TextureManager.LocalSprites.Desktop_Health_Bar_Frame);
			_hpBar.Position = new Vector3(262, -24, 0);
			_hpBar.Scale = new Vector3(1.01f, 1.01f, 1.01f);
			// Anchor and origin both at (0,1) pin each bar's bottom-left corner to this sprite's
			// bottom-left corner, so Position is an offset from that corner.
			_hpBar.ParentAnchor = new Vector2(0, 1);
			_hpBar.Origin = new Vector2(0, 1);
			AddChild(_hpBar);
			_cropped.AddDrawOnly(_hpBar);

			_mpBar = new StatBar(TextureManager.LocalSprites.Desktop_Mana_Bar_Background, TextureManager.LocalSprites.Desktop_Mana_Bar, TextureManager.LocalSprites.Desktop_Mana_Bar_Hit, TextureManager.LocalSprites.Desktop_Mana_Bar_White, TextureManager.LocalSprites.Invisible);
			_mpBar.Position = new Vector3(506, -31, 0);
			_mpBar.Scale = new Vector3(1.01f, 1.01f, 1.01f);
			_mpBar.ParentAnchor = new Vector2(0, 1);
			_mpBar.Origin = new Vector2(0, 1);
			AddChild(_mpBar);
			_cropped.AddDrawOnly(_mpBar);

			_shieldBar = new StatBar(TextureManager.LocalSprites.Desktop_Shield_Bar_Background, TextureManager.LocalSprites.Desktop_Shield_Bar, TextureManager.LocalSprites.Desktop_Shield_Bar_Hit, TextureManager.LocalSprites.Desktop_Shield_White, TextureManager.LocalSprites.Invisible);
			// Same position as the mana bar, so when shown the shield bar overlays it.
			_shieldBar.Position = new Vector3(506, -31, 0);
			_shieldBar.Scale = new Vector3(1.01f, 1.01f, 1.01f);
			_shieldBar.ParentAnchor = new Vector2(0, 1);
			_shieldBar.Origin = new Vector2(0, 1);
			// The shield starts hidden at zero alpha, so the first positive UpdateShield fades it
			// in.
			_shieldBar.Hidden = true;
			_shieldBar.Alpha = 0f;
			AddChild(_shieldBar);
			_cropped.AddDrawOnly(_shieldBar);

			_xpBar = new StatBar(TextureManager.LocalSprites.Desktop_Xp_Bar_Background, TextureManager.LocalSprites.Desktop_Xp_Bar, TextureManager.LocalSprites.Desktop_Xp_Bar_Hit, TextureManager.LocalSprites.Desktop_Xp_Bar_White, TextureManager.LocalSprites.Invisible);
			_xpBar.Position = new Vector3(20, -31, 0);
			_xpBar.Scale = new Vector3(1.01f, 1.01f, 1.01f);
			_xpBar.ParentAnchor = new Vector2(0, 1);
			_xpBar.Origin = new Vector2(0, 1);
			AddChild(_xpBar);
			_cropped.AddDrawOnly(_xpBar);

			_gloryBar = new StatBar(TextureManager.LocalSprites.Desktop_Glory_Bar_Background, TextureManager.LocalSprites.Desktop_Glory_Bar, TextureManager.LocalSprites.Desktop_Glory_Bar_Hit, TextureManager.LocalSprites.Desktop_Glory_Bar_White, TextureManager.LocalSprites.Invisible);
			// XP and glory bars share one position; UpdateGlory keeps exactly one of them visible.
			_gloryBar.Hidden = true;
			_gloryBar.Position = new Vector3(20, -31, 0);
			_gloryBar.Scale = new Vector3(1.01f, 1.01f, 1.01f);
			_gloryBar.ParentAnchor = new Vector2(0, 1);
			_gloryBar.Origin = new Vector2(0, 1);
			AddChild(_gloryBar);
			_cropped.AddDrawOnly(_gloryBar);

			_slotsGol.ParentAnchor = new Vector2(0f, 1f);
			AddChild(_slotsGol);

			_hpText = CreateBarText(22f);
			// The label is centered on the bar's midpoint: half the scaled width to the right and
			// half the scaled height up from the bottom origin, plus 3 more. With a scaled size of
			// (200, 20) this gives (362, -37).
			_hpText.Position = new Vector3(_hpBar.Position.X + _hpBar.ScaledSize.X / 2f, _hpBar.Position.Y - _hpBar.ScaledSize.Y / 2f - 3, 0);
			_hpText.Text = "";
			_slotsGol.AddChild(_hpText);

			_mpText = CreateBarText(18f);
			_mpText.Position = new Vector3(_mpBar.Position.X + _mpBar.ScaledSize.X / 2f, _mpBar.Position.Y - _mpBar.ScaledSize.Y / 2f - 2, 0);
			_mpText.Text = "";
			_slotsGol.AddChild(_mpText);

			_xpText = CreateBarText(18f);
			_xpText.Position = new Vector3(_xpBar.Position.X + _xpBar.ScaledSize.X / 2f, _xpBar.Position.Y - _xpBar.ScaledSize.Y / 2f - 2, 0);
			_xpText.Text = "";
			_slotsGol.AddChild(_xpText);

			_shieldText = CreateBarText(18f);
			_shieldText.Position = new Vector3(_shieldBar.Position.X + _shieldBar.ScaledSize.X / 2f, _shieldBar.Position.Y - _shieldBar.ScaledSize.Y / 2f - 2, 0);
			_shieldText.Text = "";
			_shieldText.Hidden = true;
			_shieldText.Alpha = 0f;
			_slotsGol.AddChild(_shieldText);

			// Must run here because OnAddToScene and all the button handlers read the widgets and
			// icons it creates.
			MakeButtonCluster(this);
        }

		/// <summary>
		/// Matches the sender by reference against the three icons. A locked widget was made
		/// visible on press, so hover enter does nothing for it.
		/// </summary>
		void OnButtonEntered(Node n)
		{
			if(n == _characterSprite)
			{
				if(_charactersWidgetLocked)
					return;

				_charactersWidget.Show();
				return;
			}
			if(n == _statsSprite)
			{
				if(_statsWidgetLocked)
					return;

				_statsWidget.Show();
				return;
			}
			if(n == _currenciesSprite)
			{
				if(_currencyLocked)
					return;

				_currenciesWidget.Show();
				return;
			}
		}

		/// <summary>
		/// Nothing happens when the third argument is false. The widgets also route their touches
		/// here, but a widget matches none of the three icons, so touches ending on it fall
		/// through.
		/// </summary>
		void OnButtonPressed(Node n, TouchLocation t, bool c)
		{
			if(c == false)
				return;

			if(n == _characterSprite)
			{
				CharactersPressed();
				return;
			}
			if(n == _statsSprite)
			{
				StatsPressed();
				return;
			}
			if(n == _currenciesSprite)
			{
				CurrencyPressed();
				return;
			}
		}

		/// <summary>
		/// Hover exit hides an unlocked widget; a locked one stays open until pressed again or
		/// hidden through Hide.
		/// </summary>
		void OnButtonExited(Node n)
		{
			if(n == _characterSprite)
			{
				if(_charactersWidgetLocked)
					return;

				_charactersWidget.Hide();
				return;
			}
			if(n == _statsSprite)
			{
				if(_statsWidgetLocked)
					return;

				_statsWidget.Hide();
				return;
			}
			if(n == _currenciesSprite)
			{
				if(_currencyLocked)
					return;

				_currenciesWidget.Hide();
				return;
			}
		}

		/// <summary>
		/// Each widget is a child of its icon but is also registered as draw-only on the scene's
		/// tooltip layer.
		/// </summary>
		protected override void OnAddToScene(Scene scene)
		{
			base.OnAddToScene(scene);

			scene.TooltipLayer.AddDrawOnly(_statsWidget);
			scene.TooltipLayer.AddDrawOnly(_charactersWidget);
			scene.TooltipLayer.AddDrawOnly(_currenciesWidget);
		}

		public void Hide()
		{
			HideCharacters();
			HideCurrencies();
			HideStats();
		}

		public void HideCharacters()
		{
			_charactersWidgetLocked = false;
			_charactersWidget.Hidden = true;
			// The lock was just cleared, so this always picks White; it mirrors the expression in
			// the press handlers.
			_characterSprite.Color = (_charactersWidgetLocked ? Microsoft.Xna.Framework.Color.DarkGray : Microsoft.Xna.Framework.Color.White);
		}

		public void HideCurrencies()
		{
			_currencyLocked = false;
			_currenciesWidget.Hidden = true;
			_currenciesSprite.Color = (_currencyLocked ? Microsoft.Xna.Framework.Color.DarkGray : Microsoft.Xna.Framework.Color.White);
		}

		public void HideStats()
		{
			_statsWidgetLocked = false;
			_statsWidget.Hidden = true;
			_statsSprite.Color = (_statsWidgetLocked ? Microsoft.Xna.Framework.Color.DarkGray : Microsoft.Xna.Framework.Color.White);
		}
			
		/// <summary>
		/// Toggling leaves the widget visible in both directions. After an unlock it stays shown
		/// until the pointer leaves the icon, when OnButtonExited hides it because it is no longer
		/// locked.
		/// </summary>
		void CharactersPressed()
		{
			_charactersWidgetLocked = !_charactersWidgetLocked;
			_charactersWidget.Hidden = false;
			_characterSprite.Color = (_charactersWidgetLocked ? Microsoft.Xna.Framework.Color.DarkGray : Microsoft.Xna.Framework.Color.White);
		}

		void StatsPressed()
		{
			_statsWidgetLocked = !_statsWidgetLocked;
			_statsWidget.Hidden = false;
			_statsSprite.Color = (_statsWidgetLocked ? Microsoft.Xna.Framework.Color.DarkGray : Microsoft.Xna.Framework.Color.White);
		}

		void CurrencyPressed()
		{
			_currencyLocked = !_currencyLocked;
			_currenciesWidget.Hidden = false;
			_currenciesSprite.Color = (_currencyLocked ? Microsoft.Xna.Framework.Color.DarkGray : Microsoft.Xna.Framework.Color.White);
		}

		/// <summary>
		/// Does nothing unless the current scene is a GameScene whose GameUI is a DesktopUI.
		/// </summary>
		public void BackpackPressed()
		{
			if(Scene is GameScene gameScene && gameScene.GameUI is DesktopUI desktopUI)
				desktopUI.ToggleBackpack(true);
		}

		//Character menu, stats menu, currency menu buttons
		void MakeButtonCluster(Node parent)
		{
			// Each icon is scaled to this height, keeping its aspect ratio, and each widget is
			// offset by half of it, 19, below its icon.
			float height = 38;

			_characterSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Character));
			_characterSprite.ParentAnchor = new Vector2(0.5f, 0f);
			_characterSprite.Origin = new Vector2(0f, 0f);
			_characterSprite.ScaleAspectHeight(height);
			_characterSprite.Touchable = true;
			_characterSprite.TouchColorShift = true;
			_characterSprite.OnTouchEnd = OnButtonPressed;
			_characterSprite.OnMouseEntered = OnButtonEntered;
			_characterSprite.OnMouseExited = OnButtonExited;
			_characterSprite.SampleState = SampleStates.Point;
			_characterSprite.UseHoverCursor = true;
			parent.AddChild(_characterSprite);

			_statsSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Stats));
			_statsSprite.ParentAnchor = new Vector2(0.5f, 0f);
			_statsSprite.Origin = new Vector2(0f, 0f);
			_statsSprite.ScaleAspectHeight(height);
			_statsSprite.Touchable = true;
			_statsSprite.TouchColorShift = true;
			_statsSprite.OnTouchEnd = OnButtonPressed;
			_statsSprite.OnMouseEntered = OnButtonEntered;
			_statsSprite.OnMouseExited = OnButtonExited;
			_statsSprite.SampleState = SampleStates.Point;
			_statsSprite.UseHoverCursor = true;
			parent.AddChild(_statsSprite);

			_currenciesSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Gold));
			_currenciesSprite.ParentAnchor = new Vector2(0.5f, 0f);
			_currenciesSprite.Origin = new Vector2(0f, 0f);
			_currenciesSprite.ScaleAspectHeight(height);
			_currenciesSprite.Touchable = true;
			_currenciesSprite.TouchColorShift = true;
			_currenciesSprite.OnTouchEnd = OnButtonPressed;
			_currenciesSprite.OnMouseEntered = OnButtonEntered;
			_currenciesSprite.OnMouseExited = OnButtonExited;
			_currenciesSprite.SampleState = SampleStates.Point;
			_currenciesSprite.UseHoverCursor = true;
			parent.AddChild(_currenciesSprite);


			_charactersWidget = new CharactersWidget(25);
			_charactersWidget.Origin = new Vector2(0.5f, 0f);
			// The widget's top-center origin hangs from the bottom-center of its icon, so the
			// popup opens beneath the button.
			_charactersWidget.ParentAnchor = new Vector2(0.5f, 1f);
			_charactersWidget.Position.Y = height * 0.5f;
			_charactersWidget.Hidden = true;
			_charactersWidget.Touchable = true;
			_charactersWidget.OnTouchEnd = OnButtonPressed;
			_characterSprite.AddChild(_charactersWidget);

			_statsWidget = new StatsWidget(15);
			_statsWidget.Origin = new Vector2(0.5f, 0f);
			_statsWidget.ParentAnchor = new Vector2(0.5f, 1f);
			_statsWidget.Position.Y = height * 0.5f;
			_statsWidget.Hidden = true;
			_statsWidget.Touchable = true;
			_statsWidget.OnTouchEnd = OnButtonPressed;
			_statsSprite.AddChild(_statsWidget);

			_currenciesWidget = new CurrenciesWidget(15);
			_currenciesWidget.Origin = new Vector2(0.5f, 0f);
			_currenciesWidget.ParentAnchor = new Vector2(0.5f, 1f);
			_currenciesWidget.Position.Y = height * 0.5f;
			_currenciesWidget.Hidden = true;
			_currenciesWidget.Touchable = true;
			_currenciesWidget.OnTouchEnd = OnButtonPressed;
			_currenciesSprite.AddChild(_currenciesWidget);


			// Icons are laid out left to right from the top-center anchor: currencies at x 164,
			// stats at 223.23241, characters at 282.46482, all at y 65.
			int xOff = 164;
			int yOff = 65;
			float xSpace = 59.23241f;//reference pic for size measurements
			_currenciesSprite.Position = new Vector3(xOff, yOff, 0);
			_statsSprite.Position = new Vector3(xOff + xSpace, yOff, 0);
			_characterSprite.Position = new Vector3(xOff + xSpace * 2, yOff, 0);
		}

		/// <summary>
		/// The bar receives max + addition as its total and value as its current amount; for
		/// example, 80, 100 and 20 give SetValue(120, 80). When max is 0 the bar keeps its previous
		/// fill, but the label still updates.
		/// </summary>
		public void UpdateHealth(int value, int max, int addition)
		{
			_hpText.Text = GameFormats.ResourceLabel(value, max, addition);
			// The health label is shifted 5 further right than where the constructor placed it.
			_hpText.Position = new Vector3(_hpBar.Position.X + _hpBar.ScaledSize.X / 2f + 5f, _hpBar.Position.Y - _hpBar.ScaledSize.Y / 2f - 3, 0);

			if(max != 0)
				_hpBar.SetValue(max + addition, value);

			// Without a shared world or player the text color is left as it was.
			Player player = World.Shared?.Player;
			if (player == null)
				return;

			// The cast throws InvalidCastException if the player's Data is not a CharacterData.
			CharacterData data = (CharacterData)player.Data;

			// The color comes from comparing the passed max with the MaxHealth stat's Max.
			_hpText.Color = GameFormats.StatColor(max, data.Stats[PlayerStat.MaxHealth].Max);
		}

		public void UpdateMana(int value, int max, int addition)
		{
			_mpText.Text = GameFormats.ResourceLabel(value, max, addition);
			_mpText.Position = new Vector3(_mpBar.Position.X + _mpBar.ScaledSize.X / 2f, _mpBar.Position.Y - _mpBar.ScaledSize.Y / 2f - 2, 0);

			if(max != 0)
				_mpBar.SetValue(max + addition, value);

			Player player = World.Shared?.Player;
			if (player == null)
				return;

			CharacterData data = (CharacterData)player.Data;

			// Same pattern as health: the color compares the passed max with the MaxMana stat's
			// Max.
			_mpText.Color = GameFormats.StatColor(max, data.Stats[PlayerStat.MaxMana].Max);
		}

		/// <summary>
		/// Hides or shows the mana bar and its label together; the shield overlay is not touched.
		/// </summary>
		public void HideMana(bool hidden)
		{
			_mpBar.Hidden = hidden;
			_mpText.Hidden = hidden;
		}

		public void UpdateShield(int value)
		{
			// For example, a value of 50 while hidden sets the peak to 50, shows "50 / 50" and
			// fades in. A later 30 shows "30 / 50" with a 50:30 fill. A 0 resets the peak and
			// starts the fade-out.
			if (value > 0)
			{
				if(value > _highestShield)
				{
					_highestShield = value;
				}

				_shieldText.Text = $"{value} / {_highestShield}";
				_shieldText.Position = new Vector3(_shieldBar.Position.X + _shieldBar.ScaledSize.X / 2f, _shieldBar.Position.Y - _shieldBar.ScaledSize.Y / 2f - 2, 0);

				// Pass the ratio to the bar on every update, so a return to the peak or a new
				// peak fills it. If the bar was hidden, its last value is stale, so it is always
				// reset before it fades in.
				if (_highestShield > 0 || _shieldBar.Hidden)
					_shieldBar.SetValue(_highestShield, value);

				if (_shieldBar.Hidden || _shieldBarFading)
				{
					// Coming back from hidden or from a fade-out cancels any pending fade-out. Its
					// callback would otherwise hide the bar again after this fade-in.
					_shieldBarFading = false;
					_shieldBar.Hidden = false;
					_shieldText.Hidden = false;
					_shieldBar.RemoveAllActions();
					_shieldText.RemoveAllActions();
					_shieldBar.RunAction(NodeAction.FadeIn(0.31f, StepModifier.EaseInOutCubed));
					_shieldText.RunAction(NodeAction.FadeIn(0.31f, StepModifier.EaseInOutCubed));
				}
			}
			else
			{
				// Resetting the peak makes the next positive value start a fresh maximum instead
				// of being measured against an old one.
				_highestShield = 0;

				// Repeated non-positive updates during a fade-out do not restart it.
				if (_shieldBarFading)
					return;

				_shieldBarFading = true;
				// Clears any running fade-in so the fade-out starts from the current alpha.
				_shieldBar.RemoveAllActions();
				_shieldText.RemoveAllActions();
				_shieldBar.RunAction(
					NodeAction.Sequence(
						NodeAction.FadeOut(0.31f, StepModifier.EaseInOutDoubled),
						NodeAction.RunAction(() =>
						{
							// Both sequences have the same duration and both clear the flag, so
							// whichever finishes first re-enables a later fade-out.
							_shieldBarFading = false;
							_shieldBar.Hidden = true;
						})
					)
				);
				_shieldText.RunAction(
					NodeAction.Sequence(
						NodeAction.FadeOut(0.31f, StepModifier.EaseInOutDoubled),
						NodeAction.RunAction(() =>
						{
							_shieldBarFading = false;
							_shieldText.Hidden = true;
						})
					)
				);
			}
		}

		/// <summary>
		/// Below level 20 the label reads "Lvl N " and the XP bar is filled; for example, level 7
		/// with value 300 and max 1000 calls SetValue(1000, 300). At level 20 the label uses
		/// ExperienceLabel, or an empty string if that returns null, and the glory bar replaces the
		/// XP bar.
		/// </summary>
		public void UpdateGlory(int value, int max, int level)
		{
			_xpText.Text = (level != 20 ? $"Lvl {level} " : GameFormats.ExperienceLabel(value, max, level) ?? "");
			_xpText.Position = new Vector3(_xpBar.Position.X + _xpBar.ScaledSize.X / 2f, _xpBar.Position.Y - _xpBar.ScaledSize.Y / 2f - 2, 0);

			if (level == 20)
			{
				// At level 20 only the visibility of the two bars changes; neither bar's fill is
				// set in this branch.
				_xpBar.Hidden = true;
				_gloryBar.Hidden = false;
			}
			else
			{
				_xpBar.SetValue(max, value);
				_xpBar.Hidden = false;
				_gloryBar.Hidden = true;
			}
		}

		/// <summary>
		/// Makes a label in the Jaunt32 font scaled to the given size, with its origin at its
		/// center, so positions computed from bar midpoints become the label's center.
		/// </summary>
		LabelNode CreateBarText(float size)
		{
			LabelNode node = new LabelNode()
			{
				Font = GameFont.Jaunt32,
			};
			node.ScaleTo(size);
			node.ParentAnchor = new Vector2(0.5f, 0f);
			node.Origin = new Vector2(0.5f, 0.5f);
			node.Alignment = Alignment.Center;
			return node;
		}
	}
}
