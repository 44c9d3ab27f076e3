/*
 * Shows a floating "+N Platinum" popup that follows an owner game object, pops in, drifts, then
 * removes itself. The constructor builds the icon and label inside an inner container and queues
 * fade and scale actions on it. LateUpdate pins this node above the owner each frame, moves the
 * container along a fixed vector, and detaches after Kill_Time seconds.
 */
using System;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI;

public class PlatinumLabel : Node {
	/// <summary>
	/// Seconds of life, counted in LateUpdate.
	/// </summary>
	private const float Kill_Time = 2;
	
	private ItemObject _platinumSprite;
	private LabelNode _label;

	private GameObject _owner;

	private Node _container;
	
	private Vector3 _startPos;
	private Vector3 _moveVec;

	private float _time;

	public PlatinumLabel(int amount, GameObject owner) {
		_owner = owner;
		LockRotation = true;

		_container = new Node();
		AddChild(_container);
		
		_platinumSprite = new ItemObject(TextureManager.GetSprite("Buy Platinum"));
		_platinumSprite.ParentAnchor = new Vector2(0f, 0.5f);
		_platinumSprite.Origin = new Vector2(0f, 0.5f);
		_platinumSprite.ScaleAspectHeight(0.5f);
		_container.AddChild(_platinumSprite);

		_label = new LabelNode();
		_label.Font = GameFont.Jaunt;
		_label.ForceGameObjectDraw = true;
		_label.ParentAnchor = new Vector2(0f, 0.5f);
		_label.Origin = new Vector2(0f, 0.5f);
		// n0 adds group separators and no decimals in the current culture, so 12500 becomes
		// "+12,500 Platinum".
		_label.Text = $"+{amount:n0} Platinum";
		_label.Color = ColorUtils.GetColor(0x91afcf);

		// The label sits just past the icon, with a gap of 10% of the icon's width.
		_label.Position = new Vector3(_platinumSprite.ScaledSize.X * 1.1f, -_platinumSprite.Scale.Y * 1f, 0f);
		_label.ScaleAspectHeight(0.5f);
		_container.AddChild(_label);
		
		// Offset above the owner on the Z axis: 2.5 times its object size.
		_startPos = new Vector3(0, 0, owner.ObjSize * 2.5f);
		
		// The drift direction comes from an Angle of π/2. Its Position supplies the X and Y of
		// _moveVec, which LateUpdate applies per second.
		Angle angle = new Angle((float) Math.PI / 2f, true);
		_moveVec = new Vector3(angle.Position.X, angle.Position.Y, 0f);

		// Width spans to the label's end, and height is the taller of icon and label.
		Size = new Vector2(_label.Position.X + _label.ScaledSize.X, Math.Max(_platinumSprite.ScaledSize.Y, _label.ScaledSize.Y));
		_container.Size = Size;

		// Animation
		_container.Alpha = 0f;
		_container.RunAction(NodeAction.FadeIn(0.4f, StepModifier.Linear, 1f));
		_container.RunAction(NodeAction.Sequence(
			NodeAction.ScaleTo(1.4f, StepModifier.Linear, 0.2f),
			NodeAction.ScaleTo(1f, StepModifier.Quadratic, 0.5f),
			NodeAction.Wait(Kill_Time),
			NodeAction.FadeOut(0.5f, StepModifier.Linear, 1f)
			));
	}

	public override void LateUpdate(ClientTime time) {
		base.LateUpdate(time);

		_time += time.ElapsedSec;
		// On removal _owner is cleared, and the early return skips the owner access below.
		if (_time > Kill_Time) {
			RemoveFromParent();
			_owner = null;
			return;
		}

		// This node follows the owner only while the owner is in a world; otherwise it stays where
		// it last was.
		if (_owner.World != null) {
			Position = _owner.Position + _startPos;
		}

		// Drift builds up on the container, not this node, so the per-frame reset to the owner's
		// position does not cancel it.
		_container.Position += _moveVec * time.ElapsedSec;
	}
}
