/*
 * Builds the attainments shop page, which AttainmentsMainMenu pushes as a sub-page. At this point
 * it only shows a title and an info button, both made in OnAddToScene. The title is attached to
 * the page itself, and the info button goes onto a layer that draws its children in add order.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Attainments;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Graphics;
using FensaLia.Nodes;
using JalbeVia.Data.Attainments;
using FensaLia.Data;
using FensaLia.Darza.Scenes;
using FensaLia.Darza.Game.Objects.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.IxvatecPages
{
    public class AttainmentsShopPage : Node
    {
        private GameObjectLayer _gol;

        /// <summary>
        /// Public callback; the main menu sets it to its own shop handler when it creates this
        /// page.
        /// </summary>
        public Action OnClick;

        private Scene _scene;

        private LabelNode _title;
        private LabelNode _unlockedInfo;

        private ItemObject _sprite;
        private Node _mainContainer;

        private LabelNode _fakeChat;

        public AttainmentsShopPage(Vector2 size)
        {
            Size = size;
            _mainContainer = new Node();
            _mainContainer.Size = ScaledSize;

            // This first layer stays inside _mainContainer; _gol is then pointed at a second layer
            // that is attached directly to this page.
            _gol = new GameObjectLayer();
            _gol.Size = size;
            _mainContainer.AddChild(_gol);

            _gol = new GameObjectLayer();
            // AddOrder sorting draws this layer's children in the order they are added.
            _gol.SortFunction = SortFunction.AddOrder;
            _gol.Size = size;
            AddChild(_gol);
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            _scene = scene;
            // The title must exist before SetupInfoButton, which places the button from the
            // title's scaled width and scale.
            SetupTitle(Size);
            SetupInfoButton(Size);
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
            _title.Text = "Attainments Shop";
            _title.SampleState = SampleStates.Point;
            AddChild(_title);
        }

        private void SetupInfoButton(Vector2 size)
        {
            var infoButton = new InfoButton(new AttainmentsShopPageObject());
            infoButton.ParentAnchor = new Vector2(.02f, .975f);
            infoButton.Origin = new Vector2(0f, 1f);
            // Placed just right of the title text and lowered by 4 times the title's X scale.
            infoButton.Position = new Vector3(_title.ScaledSize.X, -4f * _title.Scale.X, 0f);
            infoButton.Size = new Vector2(size.Y * 0.05f);
            _gol.AddChild(infoButton);
        }
    }
}
