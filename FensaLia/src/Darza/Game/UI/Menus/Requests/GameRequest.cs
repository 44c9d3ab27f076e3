/*
 * A timed two-choice popup that subclasses fill in with their own accept and cancel actions and
 * button text. The constructor splits the given size into a body with two text lines and two
 * touchable boxes, each half as wide as the popup. A touch that ends inside a box runs the
 * matching abstract action and asks the owning GameRequestsManager to remove the popup. Without a
 * touch, LateUpdate fades the popup out after 10 seconds and removes it after one more second.
 */
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus.Requests
{
    public abstract class GameRequest : SpriteNode
    {
        private const float Request_Timeout_Time = 10f;
        private const float Request_Fadeout_Time = 1f;

        public float Time;
        private readonly SpriteNode _okayBox;
        private readonly SpriteNode _cancelBox;
        private LabelNode _okayLabel;
        private LabelNode _cancelLabel;
        private readonly LabelNode _textLabel;
        private readonly LabelNode _boldLabel;
        private GameRequestsManager _manager;
        private readonly Color _okayColor = new Color(20, 90, 20);
        private readonly Color _cancelColor = new Color(90, 20, 20);

        protected abstract void OkayPressed();
        protected abstract void CancelPressed();

        protected virtual string OkayText => "Accept";
        protected virtual string CancelText => "Cancel";

        /// <summary>
        /// OkayText and CancelText are read here, before a subclass constructor body runs, so their
        /// overrides must not depend on subclass fields.
        /// </summary>
        public GameRequest(string text, string boldText, Vector2 size, GameRequestsManager manager) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            _manager = manager;
            // Each box is half the width and 30% of the height. The body keeps the other 70%. For
            // example, size (4, 2) gives boxes (2, 0.6) and a body (4, 1.4).
            Vector2 optionSize = new Vector2(size.X / 2f, size.Y * 0.3f);

            Size = new Vector2(size.X, size.Y - optionSize.Y);
            Color = Color.Black * 0.7f;

            Origin = new Vector2(0, 1f);
            SampleState = SampleStates.Point;

            // Okay
            CreateOption(optionSize, OkayText, _okayColor, out _okayBox, out _okayLabel);

            // Cancel
            CreateOption(optionSize, CancelText, _cancelColor, out _cancelBox, out _cancelLabel);
            // Moves the cancel box to the horizontal middle, next to the okay box, which stays at
            // anchor (0, 0).
            _cancelBox.ParentAnchor = new Vector2(0.5f, 0);

            // Label
            _textLabel = new LabelNode
            {
                Font = GameFont.Jaunt32,
            };
            // The plain line is scaled to 25% of body height and the bold line to 35%. Their
            // opposite origins and 0.52 and 0.48 anchors place them on either side of the body's
            // middle.
            _textLabel.ScaleTo(Size.Y * 0.25f);
            _textLabel.Origin = new Vector2(0, 0);
            _textLabel.ParentAnchor = new Vector2(0.1f, 0.52f);
            _textLabel.Text = text;

            AddChild(_textLabel);

            // Bold Label
            _boldLabel = new LabelNode
            {
                Font = GameFont.Jaunt32,
            };
            _boldLabel.ScaleTo(Size.Y * 0.35f);
            _boldLabel.Bold = true;
            _boldLabel.Origin = new Vector2(0, 1);
            _boldLabel.ParentAnchor = new Vector2(0.1f, 0.48f);
            _boldLabel.Text = boldText;

            AddChild(_boldLabel);
        }

        private void CreateOption(Vector2 size, string text, Color color, out SpriteNode box, out LabelNode label)
        {
            label = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
            };
            label.ScaleTo(size.Y * 0.5f);
            label.Text = text;
            label.ParentAnchor = new Vector2(0.5f, 0.5f);
            label.Origin = new Vector2(0.5f, 0.5f);

            box = TextureManager.LocalSprites.CreateSquare();
            box.Color = color * 0.4f;
            box.Origin = new Vector2(0, 1);
            box.Size = size;
            box.AddChild(label);
            box.Touchable = true;
            box.TouchColorShift = true;
            box.OnTouchEnd = BoxTouched;
            box.SampleState = SampleStates.Point;
            box.ParentAnchor = new Vector2(0, 0);
            AddChild(box);
        }

        /// <summary>
        /// Touches that end outside the box are ignored. Clearing _manager after removal makes sure
        /// the popup is removed only once, even if the timeout later runs out.
        /// </summary>
        private void BoxTouched(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            if (n == _okayBox)
            {
                OkayPressed();
            }
            else if (n == _cancelBox)
            {
                CancelPressed();
            }

            _manager?.RemoveRequest(this);
            _manager = null;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            Time += time.ElapsedSec;

            if (Time > Request_Timeout_Time)
            {
                float removeTime = Time - Request_Timeout_Time;

                // The popup fades in a straight line after the timeout. For example, Time 10.25
                // gives alpha 0.75, and at 11 it is removed.
                Alpha = 1f - (removeTime / Request_Fadeout_Time);

                if (removeTime >= Request_Fadeout_Time)
                {
                    _manager?.RemoveRequest(this);
                    _manager = null;
                }
            }
        }
    }
}
