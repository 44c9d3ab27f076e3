/*
 * Builds a full-screen store menu. A dimmed backdrop holds a main page with the title, an info
 * button, a keys node and a paged conveyor of package offers with arrow buttons, plus Close, Back
 * and a platinum balance label. The constructor creates the container and layers; the interactive
 * parts are built in OnAddToScene, which also increments the scene's MenuCount, and removal
 * decrements it. Pressing the keys node or a package pushes a new Page. Pages form a chain through
 * PrevNode and NextNode, only the newest is visible, and Back pops one. The balance label is
 * refreshed every LateUpdate.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Game.UI.Menus.Packages;
using FensaLia.Darza.Game.UI.Menus.GamePackages;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Darza.Game.UI
{
    public class PlatinosStoreMenu : SpriteNode
    {
        #region Fields

        /// <summary>
        /// _gol and _textLayer are handed to the keys node, and _gol also draws the title. All
        /// three layers are children of _mainContainer.
        /// </summary>
        Objects.GameObjectLayer _gol, _grayLayer, _textLayer;
        LabelNode _close, _back, _title;
        Scene _scene;
        SpriteWithName _spriteToOpenPage, _titlesPageSprite, _emotesPageSprite,
            _bagsPageSprite, _playerCardPageSprite, _gravesPageSprite, _shieldsPageSprite;

        List<OldPackageNode> packages;
        PackageItems currentPackageItems;
        BuyPlatinumDisplay _buyPlatinumLabel;
        Node _mainContainer;
        /// <summary>
        /// _currentPage is the last page in the chain that starts at _mainPage, and it is the only
        /// one shown.
        /// </summary>
        Page _mainPage,
             _currentPage;

        Package.ConveyorNode _conveyor;
        ClickableButton _leftArrow, _rightArrow;

        #endregion

        #region Constructor

        public PlatinosStoreMenu(Vector2 size) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = size;
            SampleState = SampleStates.Point;
            // A black square at 70% opacity dims whatever lies behind the menu.
            Color = Color.Black * 0.7f;
            Touchable = true;

            // Create Main Container Node
            _mainContainer = new Node();
            // Size is assigned first, so ScaledSize already reflects it here.
            _mainContainer.Size = ScaledSize;

            // Create Game Object Layer on Main Container Node
            _gol = new Objects.GameObjectLayer();
            _gol.Size = size;
            _mainContainer.AddChild(_gol);

            // Create Text Object Layer on Main Container Node
            _textLayer = new Objects.GameObjectLayer();
            _textLayer.Size = size;
            _mainContainer.AddChild(_textLayer);

            // Create Gray Layer on Main Container Node
            _grayLayer = new Objects.GameObjectLayer();
            _grayLayer.Size = size;
            _grayLayer.Color = Color.DarkGray;
            _mainContainer.AddChild(_grayLayer);

            _mainPage = CreatePage("Main", _mainContainer);
            AddChild(_mainPage);
            _currentPage = _mainPage;


            SortFunction = SortFunction.Layer;

            // Create Buy Platinum Label
            _buyPlatinumLabel = new BuyPlatinumDisplay(size.Y * .055f);
            _buyPlatinumLabel.ParentAnchor = new Vector2(0.02f, 0.905f);
            _buyPlatinumLabel.Origin = new Vector2(0f, 1f);
            _buyPlatinumLabel.Position = new Vector3(0f, 0f, 0f);
            // Plain ToString here; LateUpdate switches to the grouped n0 format from the first
            // frame.
            _buyPlatinumLabel.UpdateDisplay(Player.MyPlatinum.ToString());
            AddChild(_buyPlatinumLabel);

        }

        #endregion

        #region Node Methods

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            _scene = scene;

            // Set Up Close Button
            SetupClose(Size);

            // Set Up Back Button
            SetupBack(Size);

            // Set Up Title
            SetupTitle(Size);

            // Set Up Info Button
            SetupInfoButton(Size);

            // Set Up Keys
            SetupKeys(Size);

            // Set Up Conveyor
            SetupConveyor(Size);
            // Arrows must exist before SetupPackages, which hides them at the conveyor's ends.
            // Likewise, SetupClose runs before SetupBack and SetupTitle before SetupInfoButton,
            // because each reads the earlier control's size.
            SetupArrows(Size);

            // Set Up Packages
            SetupPackages(Size);


            scene.MenuCount++;
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            scene.MenuCount--;
        }

        /// <summary> Sets up close button which closes the Menu. </summary>
        void SetupClose(Vector2 size)
        {
            // Close Button
            _close = new LabelNode();
            _close.Font = GameFont.Jaunt;
            _close.ScaleTo(size.Y * .05f);
            _close.Origin = new Vector2(0f, 1f);
            _close.ParentAnchor = new Vector2(0.975f, 0.95f);
            _close.Touchable = true;
            _close.TouchColorShift = true;
            _close.Text = "Close";
            _close.SampleState = SampleStates.Point;
            _close.Layer = 99999;

            // Close menu when touched.
            _close.OnTouchEnd = (n, t, c) =>
            {
                // c is false when the touch ends outside the label, so sliding off it cancels the
                // close.
                if (!c)
                    return;
                // Close menu
                this.RemoveFromParent();
            };
            AddChild(_close);
            // With origin x at 0, shifting left by its own width puts the label's right edge on
            // the 97.5% anchor. This needs the text set first.
            _close.Position = new Vector3(-_close.ScaledSize.X, 0, 0);
        }

        /// <summary> Sets up back button which goes back to the previous page. </summary>
        void SetupBack(Vector2 size)
        {
            _back = new LabelNode();
            _back.Font = GameFont.Jaunt;
            _back.ScaleTo(size.Y * .05f);
            _back.Origin = new Vector2(0f, 1f);
            _back.ParentAnchor = new Vector2(0.975f, 0.95f);
            // Back reuses Close's anchor and offset, so the two labels occupy the same spot and
            // only one is shown at a time.
            _back.Position = new Vector3(-_close.ScaledSize.X, 0, 0);
            _back.Touchable = true;
            _back.TouchColorShift = true;
            _back.Text = "Back";
            _back.SampleState = SampleStates.Point;
            _back.Layer = 99999;

            // Go back a page when touched.
            _back.OnTouchEnd = (n, t, c) =>
            {
                if (!c)
                    return;
                GoBackPage();
            };
            AddChild(_back);
            // Back stays hidden until a page is pushed, since the main page has nothing to go back
            // to.
            _back.Hidden = true;
        }

        /// <summary> Sets up title label. </summary>
        void SetupTitle(Vector2 size)
        {
            _title = new LabelNode();
            _title.Font = GameFont.Jaunt;
            _title.Color = ColorUtils.GetColor("#91afcf");
            _title.ScaleTo(size.Y * .08f);
            _title.ParentAnchor = new Vector2(0.02f, 0.975f);
            _title.Origin = new Vector2(0f, 1f);
            _title.Position = new Vector3(0f, 0f, 0f);
            _title.Alignment = Alignment.Left;
            _title.Text = "Platino's Store";
            _title.SampleState = SampleStates.Point;
            _title.ForceGameObjectDraw = true;
            _mainContainer.AddChild(_title);
            _gol.AddDrawOnly(_title);
        }

        /// <summary> Sets up info button. </summary>
        void SetupInfoButton(Vector2 size)
        {
            InfoButton _info = new InfoButton(new PlatinosStoreObject());
            _info.ParentAnchor = new Vector2(0.02f, 0.975f);
            _info.Origin = new Vector2(0f, 1f);
            // Shares the title's anchor and origin and is shifted by the title's width, so it sits
            // just right of the title text.
            _info.Position = new Vector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0f);
            _info.Size = new Vector2(size.Y * 0.05f);

            _gol.AddChild(_info);
        }

        /// <summary> Sets up keys. </summary>
        void SetupKeys(Vector2 size)
        {
            // Root Node
            Package.RandomKeysNode _keysAmount = new Package.RandomKeysNode(size.Y * .05f, _gol, _textLayer);
            _keysAmount.ParentAnchor = new Vector2(0.5f, 0.975f);
            _keysAmount.Origin = new Vector2(0.5f, 1f);
            _keysAmount.OnTouchEnd = (n, t, c) =>
            {
                if (!c)
                    return;
                ClickKeys();
            };


            _mainContainer.AddChild(_keysAmount);
        }

        /// <summary> Sets up the conveyor. </summary>
        void SetupConveyor(Vector2 size)
        {
            // Conveyor
            _conveyor = new Package.ConveyorNode(size);
            _mainContainer.AddChild(_conveyor);
        }

        /// <summary> Sets up the packages. </summary>
        void SetupPackages(Vector2 size)
        {
            // OrderBy on a bool puts false first, so unpurchased packages lead, and each group is
            // ordered by ParseIndex. Purchased A at index 0 and unpurchased B at 2 and C at 1 come
            // out as C, B, A.
            foreach (JalbeVia.Data.PackageProduct package in Player.Packages.OrderBy(package => Player.PurchasedPackages.Contains(package.Id)).ThenBy(package => package.ParseIndex))
            {
                {
                    // Create package node
                    Package.PackageNode packageNode = new Package.PackageNode(package);
                    packageNode.ScaleAspectHeight(size.Y * .5f);
                    // GrowScale keeps the scale reached after fitting the node to half the menu
                    // height.
                    packageNode.GrowScale = packageNode.Scale.X;

                    packageNode.OnClick = ClickProduct;
                    // Gives the node ClickProduct as its click handler and a reference back to
                    // this menu.
                    packageNode.PlatinosStoreMenu = this;

                    // If package has been purchased already, set purchased. (Mostly used for consumables.)
                    if (Player.PurchasedPackages.Contains(package.Id))
                        packageNode.SetPurchased();

                    // Add Package to conveyor
                    _conveyor.AddNode(packageNode);
                }
            }

            // Reposition the nodes within the conveyor
            _conveyor.RepositionNodes();

            // Hide arrows at the ends
            if (_conveyor.FirstPage)
            {
                // The two checks are independent, so a conveyor that is on its first and last page
                // at once hides both arrows.
                _leftArrow.Hidden = true;
            }
            if (_conveyor.LastPage)
            {
                _rightArrow.Hidden = true;
            }
        }

        /// <summary> Sets up arrows. </summary>
        void SetupArrows(Vector2 size)
        {
            /* Left Arrow */
            _leftArrow = new ClickableButton(TextureManager.GetLeftArrow(false), TextureManager.GetLeftArrow(true), "Previous Page");
            _leftArrow.Scale = new Vector3(3);
            _leftArrow.Origin = new Vector2(0f, .5f);
            _leftArrow.ParentAnchor = new Vector2(0.1f, 0.5f);
            _leftArrow.ScaleAspectHeight(size.Y * 0.075f);
            _leftArrow.OnTouchEnd = LeftArrowClick;

            _mainContainer.AddChild(_leftArrow);

            /* Right Arrow */
            _rightArrow = new ClickableButton(TextureManager.GetRightArrow(false), TextureManager.GetRightArrow(true), "Next Page");
            _rightArrow.Scale = new Vector3(3);
            _rightArrow.Origin = new Vector2(1f, 0.5f);
            _rightArrow.ParentAnchor = new Vector2(.9f, 0.5f);
            _rightArrow.ScaleAspectHeight(size.Y * 0.075f);
            _rightArrow.OnTouchEnd = RightArrowClick;

            _mainContainer.AddChild(_rightArrow);
        }

        /// <summary> Left Arrow Click.</summary>
        void LeftArrowClick(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            // Go back a page of the conveyor
            _conveyor.PreviousPage();

            // Moving back always leaves a later page, so the right arrow is shown again; the left
            // arrow hides only on reaching the first page.
            if (_conveyor.FirstPage)
            {
                _leftArrow.Hidden = true;
            }
            _rightArrow.Hidden = false;

        }

        /// <summary> Right Arrow Click.</summary>
        void RightArrowClick(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            _conveyor.NextPage();

            if (_conveyor.LastPage)
            {
                _rightArrow.Hidden = true;
            }
            _leftArrow.Hidden = false;
        }

        /// <summary> Creates a Page with the given name. </summary>
        Page CreatePage(string name, Node container)
        {
            // The page wraps the given node. Callers add the page to the menu themselves, as the
            // constructor does for _mainPage.
            Page _page = new Page { Name = name };
            _page.AddChild(container);

            return _page;
        }

        /// <summary> Moves onto the next new page.</summary>
        void GoForwardPage(Page page)
        {
            // The old page stays attached but hidden, so going back restores it as it was; the new
            // page is added to the menu last.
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
            // On the main page PrevNode is null, so Back does nothing there.
            if (_currentPage.PrevNode == null)
                return;
            Page _oldPage = _currentPage;
            _currentPage = _oldPage.PrevNode;
            _currentPage.NextNode = null;
            _currentPage.Hidden = false;
            _oldPage.PrevNode = null;
            _oldPage.NextNode = null;
            // Links are cleared on both sides before the popped page is detached, so the chain
            // keeps no reference to it.
            _oldPage.RemoveFromParent();

            // Close returns only on the main page; any deeper page keeps Back showing.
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

        /// <summary> Clicking Keys Package. </summary>
        void ClickKeys()
        {
            // Create Keys Page that will contain what happens when the Keys package gets pressed
            Package.KeysPage _keysPage = new Package.KeysPage(Size);
            // Each click builds a fresh page sized to the whole menu.
            Page _page = CreatePage("Keys", _keysPage);
            GoForwardPage(_page);
        }

        /// <summary> Clicking a Product. </summary>
        void ClickProduct(JalbeVia.Data.PackageProduct product, Package.PackageNode packageNode)
        {
            // Create Package Page that will contain what happens when the Product gets pressed
            Package.PackagesPage _packagesPage = new Package.PackagesPage(Size, product, packageNode);
            Page _page = CreatePage("Package", _packagesPage);
            GoForwardPage(_page);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // n0 adds group separators and drops decimals; for example, 12345 shows as 12,345
            // under an English culture.
            _buyPlatinumLabel?.UpdateDisplay(Player.MyPlatinum.ToString("n0"));
        }

        #endregion

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
        }
    }
}
