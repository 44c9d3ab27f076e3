/*
 * Shows a floating "+N Gold" popup that follows a game object. It places itself above the owner,
 * fades in with a scale pulse and moves its inner container along a fixed vector. It removes
 * itself once Kill_Time seconds have passed. All animation runs on the container, so the node's
 * own position can follow the owner each frame.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Nodes.Actions;
using JalbeVia.Geometry;
using FensaLia.Data;
using JalbeVia.Structures;

namespace FensaLia.Darza.Game.UI
{
    public class GoldLabel : Node
    {
        private const float Kill_Time = 2.0f;

        private ItemObject _goldSprite;
        private LabelNode _label;
        private GameObject _owner;
        private Node _container;
        private Vector3 _startPos;
        private Vector3 _moveVec;

        private float _time;

        public GoldLabel(int amount, GameObject owner)
        {
            _owner = owner;
            LockRotation = true;

            _container = new Node();
            AddChild(_container);

            _goldSprite = new ItemObject(TextureManager.GetSprite("Buy Gold"));
            _goldSprite.ParentAnchor = new Vector2(0, 0.5f);
            _goldSprite.Origin = new Vector2(0, 0.5f);
            _goldSprite.ScaleAspectHeight(0.5f);
            _container.AddChild(_goldSprite);

            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            _label.ForceGameObjectDraw = true;
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.Origin = new Vector2(0, 0.5f);
            // Formats the amount with group separators and no decimals, so 12500 gives "+12,500
            // Gold" under an English culture.
            _label.Text = string.Format("+{0:n0} Gold", amount);
            _label.Color = ColorUtils.GetColor(0xDBC325);
            _label.Position = new Vector3(_goldSprite.ScaledSize.X * 1.1f, -_goldSprite.Scale.Y * 1, 0);
            _label.ScaleAspectHeight(0.5f);
            _container.AddChild(_label);

            // Offset along Z by two and a half object sizes so the popup starts above the owner.
            _startPos = new Vector3(0, 0, owner.ObjSize * 2.5f);
            // A quarter turn turned into a direction vector; the container moves along it, scaled
            // by elapsed seconds.
            var angle = new Angle(MathHelper.TwoPi * 0.25f, true);
            _moveVec = new Vector3(angle.Position.X, angle.Position.Y, 0);

            Size = new Vector2(_label.Position.X + _label.ScaledSize.X, Math.Max(_goldSprite.ScaledSize.Y, _label.ScaledSize.Y));
            _container.Size = Size;
            // Starts fully transparent; the fade-in and the scale sequence run at the same time as
            // two separate actions.
            _container.Alpha = 0;

            _container.RunAction(NodeAction.FadeIn(0.4f, StepModifier.Pulse, 1.0f));
            _container.RunAction(NodeAction.Sequence(new NodeAction[]{
                NodeAction.ScaleTo(1.4f, StepModifier.Pulse, 0.2f),
                NodeAction.ScaleTo(1, StepModifier.SlowFast, 0.5f),
                NodeAction.Wait(Kill_Time),
                NodeAction.FadeOut(0.5f, StepModifier.Pulse, 1.0f)
            }));
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // Time is counted here, not by the actions, to decide removal; the owner reference is
            // dropped on removal.
            _time += time.ElapsedSec;
            if (_time > Kill_Time)
            {
                RemoveFromParent();
                _owner = null;
                return;
            }

            // Follows the owner only while it is still in a world; otherwise the popup stays where
            // it was last placed.
            if (_owner.World != null)
            {
                Position = _owner.Position + _startPos;
            }

            // The movement builds up on top of the follow position, so the text keeps moving away
            // from the owner over time.
            _container.Position += _moveVec * time.ElapsedSec;
        }
    }
}
