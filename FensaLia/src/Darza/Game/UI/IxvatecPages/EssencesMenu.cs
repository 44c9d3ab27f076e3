/*
 * Shows a dimmed overlay menu whose main page carries an "Essences" heading, an info button and
 * two icons that open Collect and Exchange sub-pages. The constructor builds the main page and
 * makes it current. The other widgets are created in OnAddToScene, which also raises the scene's
 * MenuCount, lowered again in OnRemoveFromScene. Pages form a stack linked through PrevNode and
 * NextNode: GoForwardPage hides the current page and pushes a new one, and GoBackPage pops and
 * detaches it. Close and Back share one spot and swap visibility, so Close shows only on the main
 * page.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.UI.IxvatecPages
{
    public class EssencesMenu : SpriteNode
    {
        private Objects.GameObjectLayer _gol;
        private Objects.GameObjectLayer _grayLayer;

        private LabelNode _close;
        private LabelNode _back;
        private LabelNode _title;
        private Scene _scene;

        private SpriteWithName _spriteToOpenPage;
        private SpriteWithName _essenceCollectPageSprite;
        private SpriteWithName _essenceExchangePageSprite;
        private Node _mainContainer;
        private Page _mainPage;

        /// <summary>
        /// Top of the page stack; starts as _mainPage, whose PrevNode stays null and so marks the
        /// bottom.
        /// </summary>
        private Page _currentPage;

        public EssencesMenu(Vector2 size)
            : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = size;
            SampleState = SampleStates.Point;
            // Multiplying a Color by 0.7 scales all four channels, giving a 70%-opaque black
            // backdrop.
            Color = Color.Black * 0.7f;
            Touchable = true;
            _mainContainer = new Node();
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
            // Children are ordered by Layer, so the 99999 given to Close and Back, not add order,
            // decides their place against pages that GoForwardPage adds later.
            SortFunction = SortFunction.Layer;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            _scene = scene;

            // Order matters: SetupBack reads _close.ScaledSize and SetupInfoButton reads _title,
            // so each must follow the setup it depends on.
            SetupClose(Size);
            SetupBack(Size);
            SetupTitle(Size);
            SetupInfoButton(Size);
            SetupPageIcons(Size);

            // Paired with the decrement in OnRemoveFromScene; both must stay so MenuCount returns
            // to its prior value when the menu leaves.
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
                // Acts only when the callback's third argument is true; otherwise the touch end is
                // ignored.
                if (!c) return;

                RemoveFromParent();
            };
            AddChild(_close);

            // Set after AddChild and Text so ScaledSize reflects the text width; with Origin
            // (0,1), shifting left by that width puts the label's right edge on the 97.5% anchor,
            // e.g. a 120-wide label starts 120 units left of it.
            _close.Position = new Vector3(-_close.ScaledSize.X, 0, 0);
        }

        private void SetupBack(Vector2 size)
        {
            _back = new LabelNode();
            _back.Font = Graphics.GameFont.Jaunt;
            _back.ScaleTo(size.Y * 0.05f);
            _back.Origin = new Vector2(0, 1);
            _back.ParentAnchor = new Vector2(0.975f, 0.95f);
            // Reuses Close's width, so Back sits on exactly the same spot and the two swap
            // visibility rather than sit side by side.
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
            _title.Text = $"Essences";
            _title.SampleState = Graphics.SampleStates.Point;
            _mainContainer.AddChild(_title);
        }


        private void SetupInfoButton(Vector2 size)
        {
            var invItInfo = new InfoButton(new Darza.Game.UI.Desktop.Tooltips.DesktopEssencesMenuObject());
            invItInfo.ParentAnchor = new Vector2(0.02f, 0.975f);
            invItInfo.Origin = new Vector2(0, 1);
            invItInfo.Position = new Vector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0);
            invItInfo.Size = new Vector2(size.Y * 0.05f);
            _gol.AddChild(invItInfo);
        }

        private void SetupPageIcons(Vector2 size)
        {
            // The icons need GameScene's UI scale; in any other scene the main page gets no icons.
            if (!(_scene is Darza.Scenes.GameScene gameScene))
                return;
       

            // Three times the game UI scale for the scene height, e.g. a UI scale of 0.5 draws the
            // 40-unit icons at 1.5x.
            var iconScale = gameScene.GameUI.GetUIScale(gameScene.Size.Y) * 3;


            _essenceCollectPageSprite = new SpriteWithName(TextureManager.GetSprite("Mock Essence"), "Collect")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };

            _essenceExchangePageSprite = new SpriteWithName(TextureManager.GetSprite("Mock Item"), "Exchange")
            {
                Size = new Vector2(40),
                Scale = iconScale
            };

            // With Origin equal to ParentAnchor, the icon's own 40% point lands at 40% of the menu
            // width, keeping it inside the edges.
            _essenceCollectPageSprite.Origin = new Vector2(.4f, .5f);
            _essenceCollectPageSprite.ParentAnchor = new Vector2(.4f, .5f);
            _essenceCollectPageSprite.OnClick = ClickCollectSprite;
            _essenceCollectPageSprite.SetTextColor(Color.White);

            _essenceExchangePageSprite.Origin = new Vector2(.6f, .5f);
            _essenceExchangePageSprite.ParentAnchor = new Vector2(.6f, .5f);
            _essenceExchangePageSprite.OnClick = ClickExchangeSprite;
            _essenceExchangePageSprite.SetTextColor(Color.White);


            _gol.AddChild(_essenceCollectPageSprite);
            _gol.AddChild(_essenceExchangePageSprite);

        }

        private void ClickCollectSprite()
        {
            // Each click builds a fresh page; nothing is cached, so going back and reopening
            // constructs it again.
            GoForwardPage(CreatePage("Collect", new IxvatecEssenceCollectPage(Size) {}));
        }

        private void ClickExchangeSprite()
        {
            // Hands the Exchange page a reference to this menu, through which the public
            // GoBackPage can be reached.
            GoForwardPage(CreatePage("Exchange", new IxvatecEssenceExchangePage(Size) { Menu = this }));
        }

        private Page CreatePage(string name, Node container)
        {
            var page = new Page();
            page.Name = name;
            page.AddChild(container);
            return page;
        }

        private void GoForwardPage(Page page)
        {
            // Links both ways before pushing so GoBackPage can find the previous page; the old
            // page is only hidden, not removed, so it keeps its state.
            _currentPage.NextNode = page;
            _currentPage.Hidden = true;
            page.PrevNode = _currentPage;
            _currentPage = page;
            AddChild(page);
            _close.Hidden = true;
            _back.Hidden = false;
        }

        public void GoBackPage()
        {
            // On the main page there is nothing to pop, so Back does nothing.
            if(_currentPage.PrevNode == null)
                return;
            var currentPage = _currentPage;
            _currentPage = _currentPage.PrevNode;
            _currentPage.NextNode = null;
            _currentPage.Hidden = false;
            currentPage.PrevNode = null;
            currentPage.NextNode = null;
            currentPage.RemoveFromParent();
            // Re-selects the button: Close on the main page, Back on any deeper page, e.g. popping
            // from a third page to a second keeps Back.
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
