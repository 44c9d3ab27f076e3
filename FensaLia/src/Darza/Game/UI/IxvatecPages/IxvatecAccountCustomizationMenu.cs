/*
 * Shows a dimmed overlay menu headed "Account Customization" whose main page offers six icons in a
 * three-by-two grid. Only Titles and Emotes open anything. Each pushes a new page onto a stack
 * linked through PrevNode and NextNode, and Back pops it. The constructor builds and selects the
 * main page, while OnAddToScene creates the labels, info button and icons in dependency order and
 * raises the scene's MenuCount, which OnRemoveFromScene lowers. Close and Back share one position
 * and swap visibility: Close on the main page, Back deeper down. The menu also removes itself when
 * OnDamage is called.
 */
using FensaLia.Darza.Game.UI.Menus.Emotes;
using FensaLia.Data;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.UI.IxvatecPages
{
    public class IxvatecAccountCustomizationMenu : SpriteNode
    {
        private Objects.GameObjectLayer _gol;
        private Objects.GameObjectLayer _grayLayer;

        private LabelNode _close;
        private LabelNode _back;
        private LabelNode _title;
        private Scene _scene;

        private SpriteWithName _spriteToOpenPage;
        private SpriteWithName _titlesPageSprite;
        private SpriteWithName _emotesPageSprite;
        private SpriteWithName _bagsPageSprite;
        private SpriteWithName _playerCardPageSprite;
        private SpriteWithName _gravesPageSprite;
        private SpriteWithName _shieldsPageSprite;
        private Node _mainContainer;
        private Page _mainPage;

        /// <summary>
        /// Top of the page stack; starts as _mainPage, whose null PrevNode stops GoBackPage from
        /// popping further.
        /// </summary>
        private Page _currentPage;

        public IxvatecAccountCustomizationMenu(Vector2 size)
            : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = size;
            SampleState = SampleStates.Point;
            Color = Color.Black * 0.7f;
            Touchable = true;
            _mainContainer = new Node();
            // ScaledSize is read after Size is set above, so the main container spans the whole
            // menu.
            _mainContainer.Size = ScaledSize;
            _gol = new Objects.GameObjectLayer();
            _gol.Size = size;
            _mainContainer.AddChild(_gol);
            _grayLayer = new Objects.GameObjectLayer();
            _grayLayer.Size = size;
            _grayLayer.Color = Color.DarkGray;
            _mainContainer.AddChild(_grayLayer);
            _mainPage = CreatePage("Main", _mainContainer);
            AddChild(_mainPage);
            _currentPage = _mainPage;
            // Children are ordered by Layer, so Close and Back at layer 99999 are placed by that
            // value rather than by when pages are added.
            SortFunction = SortFunction.Layer;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            _scene = scene;

            // SetupBack uses _close.ScaledSize and SetupInfoButton uses _title, so this order must
            // be kept.
            SetupClose(Size);
            SetupBack(Size);
            SetupTitle(Size);
            SetupInfoButton(Size);
            SetupPageIcons(Size);

            // Must stay paired with the decrement in OnRemoveFromScene so MenuCount balances.
            scene.MenuCount++;
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);

            scene.MenuCount--;
        }

        private void SetupClose(Vector2 size)
        {
            _close = new LabelNode();
            _close.Font = Graphics.GameFont.Jaunt;
            _close.ScaleTo(size.Y * 0.05f);
            _close.Origin = new Vector2(0, 1);
            _close.ParentAnchor = new Vector2(0.975f, 0.95f);
            _close.Touchable = true;
            _close.TouchColorShift = true;
            _close.Text = $"Close";
            _close.SampleState = Graphics.SampleStates.Point;
            _close.Layer = 99999;
            _close.OnTouchEnd = (n, t, c) =>
            {
                // Only a true third argument closes the menu; other touch ends are ignored.
                if (!c) return;

                RemoveFromParent();
            };
            AddChild(_close);

            // Positioned after the text is set so ScaledSize holds the real width; shifting left
            // by it with Origin (0,1) right-aligns the label at 97.5% of the width.
            _close.Position = new Vector3(-_close.ScaledSize.X, 0, 0);
        }

        private void SetupBack(Vector2 size)
        {
            _back = new LabelNode();
            _back.Font = Graphics.GameFont.Jaunt;
            _back.ScaleTo(size.Y * 0.05f);
            _back.Origin = new Vector2(0, 1);
            _back.ParentAnchor = new Vector2(0.975f, 0.95f);
            // Same offset as Close, so Back replaces it in place; it starts hidden because the
            // main page is current.
            _back.Position = new Vector3(-_close.ScaledSize.X, 0, 0);
            _back.Touchable = true;
            _back.TouchColorShift = true;
            _back.Text = $"Back";
            _back.SampleState = Graphics.SampleStates.Point;
            _back.Layer = 99999;
            _back.OnTouchEnd = (n, t, c) =>
            {
                if (!c) return;

                GoBackPage();
            };
            AddChild(_back);

            _back.Hidden = true;
        }

        private void SetupTitle(Vector2 size)
        {
            _title = new LabelNode();
            _title.Font = Graphics.GameFont.Jaunt;
            _title.ScaleTo(size.Y * 0.08f);
            _title.ParentAnchor = new Vector2(0.02f, 0.975f);
            _title.Origin = new Vector2(0, 1);
            _title.Position = new Vector3(0, 0, 0);
            _title.Alignment = Alignment.Left;
            _title.Text = $"Account Customization";
            _title.SampleState = Graphics.SampleStates.Point;
            _mainContainer.AddChild(_title);
        }


        private void SetupInfoButton(Vector2 size)
        {
            var invItInfo = new InfoButton(new Darza.Game.UI.Desktop.Tooltips.IxvatecTestObject());
            invItInfo.ParentAnchor = new Vector2(0.02f, 0.975f);
            invItInfo.Origin = new Vector2(0, 1);
            invItInfo.Position = new Vector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0);
            invItInfo.Size = new Vector2(size.Y * 0.05f);
            _gol.AddChild(invItInfo);
        }

        private void SetupPageIcons(Vector2 size)
        {
            // Without a GameScene there is no UI scale to use, and the main page shows no icons.
            if (!(_scene is Darza.Scenes.GameScene gameScene))
                return;
       

            // E.g. a UI scale of 0.4 for the scene height gives 1.2, drawing each 40-unit icon 48
            // units across.
            var iconScale = gameScene.GameUI.GetUIScale(gameScene.Size.Y) * 3;

            _spriteToOpenPage = new SpriteWithName(TextureManager.GetSprite("You Icon"), "Titles")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };


            _titlesPageSprite = new SpriteWithName(TextureManager.GetSprite("Mock Title"), "Titles")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };

            _emotesPageSprite = new SpriteWithName(TextureManager.GetSprite("NOOOOOO Emote"), "Emotes")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };

            _bagsPageSprite = new SpriteWithName(TextureManager.GetSprite("UT Bag"), "Containers")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };

            _playerCardPageSprite = new SpriteWithName(TextureManager.GetSprite("Mock Card"), "Card")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };

            _gravesPageSprite = new SpriteWithName(TextureManager.GetSprite("Mock Grave"), "Graves")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };

            _shieldsPageSprite = new SpriteWithName(TextureManager.GetSprite("Mock Shield"), "Shields")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };

            // Grid of three columns at 35%, 50% and 65% of width: Titles, Emotes and Containers on
            // the 0.7 row, Card, Graves and Shields on the 0.4 row; Origin matching ParentAnchor
            // keeps the outer icons inside the edges.
            _titlesPageSprite.Origin = new Vector2(.35f, .7f);
            _titlesPageSprite.ParentAnchor = new Vector2(.35f, .7f);
            _titlesPageSprite.OnClick = ClickTitlesSprite;
            _titlesPageSprite.SetTextColor(Color.White);

            _emotesPageSprite.Origin = new Vector2(.5f, .7f);
            _emotesPageSprite.ParentAnchor = new Vector2(.5f, .7f);
            _emotesPageSprite.OnClick = ClickEmotesSprite;
            _emotesPageSprite.SetTextColor(Color.White);

            _bagsPageSprite.Origin = new Vector2(.65f, .7f);
            _bagsPageSprite.ParentAnchor = new Vector2(.65f, .7f);
            // This icon and the three below are shown but open nothing: OnClick is null and their
            // labels are dimmed.
            _bagsPageSprite.OnClick = null;
            _bagsPageSprite.SetTextColor(Color.DimGray);

            _playerCardPageSprite.Origin = new Vector2(.35f, .4f);
            _playerCardPageSprite.ParentAnchor = new Vector2(.35f, .4f);
            _playerCardPageSprite.OnClick = null;
            _playerCardPageSprite.SetTextColor(Color.DimGray);

            _gravesPageSprite.Origin = new Vector2(.5f, .4f);
            _gravesPageSprite.ParentAnchor = new Vector2(.5f, .4f);
            _gravesPageSprite.OnClick = null;
            _gravesPageSprite.SetTextColor(Color.DimGray);

            _shieldsPageSprite.Origin = new Vector2(.65f, .4f);
            _shieldsPageSprite.ParentAnchor = new Vector2(.65f, .4f);
            _shieldsPageSprite.OnClick = null;
            _shieldsPageSprite.SetTextColor(Color.DimGray);

            // A dark tint at full alpha applied to all four inactive icons so they read as
            // unavailable next to Titles and Emotes.
            var darkGray = ColorUtils.GetColor("#444444", 1);
            _bagsPageSprite.Color = darkGray;
            _playerCardPageSprite.Color = darkGray;
            _gravesPageSprite.Color = darkGray;
            _shieldsPageSprite.Color = darkGray;

            // Active icons go on _gol, inactive ones on the dark-gray _grayLayer.
            _gol.AddChild(_titlesPageSprite);
            _gol.AddChild(_emotesPageSprite);
            _grayLayer.AddChild(_bagsPageSprite);
            _grayLayer.AddChild(_playerCardPageSprite);
            _grayLayer.AddChild(_gravesPageSprite);
            _grayLayer.AddChild(_shieldsPageSprite);
        }

        /// <summary>
        /// Damage closes the menu before the base handling runs.
        /// </summary>
        public override void OnDamage()
        {
            RemoveFromParent();
            base.OnDamage();
        }

        private void ClickTitlesSprite()
        {
            // The page's OnClick is this same handler, so if the page invokes it, another new
            // Titles page is pushed on top, since GoForwardPage always pushes.
            GoForwardPage(CreatePage("Titles", new IxvatecTitlesPage(Size)
            {
                OnClick = ClickTitlesSprite
            }));
        }

        private void ClickEmotesSprite()
        {
            // Same pattern as Titles: invoking the Emotes page's OnClick pushes yet another Emotes
            // page.
            GoForwardPage(CreatePage("Emotes", new EmotesMenu(Size)
            {
                OnClick = ClickEmotesSprite
            }));
        }

        /// <summary>
        /// Wraps the content node in a named Page so it can take part in the PrevNode/NextNode
        /// stack.
        /// </summary>
        private Page CreatePage(string name, Node container)
        {
            var page = new Page();
            page.Name = name;
            page.AddChild(container);
            return page;
        }

        private void GoForwardPage(Page page)
        {
            // Links both ways and hides, rather than removes, the old page so GoBackPage can
            // reveal it unchanged.
            _currentPage.NextNode = page;
            _currentPage.Hidden = true;
            page.PrevNode = _currentPage;
            _currentPage = page;
            AddChild(page);
            _close.Hidden = true;
            _back.Hidden = false;
        }

        private void GoBackPage()
        {
            // Nothing below the main page, so the call is a no-op there.
            if(_currentPage.PrevNode == null)
                return;
            var currentPage = _currentPage;
            _currentPage = _currentPage.PrevNode;
            _currentPage.NextNode = null;
            _currentPage.Hidden = false;
            // The popped page's links are cleared before it is detached, leaving it no reference
            // into the stack.
            currentPage.PrevNode = null;
            currentPage.NextNode = null;
            currentPage.RemoveFromParent();
            // Popping back to the main page restores Close; any deeper page keeps Back, e.g. a
            // second page reached from a third.
            if (_currentPage == _mainPage)
            {
                _close.Hidden = false;
                _back.Hidden = true;
            }
            else
            {
                _close.Hidden = true;
                _back.Hidden = false;
            }
        }

        /// <summary>
        /// Pass-through overrides that add nothing beyond the base behavior.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate (time);
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized (width, height);
        }
    }
}
