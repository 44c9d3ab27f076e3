/*
 * Shows one row made of a score shield icon, a "Current Score" label with Player.MyScore in colour
 * markup, and an info button. The children are built only when the node joins a GameScene, and in
 * a fixed order: the label is placed by the shield's scaled width, and the info button by the
 * label's end. Update rewrites the label every frame and then moves the info button and resizes
 * the node, since the label's width changes with the number of digits. Update relies on _label and
 * _info, so it needs the node to have been added to a GameScene.
 */
using JalbeVia.Data.Attainments;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Attainments.TooltipObjects;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace FensaLia.Darza.Game.UI.Attainments {
    public class AttainmentCurrentScoreNode : Node {
        private int _score;
        private ItemObject _shield;
        private LabelNode _label;
        private InfoButton _info;
        /// <summary>
        /// One shared size of 12 drives the shield size, the label scale and the info button size,
        /// so changing it rescales the whole row together.
        /// </summary>
        private float size { get { return 12f; } }
        public AttainmentCurrentScoreNode(int score) {
            _score = score;
        }

        protected override void OnAddToScene(Scene scene) {
            base.OnAddToScene(scene);
            if (!(scene is GameScene gs)) return;

            MakeShieldSprite(gs);
            MakeLabel(gs);
            MakeInfo(gs);
        }

        private void MakeShieldSprite(GameScene gs) {
            _shield = new ItemObject(TextureManager.GetScore());
            _shield.Origin = new Vector2(0f, 0.5f);
            _shield.ParentAnchor = new Vector2(0f, 0.5f);
            _shield.Size = new Vector2(size);

            AddChild(_shield);
        }

        private void MakeLabel(GameScene gs) {
            // X6 formats the hex literal as six upper-case hex digits for the <c#…> colour tag in
            // the label text.
            string color = 0xe8e881.ToString("X6");

            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            _label.ScaleTo(size);
            _label.Origin = new Vector2(0f, 0.5f);
            _label.ParentAnchor = new Vector2(0f, 0.5f);
            _label.Alignment = Alignment.Left;
            // The n0 format adds group separators and drops decimals, e.g. 12345 becomes "12,345"
            // in an en-US culture.
            _label.Text = $"Current Score: <c#{color}>{Player.MyScore:n0}<c/>";
            _label.SampleState = SampleStates.Point;
            _label.ForceGameObjectDraw = true;
            // The label starts 5 units past the shield's right edge.
            _label.Position = new Vector3(_shield.ScaledSize.X + 5f, 0f, 0f);

            AddChild(_label);
            // The shield's Y offset is set after the label exists because it scales with the
            // label's vertical scale (4 × Scale.Y).
            _shield.Position.Y = 4 * _label.Scale.Y;
        }

        private void MakeInfo(GameScene gs) {
            _info = new InfoButton(new ScoreInfo(Player.MyScore, Player.MyScore));
            _info.Origin = new Vector2(0f, 0.5f);
            _info.ParentAnchor = new Vector2(0f, 0.5f);
            _info.Size = new Vector2(size);
            // The button sits at the label's right end, using the same 4 × Scale.Y vertical offset
            // as the shield.
            _info.Position = new Vector3(_label.Position.X + _label.ScaledSize.X, 4f * _label.Scale.Y, 0f);

            AddChild(_info);
        }

        public override void Update(ClientTime time) {
            base.Update(time);
            string color = 0xe8e881.ToString("X6");

            _label.Text = $"Current Score: <c#{color}>{Player.MyScore:n0}<c/>";
            // The node's width runs from its left edge to the info button's right edge, and its
            // height follows the label.
            Size = new Vector2(_info.Position.X + _info.ScaledSize.X, _label.ScaledSize.Y);
            _info.Position = new Vector3(_label.Position.X + _label.ScaledSize.X, 4f * _label.Scale.Y, 0f);
        }

        static Dictionary<int, int> _shieldColor = new() {
            { 0, 0x805b40 },
            { 1, 0x6e4434 },
            { 2, 0xbcbebe },
            { 3, 0xedd126 },
            { 4, 0x8bca7e },
            { 5, 0x6dc7fc },
            { 6, 0xb17dc8 },
            { 7, 0xb03f3f },
            { 8, 0xb03f3f }
        };
    }
}
