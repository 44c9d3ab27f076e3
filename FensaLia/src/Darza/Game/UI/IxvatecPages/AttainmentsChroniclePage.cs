/*
 * Builds a page with a title label near its top-left corner and an info button placed just to the
 * right of it. The constructor sizes the page and attaches to the page a game-object layer that
 * sorts by add order. The title and the button are created only in OnAddToScene. SetupTitle must
 * run before SetupInfoButton, because the button's position reads the title's scaled width.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace FensaLia.Darza.Game.UI.IxvatecPages
{
    public class AttainmentsChroniclePage : Node
    {
        private GameObjectLayer _gol;
        public Action OnClick;
        private Scene _scene;
        private LabelNode _title;
        private LabelNode _unlockedInfo;
        private ItemObject _sprite;
        private Node _mainContainer;
        private LabelNode _fakeChat;

        public AttainmentsChroniclePage(XnaVector2 size) : base()
        {
            Size = size;
            _mainContainer = new();
            _mainContainer.Size = ScaledSize;
            _gol = new();
            _gol.Size = size;
            _mainContainer.AddChild(_gol);
            // The layer stored in _gol from this point on is the one added to the page itself, so
            // the info button created later lands in it.
            _gol = new();
            _gol.SortFunction = SortFunction.AddOrder;
            _gol.Size = size;
            AddChild(_gol);
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            _scene = scene;
            SetupTitle(Size);
            SetupInfoButton(Size);
        }

        private void SetupTitle(XnaVector2 size)
        {
            _title = new LabelNode();
            _title.Font = GameFont.Jaunt;
            // The title scale follows the page height: a page 500 units tall gives 500 * 0.08 =
            // 40.
            _title.ScaleTo(size.Y * 0.08f);

            // The anchor and origin match those of the info button, so both measure from the same
            // corner point.
            _title.ParentAnchor = new XnaVector2(0.02f, 0.975f);
            _title.Origin = new XnaVector2(0, 1);
            _title.Position = new XnaVector3(0, 0, 0);
            _title.Alignment = Alignment.Left;
            _title.Text = "Attainments Chronicle";
            _title.SampleState = SampleStates.Point;
            AddChild(_title);
        }

        private void SetupInfoButton(XnaVector2 size)
        {
            var infoButton = new InfoButton(new AttainmentsChroniclePageObject());
            infoButton.ParentAnchor = new XnaVector2(0.02f, 0.975f);
            infoButton.Origin = new XnaVector2(0, 1);
            // The X offset equals the title's scaled width, so the button starts where the text
            // ends; Y is shifted by four times the title's scale.
            infoButton.Position = new XnaVector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0);
            // A square button whose side is 5% of the page height, e.g. 25 on a 500-unit page.
            infoButton.Size = new XnaVector2(size.Y * 0.05f);
            _gol.AddChild(infoButton);
        }
    }
}
