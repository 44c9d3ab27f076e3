/*
 * Draws a clickable attainment category icon with a name label above it, and reports completed
 * taps to whoever assigned CategoryClicked. The icon texture comes from the category at
 * construction. The label is built only in OnAddToScene, because its scale depends on the node's
 * size at that point. The hover handlers use the GameScene stored there, so the node must be added
 * to a GameScene first; any other scene type makes the cast throw.
 */
using JalbeVia.Tools;
using JalbeVia.Data.Attainments;
using JalbeVia.Structures;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Darza.Game.Objects;

namespace FensaLia.Darza.Game.UI.Attainments {
    public class AttainmentCategoryNode : ItemObject {
        public AttainmentCategory Category;
        public OnCategorySelected CategoryClicked;
        private GameScene _scene;
        private LabelNode _name;

        public AttainmentCategoryNode(AttainmentCategory category) : base(TextureManager.GetAttainmentCategory(category)) {
            Category = category;
            Touchable = true;
        }

        protected override void OnAddToScene(Scene scene) {
            base.OnAddToScene(scene);
            _scene = (GameScene)scene;

            _name = new LabelNode();
            _name.ForceGameObjectDraw = true;
            _name.Font = GameFont.Jaunt;
            // Label scale follows the icon width at add time, e.g. a width of 40 gives a label
            // scale of 12.
            _name.ScaleTo(Size.X * 0.3f);
            _name.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            _name.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 0f);
            _name.Text = Category.GetDeclaredName();
            _name.ForceGameObjectDraw = true;

            AddChild(_name);
        }

        public override void MouseEntered() {
            base.MouseEntered();
            // The hover target is UI scale × 4 × 0.75, i.e. 3× the UI scale, against 2.25× on
            // exit; a UI scale of 2 gives 6 on hover and 4.5 at rest. Only the X component feeds
            // the uniform ScaleTo.
            var scale = _scene.GameUI.GetUIScale(_scene.Size.Y) * 4;

            scale *= 0.75f;

            RunAction(NodeAction.ScaleTo(scale.X, StepModifier.EaseOutCubic, 0.2f));
        }

        public override void MouseExited() {
            base.MouseExited();
            var scale = _scene.GameUI.GetUIScale(_scene.Size.Y) * 3;

            scale *= 0.75f;

            RunAction(NodeAction.ScaleTo(scale.X, 0.2f));
        }

        public override void TouchEnded(Microsoft.Xna.Framework.Input.Touch.TouchLocation touch, bool contains) {
            base.TouchEnded(touch, contains);
            // A release outside the node's bounds counts as a cancelled tap and raises no event.
            if (!contains) return;
            CategoryClicked?.Invoke(Category, _scene);
        }

        /// <summary>
        /// Passes the scene along so handlers can open UI in it without holding their own
        /// reference.
        /// </summary>
        public delegate void OnCategorySelected(AttainmentCategory category, GameScene gs);
    }
}
