/*
 * Shows a floating pickup notice, an essence icon followed by "+N Name Essence", over a game
 * object. Each late update pins the node to the owner's position plus a height offset while its
 * inner container drifts along a fixed vector. The container fades in and runs a scale pop, a wait
 * and a fade-out sequence. Once Kill_Time seconds have passed, the node removes itself and drops
 * its owner reference.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using System;
using JalbeVia.Geometry;

namespace FensaLia.Darza.Game.UI
{
    public class EssenceLabel : Node
    {

        /// <summary>
        /// Seconds. This value is both the Wait step in the animation sequence and the lifetime
        /// checked in LateUpdate.
        /// </summary>
        private const float Kill_Time = 2;

        private ItemObject _essenceSprite;

        private LabelNode _label;

        private GameObject _owner;

        private Node _container;

        private Vector3 _startPos;

        private Vector3 _moveVec;

        private float _time;

        public EssenceLabel(Essence data, GameObject owner)
        {
            _owner = owner;
            LockRotation = true;
            _container = new Node();
            AddChild(_container);

            _essenceSprite = new ItemObject(TextureManager.GetEssence(data.EssenceType));
            _essenceSprite.ParentAnchor = new Vector2(0, 0.5f);
            _essenceSprite.Origin = new Vector2(0, 0.5f);
            _essenceSprite.ScaleAspectHeight(0.5f);
            _container.AddChild(_essenceSprite);

            _label = new LabelNode();
            _label.Font = FensaLia.Graphics.GameFont.Jaunt;
            _label.ForceGameObjectDraw = true;
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.Origin = new Vector2(0, 0.5f);
            _label.Text = $"+{data.Amount} {JalbeVia.Tools.Utils.GetEssenceName(data.EssenceType)} Essence";
            // The label starts just right of the icon, with a gap of 10% of the icon width, and is
            // nudged by the icon's Y scale.
            _label.Position = new Vector3(_essenceSprite.ScaledSize.X * 1.1f, -_essenceSprite.Scale.Y * 1f, 0f);
            _label.ScaleAspectHeight(0.5f);
            _container.AddChild(_label);

            // The label floats above the owner along Z by 2.5 times the owner's ObjSize.
            _startPos = new Vector3(0, 0, owner.ObjSize * 2.5f);

            var angle = new Angle((float) Math.PI / 2, true);
            // The drift uses the X and Y of the Angle's Position for π/2. It is multiplied by
            // elapsed seconds, so this is a per-second velocity.
            _moveVec = new Vector3(angle.Position.X, angle.Position.Y, 0f);

            // The width spans from the icon's left edge to the label's right edge, and the height
            // is the taller of the two.
            Size = new Vector2(_label.Position.X + _label.ScaledSize.X, Math.Max(_essenceSprite.ScaledSize.Y, _label.ScaledSize.Y));
            _container.Size = Size;

            _container.Alpha = 0;
            _container.RunAction(NodeAction.FadeIn(0.4f, JalbeVia.Structures.StepModifier.EaseOut, 1f));

            // Scales up to 1.4, settles back to 1, waits Kill_Time, then fades out.
            _container.RunAction(NodeAction.Sequence(
                NodeAction.ScaleTo(1.4f, JalbeVia.Structures.StepModifier.EaseOut, 0.2f),
                NodeAction.ScaleTo(1f, JalbeVia.Structures.StepModifier.EaseIn, 0.5f),
                NodeAction.Wait(Kill_Time),
                NodeAction.FadeOut(0.5f, JalbeVia.Structures.StepModifier.EaseOut, 1f)
                ));
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            _time += time.ElapsedSec;
            // After removal the method returns right away, so the nulled `_owner` is never read
            // afterwards.
            if (_time > Kill_Time)
            {
                RemoveFromParent();
                _owner = null;
                return;
            }

            // The node follows the owner only while the owner is in a world. Otherwise it stays
            // where it last was, and the container keeps drifting.
            if (_owner.World != null) Position = _owner.Position + _startPos;
            _container.Position += _moveVec * time.ElapsedSec;
        }
    }
}
