/*
 * Builds the desktop HUD strip: a slots sprite that carries stat bars for health, mana, shield,
 * experience and glory, a centered text label over most of them, and a cluster of icon buttons
 * with pop-up widgets. Callers push numbers in through UpdateHealth, UpdateMana, UpdateShield and
 * UpdateGlory, which rewrite the label text and the bar fill; health and mana also tint their
 * label by comparing against the current player's stat cap. Each button's widget opens while the
 * mouse hovers it, and a press toggles a lock flag that keeps it open after the mouse leaves. Hide
 * and CloseWidgets clear those locks. The constructor must finish MakeButtonCluster before any
 * button or widget method runs, because those fields are only assigned there.
 */
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using FensaLia.Darza.Scenes;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop.Menus;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

namespace FensaLia.Darza.Game.UI.Desktop {
    /// <summary>
    /// Root HUD node, top-center anchored, whose children are the bars, a label layer and the
    /// buttons; it keeps per-widget lock flags and shield fade state between update calls.
    /// </summary>
    public class DesktopInventory : SpriteNode {
        readonly Node _centerRegion;
        readonly ItemDrawLayer _items;
        /// <summary>
        /// Child layer that also receives every stat bar through AddDrawOnly, so each bar is both a
        /// child of this node and registered with this layer.
        /// </summary>
        readonly CroppedObjectLayer _cropped;

        readonly StatBar _hpBar;
        readonly LabelNode _hpText;
        readonly StatBar _mpBar;
        readonly LabelNode _mpText;
        readonly StatBar _shieldBar;
        /// <summary>
        /// True only while a shield fade-out is running; it is cleared by the fade's completion
        /// callbacks or when a new positive shield value cancels the fade.
        /// </summary>
        bool _shieldBarFading = false;
        readonly LabelNode _shieldText;
        /// <summary>
        /// Peak shield value seen since the shield last dropped to zero; it serves as both the
        /// label's denominator and the bar's maximum.
        /// </summary>
        int _highestShield = 0;
        readonly StatBar _gloryBar;
        readonly StatBar _xpBar;
        readonly LabelNode _xpText;

        /// <summary>
        /// Holds the bar labels; its ParentAnchor matches the bars' (0, 1), so the label positions
        /// computed from bar positions land in the same coordinate frame.
        /// </summary>
        readonly GameObjectLayer _slotsGol = new GameObjectLayer();

        SpriteNode _backpackSprite;
        SpriteNode _characterSprite;
        CharactersWidget _charactersWidget;
        /// <summary>
        /// Lock flags: true after a press pins a widget open, which stops OnButtonExited from
        /// hiding it and darkens the button.
        /// </summary>
        bool _charactersWidgetLocked = false;
        SpriteNode _currenciesSprite;
        CurrenciesWidget _currenciesWidget;
        bool _currencyLocked = false;
        SpriteNode _statsSprite;
        StatsWidget _statsWidget;
        bool _statsWidgetLocked = false;

        /// <summary>
        /// The center region and item layer arguments are only stored here; all layout below is
        /// fixed pixel offsets from this sprite's bottom-left corner.
        /// </summary>
        public DesktopInventory(Node centerRegion, ItemDrawLayer items) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Desktop_Slots) {

            _centerRegion = centerRegion;
            _items = items;
            _cropped = new CroppedObjectLayer();

            this.AddChild(_cropped);

            // Top-center origin, so the strip hangs down from its position, 10 units along Y.
            this.Origin = new Vector2(0.5f, 0);
            this.Position = new Vector3(0, 10, 0);
            this.SampleState = SampleStates.Point;
            this.SortFunction = SortFunction.AddOrder;
            _hpBar = new StatBar(
                TextureManager.LocalSprites.Desktop_Health_Bar_Background,
                TextureManager.LocalSprites.Desktop_Health_Bar,
                TextureManager.LocalSprites.Desktop_Health_Bar_Hit,
                TextureManager.LocalSprites.Desktop_Health_Bar_White,
                TextureManager.LocalSprites.Desktop_Health_Bar_Frame,
                false
            );

            // Every bar uses ParentAnchor and Origin (0, 1), pinning its bottom-left corner to the
            // parent's bottom-left, so the negative Y values lift bars up from that bottom edge.
            _hpBar.Position = new Vector3(262, -24, 0);
            _hpBar.Scale = new Vector3(1.01f, 1.01f, 1.01f);
            _hpBar.ParentAnchor = new Vector2(0, 1);
            _hpBar.Origin = new Vector2(0, 1);
            AddChild(_hpBar);
            _cropped.AddDrawOnly(_hpBar);

            _mpBar = new StatBar(
                TextureManager.LocalSprites.Desktop_Mana_Bar_Background,
                TextureManager.LocalSprites.Desktop_Mana_Bar,
                TextureManager.LocalSprites.Desktop_Mana_Bar_Hit,
                TextureManager.LocalSprites.Desktop_Mana_Bar_White,
                TextureManager.LocalSprites.Invisible,
                false
            );
            
            // The mana bar sits at the same spot the shield bar reuses below.
            _mpBar.Position = new Vector3(506, -31, 0);
            _mpBar.Scale = new Vector3(1.01f, 1.01f, 1.01f);
            _mpBar.ParentAnchor = new Vector2(0, 1);
            _mpBar.Origin = new Vector2(0, 1);
            AddChild(_mpBar);
            _cropped.AddDrawOnly(_mpBar);

            _shieldBar = new StatBar(
                TextureManager.LocalSprites.Desktop_Shield_Bar_Background,
                TextureManager.LocalSprites.Desktop_Shield_Bar,
                TextureManager.LocalSprites.Desktop_Shield_Bar_Hit,
                TextureManager.LocalSprites.Desktop_Shield_White,
                TextureManager.LocalSprites.Invisible,
                false
            );

            // The shield bar shares the mana bar's position and overlays it. It starts hidden
            // at zero alpha here, so UpdateShield's fade logic decides when it appears.
            _shieldBar.Position = new Vector3(506, -31, 0);
            _shieldBar.Scale = new Vector3(1.01f, 1.01f, 1.01f);
            _shieldBar.ParentAnchor = new Vector2(0, 1);
            _shieldBar.Origin = new Vector2(0, 1);
            _shieldBar.Hidden = true;
            _shieldBar.Alpha = 0f;
            AddChild(_shieldBar);
            _cropped.AddDrawOnly(_shieldBar);

            _xpBar = new StatBar(
                TextureManager.LocalSprites.Desktop_Xp_Bar_Background,
                TextureManager.LocalSprites.Desktop_Xp_Bar,
                TextureManager.LocalSprites.Desktop_Xp_Bar_Hit,
                TextureManager.LocalSprites.Desktop_Xp_Bar_White,
                TextureManager.LocalSprites.Invisible,
                false
            );

            _xpBar.Position = new Vector3(20, -31, 0);
            _xpBar.Scale = new Vector3(1.01f, 1.01f, 1.01f); // purposefully out of bounds
            _xpBar.ParentAnchor = new Vector2(0, 1);
            _xpBar.Origin = new Vector2(0, 1);
            AddChild(_xpBar);
            _cropped.AddDrawOnly(_xpBar);

            _gloryBar = new StatBar(
                TextureManager.LocalSprites.Desktop_Glory_Bar_Background,
                TextureManager.LocalSprites.Desktop_Glory_Bar,
                TextureManager.LocalSprites.Desktop_Glory_Bar_Hit,
                TextureManager.LocalSprites.Desktop_Glory_Bar_White,
                TextureManager.LocalSprites.Invisible,
                false
            );

            // The glory bar shares the experience bar's position and starts hidden; UpdateGlory
            // flips between the two at level 20.
            _gloryBar.Hidden = true;
            _gloryBar.Position = new Vector3(20, -31, 0);
            _gloryBar.Scale = new Vector3(1.01f, 1.01f, 1.01f); // purposefully out of bounds
            _gloryBar.ParentAnchor = new Vector2(0, 1);
            _gloryBar.Origin = new Vector2(0, 1);
            AddChild(_gloryBar);
            _cropped.AddDrawOnly(_gloryBar);

            _slotsGol.ParentAnchor = new Vector2(0, 1);
            this.AddChild(_slotsGol);

            // MARK: - TEXTS
            _hpText = CreateBarText(22);
            // X is the bar's horizontal center; Y is the bar's bottom minus half its scaled
            // height, i.e. its vertical middle, nudged 3 more units. For example, a bar 20 tall at
            // Y -24 gives a label Y of -24 - 10 - 3 = -37.
            _hpText.Position = new Vector3(_hpBar.Position.X + _hpBar.ScaledSize.X / 2f, _hpBar.Position.Y - _hpBar.ScaledSize.Y / 2f - 3, 0);
            _hpText.Text = "";
            _slotsGol.AddChild(_hpText);

            _mpText = CreateBarText(18);
            _mpText.Position = new Vector3(_mpBar.Position.X + _mpBar.ScaledSize.X / 2f, _mpBar.Position.Y - _mpBar.ScaledSize.Y / 2f - 2, 0);
            _mpText.Text = "";
            _slotsGol.AddChild(_mpText);

            _xpText = CreateBarText(18);
            _xpText.Position = new Vector3(_xpBar.Position.X + _xpBar.ScaledSize.X / 2f, _xpBar.Position.Y - _xpBar.ScaledSize.Y / 2f - 2, 0);
            _xpText.Text = "";
            _slotsGol.AddChild(_xpText);

            _shieldText = CreateBarText(18);
            _shieldText.Position = new Vector3(_shieldBar.Position.X + _shieldBar.ScaledSize.X / 2f, _shieldBar.Position.Y - _shieldBar.ScaledSize.Y / 2f - 2, 0);
            _shieldText.Text = "";
            // The shield label starts hidden and transparent, matching the shield bar, so both
            // fade in together.
            _shieldText.Hidden = true;
            _shieldText.Alpha = 0f;
            _slotsGol.AddChild(_shieldText);

            // Must run last in the constructor: it assigns the button and widget fields that every
            // button method dereferences.
            MakeButtonCluster(this);
        }

        /// <summary>
        /// Clears all three locks and hides every widget. With the locks cleared on the lines just
        /// before, each color check evaluates false, so all three buttons return to White.
        /// </summary>
        public void CloseWidgets() {
            _charactersWidgetLocked = false;
            _statsWidgetLocked = false;
            _currencyLocked = false;

            _characterSprite.Color = _charactersWidgetLocked ? Color.DarkGray : Color.White;
            _statsSprite.Color = _charactersWidgetLocked ? Color.DarkGray : Color.White;
            _currenciesSprite.Color = _charactersWidgetLocked ? Color.DarkGray : Color.White;

            _charactersWidget.Hide();
            _statsWidget.Hide();
            _currenciesWidget.Hide();
        }

        /// <summary>
        /// Hover shows a widget only when it is not locked; a locked widget is already visible.
        /// Each branch tests a different sprite, so at most one branch matches.
        /// </summary>
        void OnButtonEntered(Node n) {

            if (n == _characterSprite) {
                if (_charactersWidgetLocked) return;
                _charactersWidget.Show();
            }

            if (n == _statsSprite) {
                if (_statsWidgetLocked) return;
                _statsWidget.Show();
            }

            if (n == _currenciesSprite) {
                if (_currencyLocked) return;
                _currenciesWidget.Show();
            }
        }
        /// <summary>
        /// Ignores the touch unless the third argument is true, then routes to the handler for
        /// whichever button was hit. The widgets also send their touches here.
        /// </summary>
        void OnButtonPressed(Node n, TouchLocation t, bool c) {
            if (!c) return;

            if (n == _characterSprite) {
                CharactersPressed();
                return;
            }

            if (n == _statsSprite) {
                StatsPressed();
                return;
            }

            if (n == _backpackSprite) {
                BackpackPressed();
                return;
            }

            if (n == _currenciesSprite) {
                CurrencyPressed();
                return;
            }

        }
        /// <summary>
        /// A locked widget stays visible after the mouse leaves its button; an unlocked one is
        /// hidden.
        /// </summary>
        void OnButtonExited(Node n) {

            if (n == _characterSprite) {
                if (_charactersWidgetLocked) return;
                _charactersWidget.Hide();
                return;
            }

            if (n == _statsSprite) {
                if (_statsWidgetLocked) return;
                _statsWidget.Hide();
                return;
            }

            if (n == _currenciesSprite) {
                if (_currencyLocked) return;
                _currenciesWidget.Hide();
                return;
            }
        }

        /// <summary>
        /// The widgets are children of their buttons, yet they are also handed to the scene's
        /// tooltip layer as draw-only nodes once this node joins a scene.
        /// </summary>
        protected override void OnAddToScene(Scene scene) {
            base.OnAddToScene(scene);
            scene.TooltipLayer.AddDrawOnly(_statsWidget);
            scene.TooltipLayer.AddDrawOnly(_charactersWidget);
            scene.TooltipLayer.AddDrawOnly(_currenciesWidget);
        }

        /// <summary>
        /// Toggles the lock and always leaves the widget visible. Pressing a locked button
        /// therefore unlocks it without hiding it, and the next mouse exit hides it. A locked
        /// button is tinted DarkGray.
        /// </summary>
        void CharactersPressed() {
            _charactersWidgetLocked = !_charactersWidgetLocked;
            _charactersWidget.Hidden = false;
            _characterSprite.Color = _charactersWidgetLocked ? Color.DarkGray : Color.White;
        }

        void StatsPressed() {
            _statsWidgetLocked = !_statsWidgetLocked;
            _statsWidget.Hidden = false;
            _statsSprite.Color = _statsWidgetLocked ? Color.DarkGray : Color.White;
        }

        void CurrencyPressed() {
            _currencyLocked = !_currencyLocked;
            _currenciesWidget.Hidden = false;
            _currenciesSprite.Color = _currencyLocked ? Color.DarkGray : Color.White;
        }

        /// <summary>
        /// Does nothing unless the current scene is a GameScene whose UI is a DesktopUI; then it
        /// asks that UI to toggle the backpack with true.
        /// </summary>
        public void BackpackPressed() {
            if (Scene is GameScene gameScene && gameScene.GameUI is DesktopUI desktopUI) {
                desktopUI.ToggleBackpack(true);
            }
        }

        /// <summary>
        /// Full reset of the three widgets: locks cleared, widgets hidden, button colors restored.
        /// </summary>
        public void Hide() {
            HideCharacters();
            HideCurrencies();
            HideStats();
        }

        /// <summary>
        /// Setting Hidden directly here, unlike the Hide() calls in CloseWidgets; the lock is
        /// cleared first so the color check yields White.
        /// </summary>
        public void HideCharacters() {
            _charactersWidgetLocked = false;
            _charactersWidget.Hidden = true;
            _characterSprite.Color = _charactersWidgetLocked ? Color.DarkGray : Color.White;
        }

        public void HideCurrencies() {
            _currencyLocked = false;
            _currenciesWidget.Hidden = true;
            _currenciesSprite.Color = _currencyLocked ? Color.DarkGray : Color.White;
        }

        public void HideStats() {
            _statsWidgetLocked = false;
            _statsWidget.Hidden = true;
            _statsSprite.Color = _statsWidgetLocked ? Color.DarkGray : Color.White;
        }

        /// <summary>
        /// Only the backpack's visibility depends on value; the three other buttons are laid out in
        /// a row the same way either way. With x 164 and spacing 59.23241 they land at 164,
        /// 223.23241 and 282.46482, all at y 135 from the parent's top-center anchor.
        /// </summary>
        public void SetHasBackpack(bool value) {
            var y = 135;
            _backpackSprite.Hidden = !value;
            var x = 164f;
            var space = 59.23241f;
            _currenciesSprite.Position = new Vector3(x, y, 0);
            _statsSprite.Position = new Vector3(x + space, y, 0);
            _characterSprite.Position = new Vector3(x + space * 2, y, 0);
            _backpackSprite.Color = Color.White;
        }

        /// <summary>
        /// Creates the three widget buttons anchored at the parent's top center with top-left
        /// origins, the backpack button at the parent's right edge, and one widget under each of
        /// the three buttons. All are scaled to a height of 38.
        /// </summary>
        void MakeButtonCluster(Node parent) {
            var size = 38f;

            _characterSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Character));
            _characterSprite.ParentAnchor = new Vector2(0.5f, 0);
            _characterSprite.Origin = new Vector2(0, 0);
            _characterSprite.ScaleAspectHeight(size);
            // Touchable with OnTouchEnd wired to OnButtonPressed and the mouse enter and exit
            // handlers wired for hover, the same wiring the next two buttons get.
            _characterSprite.Touchable = true;
            _characterSprite.TouchColorShift = true;
            _characterSprite.OnTouchEnd = OnButtonPressed;
            _characterSprite.OnMouseEntered = OnButtonEntered;
            _characterSprite.OnMouseExited = OnButtonExited;
            _characterSprite.SampleState = SampleStates.Point;
            _characterSprite.UseHoverCursor = true;
            parent.AddChild(_characterSprite);

            _statsSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Stats));
            _statsSprite.ParentAnchor = new Vector2(0.5f, 0);
            _statsSprite.Origin = new Vector2(0, 0);
            _statsSprite.ScaleAspectHeight(size);
            _statsSprite.Touchable = true;
            _statsSprite.TouchColorShift = true;
            _statsSprite.OnTouchEnd = OnButtonPressed;
            _statsSprite.OnMouseEntered = OnButtonEntered;
            _statsSprite.OnMouseExited = OnButtonExited;
            _statsSprite.SampleState = SampleStates.Point;
            _statsSprite.UseHoverCursor = true;
            parent.AddChild(_statsSprite);

            _currenciesSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Gold));
            _currenciesSprite.ParentAnchor = new Vector2(0.5f, 0);
            _currenciesSprite.Origin = new Vector2(0, 0);
            _currenciesSprite.ScaleAspectHeight(size);
            _currenciesSprite.Touchable = true;
            _currenciesSprite.TouchColorShift = true;
            _currenciesSprite.OnTouchEnd = OnButtonPressed;
            _currenciesSprite.OnMouseEntered = OnButtonEntered;
            _currenciesSprite.OnMouseExited = OnButtonExited;
            _currenciesSprite.SampleState = SampleStates.Point;
            _currenciesSprite.UseHoverCursor = true;
            parent.AddChild(_currenciesSprite);

            // The backpack uses a different anchor: right-middle of the parent with a centered
            // origin, offset by (22, -18). It has hover text and no enter or exit handlers.
            _backpackSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Inventory));
            _backpackSprite.ParentAnchor = new Vector2(1, 0.5f);
            _backpackSprite.Origin = new Vector2(0.5f, 0.5f);
            _backpackSprite.ScaleAspectHeight(size);
            _backpackSprite.Touchable = true;
            _backpackSprite.TouchColorShift = true;
            _backpackSprite.OnTouchEnd = OnButtonPressed;
            _backpackSprite.Position = new Vector3(22, -18, 0);
            _backpackSprite.SampleState = SampleStates.Point;
            _backpackSprite.HoverText = "Backpack";
            _backpackSprite.UseHoverCursor = true;
            parent.AddChild(_backpackSprite);
            // Called once the four button sprites exist, because it positions three of them and
            // hides the backpack until told otherwise.
            SetHasBackpack(false);

            // Each widget hangs from its button's bottom center with a top-center origin, pushed
            // down by half the button height (19), and starts hidden.
            _charactersWidget = new CharactersWidget(25);
            _charactersWidget.Origin = new Vector2(0.5f, 0);
            _charactersWidget.ParentAnchor = new Vector2(0.5f, 1);
            _charactersWidget.Position.Y = size * 0.5f;
            _charactersWidget.Hidden = true;
            _charactersWidget.Touchable = true;
            _charactersWidget.OnTouchEnd = OnButtonPressed;
            _characterSprite.AddChild(_charactersWidget);

            _statsWidget = new StatsWidget(15);
            _statsWidget.Origin = new Vector2(0.5f, 0);
            _statsWidget.ParentAnchor = new Vector2(0.5f, 1);
            _statsWidget.Position.Y = size * 0.5f;
            _statsWidget.Hidden = true;
            _statsWidget.Touchable = true;
            _statsWidget.OnTouchEnd = OnButtonPressed;
            _statsSprite.AddChild(_statsWidget);

            _currenciesWidget = new CurrenciesWidget(15);
            _currenciesWidget.Origin = new Vector2(0.5f, 0);
            _currenciesWidget.ParentAnchor = new Vector2(0.5f, 1);
            _currenciesWidget.Position.Y = size * 0.5f;
            _currenciesWidget.Hidden = true;
            _currenciesWidget.Touchable = true;
            _currenciesWidget.OnTouchEnd = OnButtonPressed;
            _currenciesSprite.AddChild(_currenciesWidget);
        }

        /// <summary>
        /// Label text comes from ResourceLabel. The bar gets max + addition as its maximum and
        /// value as its fill, so value 80, max 100, addition 20 gives SetValue(120, 80). A zero max
        /// leaves the bar's fill as it was.
        /// </summary>
        public void UpdateHealth (int value, int max, int addition) {
            _hpText.Text = GameFormats.ResourceLabel(value, max, addition);
            // This label gets an extra 5 to the right compared with its constructor position.
            _hpText.Position = new Vector3(_hpBar.Position.X + _hpBar.ScaledSize.X / 2f + 5f, _hpBar.Position.Y - _hpBar.ScaledSize.Y / 2f - 3, 0);

            if (max != 0)
                _hpBar.SetValue(max + addition, value);

            // With no world or player the method returns before recoloring, so the label keeps its
            // previous color.
            var player = World.Shared?.Player;
            if (player == null) return;
            var cd = (CharacterData)player.Data;
            // Color compares the passed max against the character's HealthMax stat Max.
            _hpText.Color = GameFormats.StatColor(max, cd.Stats[PlayerStat.HealthMax].Max);

        }

        /// <summary>
        /// Same flow as UpdateHealth, comparing against ManaMax, without the extra x offset.
        /// </summary>
        public void UpdateMana(int value, int max, int addition) {

            _mpText.Text = GameFormats.ResourceLabel(value, max, addition);
            _mpText.Position = new Vector3(_mpBar.Position.X + _mpBar.ScaledSize.X / 2f, _mpBar.Position.Y - _mpBar.ScaledSize.Y / 2f - 2, 0);

            if (max != 0)
                _mpBar.SetValue(max + addition, value);

            var player = World.Shared?.Player;
            if (player == null) return;
            var cd = (CharacterData)player.Data;
            _mpText.Color = GameFormats.StatColor(max, cd.Stats[PlayerStat.ManaMax].Max);
        }

        /// <summary>
        /// Hides the mana bar and its label together; the shield bar occupies the same spot and is
        /// not affected.
        /// </summary>
        public void HideMana(bool hidden) {
            _mpBar.Hidden = hidden;
            _mpText.Hidden = hidden;
        }

        /// <summary>
        /// Positive values raise the tracked peak and show value over peak; zero or negative values
        /// reset the peak and fade everything out once. For example, 30 gives "30 / 30", a
        /// following 10 gives "10 / 30", a 0 fades out, and a later 5 starts over at "5 / 5".
        /// </summary>
        public void UpdateShield (int value) {
            if (value > 0) {
                if (value > _highestShield) {
                    _highestShield = value;
                }

                _shieldText.Text = $"{value} / {_highestShield}";
                _shieldText.Position = new Vector3(_shieldBar.Position.X + _shieldBar.ScaledSize.X / 2f, _shieldBar.Position.Y - _shieldBar.ScaledSize.Y / 2f - 2, 0);

                // Redraw the bar on every update, so a return to the peak or a new peak fills
                // it, and when the bar was hidden and needs its first fill.
                if (_highestShield > 0 || _shieldBar.Hidden) {
                    _shieldBar.SetValue(_highestShield, value);
                }

                // On reappearing, or during a fade-out, cancel any running fade-out first, so its
                // completion callback cannot re-hide the bar after this fade-in starts. Clearing
                // the fading flag lets a later zero start a new fade-out.
                if (_shieldBar.Hidden || _shieldBarFading) {
                    _shieldBarFading = false;
                    _shieldBar.Hidden = false;
                    _shieldText.Hidden = false;
                    _shieldBar.RemoveAllActions();
                    _shieldText.RemoveAllActions();
                    _shieldBar.RunAction(NodeAction.FadeIn(0.31f));
                    _shieldText.RunAction(NodeAction.FadeIn(0.31f));
                }
            }
            else {
                // Resetting the peak here means the next positive value becomes the new full bar.
                _highestShield = 0;
                // The flag makes repeated zero updates during a fade leave the running fade-out
                // alone instead of restarting it. Each completion callback clears the flag and
                // hides its own node. The label text is not cleared, so the last value stays
                // visible as it fades.
                if (_shieldBarFading == false) {
                    _shieldBarFading = true;
                    _shieldBar.RemoveAllActions();
                    _shieldText.RemoveAllActions();
                    _shieldBar.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.31f, StepModifier.EaseOut), NodeAction.RunAction(() => {
                        _shieldBarFading = false; _shieldBar.Hidden = true;
                    })));
                    _shieldText.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.31f, StepModifier.EaseOut), NodeAction.RunAction(() => {
                        _shieldBarFading = false; _shieldText.Hidden = true;
                    })));
                }
            }
        }

        /// <summary>
        /// Below level 20 the label reads "Lvl N " (level 5 gives "Lvl 5 ") and the experience bar
        /// shows value out of max. At level 20 the label comes from ExperienceLabel, falling back
        /// to an empty string on null, and the glory bar replaces the experience bar.
        /// </summary>
        public void UpdateGlory(int value, int max, int level) {
            _xpText.Text = level != 20 ? $"Lvl {level} " : GameFormats.ExperienceLabel(value, max, level) ?? "";
            _xpText.Position = new Vector3(_xpBar.Position.X + _xpBar.ScaledSize.X / 2f, _xpBar.Position.Y - _xpBar.ScaledSize.Y / 2f - 2, 0);

            if (level == 20) {
                // At level 20 the experience bar is hidden without being updated, and no value is
                // passed to the glory bar here.
                _xpBar.Hidden = true;
                _gloryBar.Hidden = false;
            }
            else {
                _xpBar.SetValue(max, value);
                _xpBar.Hidden = false;
                _gloryBar.Hidden = true;
            }
        }

        /// <summary>
        /// Replaces the backpack button's hover text, which starts as "Backpack".
        /// </summary>
        public void SetBackpackText(string text) {
            _backpackSprite.HoverText = text;
        }

        /// <summary>
        /// Builds a centered label whose center sits on its position through the (0.5, 0.5) origin;
        /// callers set the position and initial text after creation.
        /// </summary>
        LabelNode CreateBarText (float size) {

            var label = new LabelNode();
            label.Font = GameFont.Jaunt32;
            label.ScaleTo(size);
            label.ParentAnchor = new Vector2(0.5f, 0);
            label.Origin = new Vector2(0.5f, 0.5f);
            label.Alignment = Alignment.Center;

            return label;
        }
    }
}
