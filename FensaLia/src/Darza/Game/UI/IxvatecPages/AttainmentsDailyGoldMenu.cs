/*
 * Builds the full-screen daily gold attainments menu: a dimmed backdrop whose root page holds a
 * title, an info button, a new-quests node, the daily gold page and a gold counter, with Close and
 * Back labels drawn above everything. Content lives in a container wrapped in a "Main" page, and
 * pages are chained through PrevNode/NextNode so Back can step down the chain and swap which of
 * Close and Back is visible. Most child nodes are built in OnAddToScene, which also increments the
 * scene's MenuCount, while OnRemoveFromScene decrements it. LateUpdate runs every frame to rescale
 * and place the quests node under the title and to refresh the gold text.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Cyvatro.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.IxvatecPages
{
    public class AttainmentsDailyGoldMenu : SpriteNode
    {
        /// <summary>
        /// Layer that holds the title, the info button and the new-quests node, and that is handed
        /// to the gold display.
        /// </summary>
        private GameObjectLayer _gol;
        /// <summary>
        /// Dark gray layer added after _gol in the same container; it is sized to the menu but gets
        /// no children here.
        /// </summary>
        private GameObjectLayer _grayLayer;

        private LabelNode _close;
        private LabelNode _back;
        private LabelNode _title;

        private NewDailyQuestsNode _newDailyQuests;

        private Scene _scene;

        private FensaLia.Darza.Game.UI.Components.SpriteWithName _spriteToOpenPage;

        private FensaLia.Darza.Game.UI.Components.SpriteWithName _titlesPageSprite;
        private FensaLia.Darza.Game.UI.Components.SpriteWithName _emotesPageSprite;
        private FensaLia.Darza.Game.UI.Components.SpriteWithName _bagsPageSprite;
        private FensaLia.Darza.Game.UI.Components.SpriteWithName _playerCardPageSprite;
        private FensaLia.Darza.Game.UI.Components.SpriteWithName _gravesPageSprite;
        private FensaLia.Darza.Game.UI.Components.SpriteWithName _shieldsPageSprite;

        private Node _mainContainer;
        private Darza.Game.UI.Components.Page _mainPage;
        /// <summary>
        /// Page now on screen; the Back button walks its PrevNode links back to _mainPage.
        /// </summary>
        private Darza.Game.UI.Components.Page _currentPage;
        private DailyGold _dailyGold;
        private GoldDisplay _goldDisplay;

        /// <summary>
        /// Takes the on-screen size and the DailyGold object whose OnClose runs when the menu is
        /// closed. The menu itself is a square sprite tinted black at 70% alpha, so it dims
        /// whatever lies behind it.
        /// </summary>
        public AttainmentsDailyGoldMenu(Vector2 size, DailyGold dailyGold) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = size;
            SampleState = SampleStates.Point;
            Color = Color.Black * 0.7f;
            Touchable = true;
            _dailyGold = dailyGold;
            _mainContainer = new Node();
            // ScaledSize is read after Size is set, so the container matches the menu's scaled
            // area.
            _mainContainer.Size = ScaledSize;

            _gol = new GameObjectLayer();
            _gol.Size = size;
            _mainContainer.AddChild(_gol);

            _grayLayer = new GameObjectLayer();
            _grayLayer.Size = size;
            _grayLayer.Color = Color.DarkGray;
            _mainContainer.AddChild(_grayLayer);

            _mainPage = CreatePage("Main", _mainContainer);
            AddChild(_mainPage);
            // Starting on the main page means GoBackPage does nothing until another page is
            // pushed, since the main page has no PrevNode.
            _currentPage = _mainPage;

            // Sorting by Layer is what makes the Close and Back labels, at Layer 99999, draw over
            // the pages.
            SortFunction = SortFunction.Layer;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            _scene = scene;
            // Order matters: SetupBack reads _close.ScaledSize, SetupInfoButton reads _title's
            // size and scale, and LateUpdate needs the nodes made by SetupExplanation and
            // SetupGoldDisplay.
            SetupClose(Size);
            SetupBack(Size);
            SetupTitle(Size);
            SetupInfoButton(Size);
            SetupExplanation(Size);
            SetupDailyGoldPage(Size);
            SetupGoldDisplay(Size);
            // Counts this menu as open on the scene; OnRemoveFromScene undoes the increment, so
            // the two calls must stay paired.
            scene.MenuCount++;
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            scene.MenuCount--;
        }

        private void SetupDailyGoldPage(Vector2 size)
        {
            // The 'as' cast passes null to the page when the scene is not a GameScene.
            var dailyGoldPage = new Darza.Game.UI.Attainments.AttainmentsDailyGoldPage(size, _scene as Darza.Scenes.GameScene);
            _mainContainer.AddChild(dailyGoldPage);
        }

        private void SetupClose(Vector2 size)
        {
            _close = new LabelNode();
            _close.Font = GameFont.Jaunt;
            _close.ScaleTo(size.Y * 0.05f);
            // With origin (0,1) and the anchor near the top-right corner, the label hangs from its
            // top-left point; the offset set after AddChild moves it left by its own width so its
            // right edge meets the anchor.
            _close.Origin = new Vector2(0f, 1f);
            _close.ParentAnchor = new Vector2(.975f, .95f);
            _close.Touchable = true;
            _close.TouchColorShift = true;
            _close.Text = "Close";
            _close.SampleState = SampleStates.Point;
            _close.Layer = 99999;
            _close.OnTouchEnd = (n, t, c) =>
            {
                // c is checked first so the close only runs when the touch-end flag is true.
                if (!c) return;
                RemoveFromParent();
                // Runs after the menu has left its parent, which also triggers OnRemoveFromScene
                // and its MenuCount decrement.
                _dailyGold.OnClose();
            };
            AddChild(_close);
            _close.Position = new Vector3(-_close.ScaledSize.X, 0f, 0f);
        }

        private void SetupBack(Vector2 size)
        {
            _back = new LabelNode();
            _back.Font = GameFont.Jaunt;
            _back.ScaleTo(size.Y * 0.05f);
            _back.Origin = new Vector2(0f, 1f);
            _back.ParentAnchor = new Vector2(.975f, .95f);
            // Uses the Close label's width, so both labels sit in the same spot and only one of
            // them is shown at a time.
            _back.Position = new Vector3(-_close.ScaledSize.X, 0f, 0f);
            _back.Touchable = true;
            _back.TouchColorShift = true;
            _back.Text = "Back";
            _back.SampleState = SampleStates.Point;
            _back.Layer = 99999;
            _back.OnTouchEnd = (n, t, c) =>
            {
                if (!c) return;
                GoBackPage();
            };
            AddChild(_back);
            // Hidden while the root page is showing; GoForwardPage shows it and GoBackPage hides
            // it again on return to _mainPage.
            _back.Hidden = true;
        }

        private void SetupTitle(Vector2 size)
        {
            _title = new LabelNode();
            _title.Font = GameFont.Jaunt;
            // Title text is scaled to 8% of the menu height, for example 48 units on a
            // 600-unit-tall menu.
            _title.ScaleTo(size.Y * 0.08f);
            _title.ParentAnchor = new Vector2(.02f, .975f);
            _title.Origin = new Vector2(0f, 1f);
            _title.Position = new Vector3(0f, 0f, 0f);
            _title.Alignment = Alignment.Left;
            _title.Color = ColorUtils.GetColor("#ffffff");
            _title.Text = "Daily Attainments";
            _title.SampleState = SampleStates.Point;
            _gol.AddChild(_title);
        }


        private void SetupExplanation(Vector2 size)
        {
            // 99999 is passed in as with the Close and Back layers; this node shares the title's
            // anchor, and LateUpdate moves it below the title each frame.
            _newDailyQuests = new NewDailyQuestsNode(99999);
            _newDailyQuests.ParentAnchor = new Vector2(.02f, .975f);
            _newDailyQuests.Origin = new Vector2(0f, 1f);
            _gol.AddChild(_newDailyQuests);
        }

        private void SetupInfoButton(Vector2 size)
        {
            var infoButton = new InfoButton(new AttainmentsDailyGoldObject());
            infoButton.ParentAnchor = new Vector2(.02f, .975f);
            infoButton.Origin = new Vector2(0f, 1f);
            // Sits just right of the title text, since X is the title's scaled width, and drops by
            // 4 times the title's X scale to line up with the text.
            infoButton.Position = new Vector3(_title.ScaledSize.X, -4f * _title.Scale.X, 0f);
            infoButton.Size = new Vector2(size.Y * 0.05f);
            _gol.AddChild(infoButton);
        }

        private Darza.Game.UI.Components.Page CreatePage(string name, Node container)
        {
            var page = new Darza.Game.UI.Components.Page();
            page.Name = name;
            page.AddChild(container);
            return page;
        }

        /// <summary>
        /// Pushes a page: links it after the current page, hides the current page, attaches the new
        /// one and swaps Close for Back.
        /// </summary>
        private void GoForwardPage(Darza.Game.UI.Components.Page page)
        {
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
            // At the root page there is nothing to pop, so a Back tap does nothing.
            if (_currentPage.PrevNode == null) return;

            var oldPage = _currentPage;
            _currentPage = oldPage.PrevNode;
            _currentPage.NextNode = null;
            _currentPage.Hidden = false;

            // Both links are cleared before the old page is detached, so no reference remains from
            // the shown page to the removed one.
            oldPage.PrevNode = null;
            oldPage.NextNode = null;
            oldPage.RemoveFromParent();

            // Close is shown again only on the root page; any deeper page keeps Back visible.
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
            base.LateUpdate(time);
            var gs = Scene as Darza.Scenes.GameScene;
            // Outside a GameScene the method returns here, so neither the quests node nor the gold
            // text is updated.
            if (gs == null) return;
            var scale = gs.GameUI.GetUIScale(Scene.Size.Y) * 2;
            // Net scale is 1.5 times the UI scale; for a UI scale of 1 the quests node is drawn at
            // 1.5.
            scale *= 0.75f;
            _newDailyQuests.Scale = scale;
            // A negative Y of one title height puts the node directly under the title, which
            // shares its anchor and origin.
            _newDailyQuests.Position = new Vector3(0, -_title.ScaledSize.Y * 1f, 0);

            // "n0" formats the gold with group separators and no decimals in the current culture,
            // for example 12345 as "12,345".
            _goldDisplay.UpdateGold(Game.Objects.Entities.Player.MyGold.ToString("n0"));
        }

        private void SetupGoldDisplay(Vector2 size)
        {
            _goldDisplay = new GoldDisplay(size.Y * 0.05f, _gol);
            // Centered horizontally and placed at 92.5% of the height, just under the top-right
            // labels.
            _goldDisplay.ParentAnchor = new Vector2(.5f, .925f);
            AddChild(_goldDisplay);
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
        }
    }
}
