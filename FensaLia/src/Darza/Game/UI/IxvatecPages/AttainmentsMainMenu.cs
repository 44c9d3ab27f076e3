/*
 * Builds the attainments hub menu: a dimmed full-screen panel whose root page shows a title, an
 * info button and five labelled icons for the Attainments, Shop, Leaderboard, Titles and Chronicle
 * pages. Tapping an icon creates a new sub-page, wraps it in a Page and pushes it with
 * GoForwardPage, which hides the current page and swaps the Close label for Back. GoBackPage pops
 * pages along their PrevNode links until the root page is reached, where Close is shown again. The
 * UI itself is built in OnAddToScene, because the icon scale depends on the GameScene.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Graphics;
using FensaLia.Nodes;
using JalbeVia.Data.Attainments;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.IxvatecPages
{
    public class AttainmentsMainMenu : SpriteNode
    {
        /// <summary>
        /// Layer inside the root page's container that holds the info button and the five page
        /// icons.
        /// </summary>
        private GameObjectLayer _gol;
        private LabelNode _close;
        private LabelNode _back;
        private LabelNode _title;

        private Scene _scene;

        private Darza.Game.UI.Components.SpriteWithName _attainmentShopPageSprite;
        private Darza.Game.UI.Components.SpriteWithName _attainmentLeaderboardPageSprite;
        private Darza.Game.UI.Components.SpriteWithName _attainmentAttainmentsPageSprite;
        private Darza.Game.UI.Components.SpriteWithName _attainmentTitlesPageSprite;
        private Darza.Game.UI.Components.SpriteWithName _attainmentChroniclePageSprite;


        private Node _mainContainer;
        private Darza.Game.UI.Components.Page _mainPage;
        /// <summary>
        /// Top of the page chain; each pushed page links back to the previous one through PrevNode.
        /// </summary>
        private Darza.Game.UI.Components.Page _currentPage;

        public AttainmentsMainMenu(Vector2 size) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = size;
            SampleState = SampleStates.Point;
            // A square UI sprite tinted black at 70% alpha serves as the dimmed backdrop.
            Color = Color.Black * 0.7f;
            Touchable = true;

            _mainContainer = new Node();
            _mainContainer.Size = ScaledSize;

            _gol = new GameObjectLayer();
            _gol.Size = size;

            _mainContainer.AddChild(_gol);

            // Everything in _mainContainer is a child of the root page, so hiding that page also
            // hides the title, info button and icons.
            _mainPage = CreatePage("Main", _mainContainer);
            AddChild(_mainPage);
            _currentPage = _mainPage;

            // Layer sorting lets the Close and Back labels, at Layer 99999, draw above the pages.
            SortFunction = SortFunction.Layer;
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            _scene = scene;
            // SetupBack reads _close's width and SetupInfoButton reads _title's size, so these
            // calls must run in this order.
            SetupClose(Size);
            SetupBack(Size);
            SetupTitle(Size);
            SetupInfoButton(Size);
            SetupPageIcons(Size);
        }

        private void SetupClose(Vector2 size)
        {
            _close = new LabelNode();
            _close.Font = GameFont.Jaunt;
            // Label height is 5% of the menu height.
            _close.ScaleTo(size.Y * 0.05f);
            _close.Origin = new Vector2(0f, 1f);
            _close.ParentAnchor = new Vector2(.975f, .95f);
            _close.Touchable = true;
            _close.TouchColorShift = true;
            _close.Text = "Close";
            _close.SampleState = SampleStates.Point;
            _close.Layer = 99999;
            _close.OnTouchEnd = (n, t, c) =>
            {
                // Only acts when the touch-end flag is true.
                if (!c) return;
                // Detaching the menu closes it. No page state is reset, so the pages stay as they
                // were.
                RemoveFromParent();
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
            // Uses the Close label's width so Back takes the same position; GoForwardPage and
            // GoBackPage keep only one of the two visible.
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
            // Starts hidden because the menu opens on the root page.
            _back.Hidden = true;
        }

        private void SetupTitle(Vector2 size)
        {
            _title = new LabelNode();
            _title.Font = GameFont.Jaunt;
            _title.ScaleTo(size.Y * 0.08f);
            _title.ParentAnchor = new Vector2(.02f, .975f);
            _title.Origin = new Vector2(0f, 1f);
            _title.Position = new Vector3(0f, 0f, 0f);
            _title.Alignment = Alignment.Left;
            _title.Text = "Attainments";
            _title.SampleState = SampleStates.Point;
            // Added to the container rather than the menu, so it disappears together with the root
            // page when a sub-page is pushed.
            _mainContainer.AddChild(_title);
        }

        private void SetupInfoButton(Vector2 size)
        {
            var infoButton = new InfoButton(new AttainmentsMainMenuObject());
            infoButton.ParentAnchor = new Vector2(.02f, .975f);
            infoButton.Origin = new Vector2(0f, 1f);
            // Placed right after the title text and shifted down by 4 times the title's X scale.
            infoButton.Position = new Vector3(_title.ScaledSize.X, -4f * _title.Scale.X, 0f);
            infoButton.Size = new Vector2(size.Y * 0.05f);
            _gol.AddChild(infoButton);
        }

        private void SetupPageIcons(Vector2 size)
        {
            var gs = _scene as Darza.Scenes.GameScene;
            // Outside a GameScene no icons are created and the root page shows only the title and
            // info button.
            if (gs == null) return;
            // Icons are drawn at three times the UI scale over a 40-unit base size, for example
            // 120 units across at a UI scale of 1.
            var scale = gs.GameUI.GetUIScale(gs.Size.Y) * 3;

            _attainmentAttainmentsPageSprite = new Darza.Game.UI.Components.SpriteWithName(TextureManager.GetSprite("Glory"), "Attainments")
            {
                Size = new Vector2(40f),
                Scale = scale,
            };

            _attainmentShopPageSprite = new Darza.Game.UI.Components.SpriteWithName(TextureManager.GetSprite("Pendant of Abraxas"), "Shop")
            {
                Size = new Vector2(40f),
                Scale = scale,
            };

            _attainmentLeaderboardPageSprite = new Darza.Game.UI.Components.SpriteWithName(TextureManager.GetSprite("Mock Card"), "Leaderboard")
            {
                Size = new Vector2(40f),
                Scale = scale,
            };

            _attainmentTitlesPageSprite = new Darza.Game.UI.Components.SpriteWithName(TextureManager.GetSprite("Mock Title"), "Titles")
            {
                Size = new Vector2(40f),
                Scale = scale,
            };

            _attainmentChroniclePageSprite = new Darza.Game.UI.Components.SpriteWithName(TextureManager.GetSprite("Mage Bookshelf"), "Chronicle")
            {
                Size = new Vector2(40f),
                Scale = scale,
            };

            _attainmentAttainmentsPageSprite.Origin = new Vector2(.1f, .5f);
            // Each icon's origin X equals its anchor X (0.1, 0.3, 0.5, 0.7, 0.9), which spreads
            // the five icons across the width while keeping the outer ones inside the edges. With
            // origin Y of 0.5 and anchor Y of 0.5, all of them are centered vertically.
            _attainmentAttainmentsPageSprite.ParentAnchor = new Vector2(.1f, .5f);
            _attainmentAttainmentsPageSprite.OnClick = ClickAttainmentsSprite;
            _attainmentAttainmentsPageSprite.SetTextColor(Color.White);

            _attainmentShopPageSprite.Origin = new Vector2(.3f, .5f);
            _attainmentShopPageSprite.ParentAnchor = new Vector2(.3f, .5f);
            _attainmentShopPageSprite.OnClick = ClickShopSprite;
            _attainmentShopPageSprite.SetTextColor(Color.White);

            _attainmentLeaderboardPageSprite.Origin = new Vector2(.5f, .5f);
            _attainmentLeaderboardPageSprite.ParentAnchor = new Vector2(.5f, .5f);
            _attainmentLeaderboardPageSprite.OnClick = ClickLeaderboardSprite;
            _attainmentLeaderboardPageSprite.SetTextColor(Color.White);

            _attainmentTitlesPageSprite.Origin = new Vector2(.7f, .5f);
            _attainmentTitlesPageSprite.ParentAnchor = new Vector2(.7f, .5f);
            _attainmentTitlesPageSprite.OnClick = ClickTitlesSprite;
            _attainmentTitlesPageSprite.SetTextColor(Color.White);

            _attainmentChroniclePageSprite.Origin = new Vector2(.9f, .5f);
            _attainmentChroniclePageSprite.ParentAnchor = new Vector2(.9f, .5f);
            _attainmentChroniclePageSprite.OnClick = ClickChronicleSprite;
            _attainmentChroniclePageSprite.SetTextColor(Color.White);

            _gol.AddChild(_attainmentAttainmentsPageSprite);
            _gol.AddChild(_attainmentShopPageSprite);
            _gol.AddChild(_attainmentLeaderboardPageSprite);
            _gol.AddChild(_attainmentTitlesPageSprite);
            _gol.AddChild(_attainmentChroniclePageSprite);
        }

        private void ClickAttainmentsSprite()
        {
            // Creates a fresh page each time, and the page's OnClick points back to this same
            // handler. The Attainments page opens on the Chapter01 category.
            GoForwardPage(CreatePage("Attainments", new AttainmentsMenu(Size, AttainmentCategory.Chapter01) { OnClick = ClickAttainmentsSprite }));
        }

        private void ClickShopSprite()
        {
            GoForwardPage(CreatePage("Shop", new IxvatecPages.AttainmentsShopPage(Size) { OnClick = ClickShopSprite }));
        }

        private void ClickLeaderboardSprite()
        {
            GoForwardPage(CreatePage("Leaderboard", new IxvatecPages.AttainmentsLeaderboardPage(Size) { OnClick = ClickLeaderboardSprite }));
        }

        private void ClickTitlesSprite()
        {
            GoForwardPage(CreatePage("Titles", new AttainmentsTitlesPage(Size) { OnClick = ClickTitlesSprite }));
        }

        private void ClickChronicleSprite()
        {
            GoForwardPage(CreatePage("Chronicle", new IxvatecPages.AttainmentsChroniclePage(Size) { OnClick = ClickChronicleSprite }));
        }

        /// <summary>
        /// Wraps a content node in a named Page so it can be linked into the back chain.
        /// </summary>
        private Darza.Game.UI.Components.Page CreatePage(string name, Node container)
        {
            var page = new Darza.Game.UI.Components.Page();
            page.Name = name;
            page.AddChild(container);
            return page;
        }
        /// <summary>
        /// Links the new page after the current one, hides the current page, adds the new one as a
        /// child of the menu and swaps Close for Back.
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
            // The root page has no PrevNode, so Back does nothing there.
            if (_currentPage.PrevNode == null) return;

            var oldPage = _currentPage;
            _currentPage = oldPage.PrevNode;
            _currentPage.NextNode = null;
            _currentPage.Hidden = false;

            // Clears both links of the page being popped before it is detached.
            oldPage.PrevNode = null;
            oldPage.NextNode = null;
            oldPage.RemoveFromParent();

            // Close comes back only on the root page, and deeper pages keep Back.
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
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
        }
    }
}
