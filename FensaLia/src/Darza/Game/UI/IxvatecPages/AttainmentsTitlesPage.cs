/*
 * Builds a page node that, once attached to a scene, shows a left-aligned "Attainments Titles"
 * heading near the top-left with an info button just after it, the button carrying an
 * AttainmentsTitlesPageObject tooltip. Nothing visible is created in the constructor: layout waits
 * for OnAddToScene, where SetupTitle must run before SetupInfoButton because the button's offset
 * is computed from the finished title's scaled width and scale.
 */
using System;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Game.Objects;
using Microsoft.Xna.Framework;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.UI.IxvatecPages
{
    public class AttainmentsTitlesPage : Node
    {
        private GameObjectLayer _gol;
        public Action OnClick;
        private Scene _scene;

        private LabelNode _title;
        private LabelNode _unlockedInfo;
        private ItemObject _sprite;
        private Node _mainContainer;
        private LabelNode _fakeChat;

        public AttainmentsTitlesPage(Vector2 size)
        {
            Size = size;

            _gol = new GameObjectLayer();
            _gol.Size = size;
            AddChild(_gol);

            _gol = new GameObjectLayer();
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

        private void SetupTitle(Vector2 size)
        {
            _title = new LabelNode();
            _title.Font = Graphics.GameFont.Jaunt;
            // Title size follows page height: 8% of it, so a page 600 units high gets a 48-unit
            // heading.
            _title.ScaleTo(size.Y * 0.08f);
            _title.ParentAnchor = new Vector2(0.02f, 0.975f);
            _title.Origin = new Vector2(0, 1);
            _title.Position = new Vector3(0, 0, 0);
            _title.Alignment = Alignment.Left;
            _title.Text = $"Attainments Titles";
            _title.SampleState = Graphics.SampleStates.Point;
            AddChild(_title);
        }


        private void SetupInfoButton(Vector2 size)
        {
            var invItInfo = new InfoButton(new AttainmentsTitlesPageObject());
            invItInfo.ParentAnchor = new Vector2(0.02f, 0.975f);
            invItInfo.Origin = new Vector2(0, 1);
            // X equal to the title's scaled width puts the button right after the heading text; Y
            // drops by four times the title's X scale, e.g. a scale of 2 lowers it by 8 units.
            invItInfo.Position = new Vector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0);
            invItInfo.Size = new Vector2(size.Y * 0.05f);
            _gol.AddChild(invItInfo);
        }
    }
}
