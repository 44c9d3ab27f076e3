/*
 * Draws a clickable sprite with a text label above it and invokes OnClick when a tap is released
 * inside it. Hover scaling is the same as on the attainment category icons: 3× the UI scale on
 * hover and 2.25× at rest. The label is built only in OnAddToScene, which needs a GameScene. A
 * colour set before that is stored and applied when the label is created.
 */
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using System;

namespace FensaLia.Darza.Game.UI.Components {

    public class SpriteWithName : ItemObject {
        private GameScene _scene;
        private LabelNode _name;
        private Microsoft.Xna.Framework.Color _nameColor;
        private string _text;

        public Action OnClick;

        public SpriteWithName(Sprite sprite, string text) : base(sprite) {
            Touchable = true;
            _text = text;
        }

        /// <summary>
        /// Works before or after scene add: the colour is always stored, and it is also applied
        /// directly once the label exists.
        /// </summary>
        public void SetTextColor(Microsoft.Xna.Framework.Color color) {
            if (_name != null) _name.Color = color;
            _nameColor = color;
        }

        protected override void OnAddToScene(Scene scene) {
            base.OnAddToScene(scene);
            _scene = (GameScene)scene;

            _name = new LabelNode();
            _name.Font = GameFont.Jaunt;
            // Label scale follows the sprite width at add time, e.g. a width of 40 gives 12.
            _name.ScaleTo(Size.X * 0.3f);
            _name.Origin = new Microsoft.Xna.Framework.Vector2(0.5f, 1f);
            _name.ParentAnchor = new Microsoft.Xna.Framework.Vector2(0.5f, 0f);
            _name.Text = _text;
            _name.ForceGameObjectDraw = true;
            _name.Color = _nameColor;

            AddChild(_name);
        }

        public override void MouseEntered() {
            base.MouseEntered();
            // UI scale × 4 × 0.75 on hover against × 3 × 0.75 on exit; a UI scale of 2 gives 6 and
            // 4.5.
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
            if (!contains) return;
            // Nothing happens if no handler is assigned.
            OnClick?.Invoke();
        }
    }
}
