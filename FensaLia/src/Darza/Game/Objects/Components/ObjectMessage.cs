/*
 * Shows floating text above a game object, such as damage or heal messages. The constructor uses
 * the text and flags to choose the lifetime, color, scale, start offset, drift direction and
 * animation sequence. Each LateUpdate then re-anchors the node to the object, moves the child
 * label along its drift vector, and removes the node once the elapsed time reaches killTime.
 */
namespace FensaLia.Darza.Game.Objects.Components;

using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.UI;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Player = Darza.Game.Objects.Entities.Player;

public class ObjectMessage: Node
{
    private readonly LabelNode _text;
    private GameObject _obj;
    private readonly Vector3 _startPos;
    private readonly Vector3 _moveVec;
    private float _time;
    private float killTime;
    private float _speed = 2f;

    public ObjectMessage(GameObject obj, string text, Color color, bool dmg, bool player, Color? glowColor = null)
    {
        // Text that starts with "+" and does not contain "Exp" is treated as a heal, which later
        // replaces the start offset.
        if (text.StartsWith("+") && !text.Contains("Exp"))
        {
            _healMessage = true;
        }

		Color glow = glowColor ?? Color.Black;

        // A shielded player's messages always use the shield text color with a black glow,
        // whatever color was passed in.
        if (obj is Player p && p.Shield > 0)
        {
	        color = UIColors.ShieldText;
            glow = Color.Black;
        }

        _obj = obj;
        // Lifetime in seconds is 1.5 by default, 1 for damage and 3 for level up.
        killTime = 1.5f;
        
        if (dmg)
        {
	        killTime = 1f;
        }
        
        var isLevelUp = text.Contains("Level Up");
        if (text.Contains("Level Up"))
        {
	        killTime = 3f;
        }

        _text = new LabelNode();
        _text.Font = GameFont.Jaunt;
        _text.Color = color;
        // Example: ObjSize 1 and ObjectHeight 1 give 0.216 + 1/12 ≈ 0.299, while player messages
        // use a fixed 0.5.
        _text.ScaleTo(player ? 0.5f : 0.216f + (obj.ObjSize * obj.Data.ObjectHeight / 12f));
        _text.Alignment = Alignment.Center;
        _text.Origin = new Vector2(0.5f, 0f);
        _text.Text = text;
        _text.GlowColor = glow;
        AddChild(_text);

        LockRotation = true;

        // Damage text gets a random X/Y offset within ±0.35 of size times height, so a product of
        // 2 gives the range [-0.7, 0.7]. Z lifts the text 2.5 times that product.
        _startPos = new Vector3(
			dmg ? (((obj.ObjSize * obj.Data.ObjectHeight * (float)dRandom.NextDouble()) - (obj.ObjSize * obj.Data.ObjectHeight / 2f)) * 0.7f) : 0,
			dmg ? (((obj.ObjSize * obj.Data.ObjectHeight * (float) dRandom.NextDouble()) - (obj.ObjSize * obj.Data.ObjectHeight / 2f)) * 0.7f) : 0,
			obj.ObjSize * 2.5f * obj.Data.ObjectHeight);

		// Damage text drifts at a random angle from 80 to 100, and other text at 90. The label is
		// rotated by the angle minus 90 degrees.
		var moveAngle = new Angle(dmg ? (80 + ((float)dRandom.NextDouble() * 20)) : 90, false);
		var pos = moveAngle.Position;
        _moveVec = new Vector3(pos.X, pos.Y, 0f);
        _text.Rotation = moveAngle.AddDegrees(-90f).Radians;

        // Heal text moves to a random X/Y offset within ±0.5 with no height.
        if (_healMessage)
        {
            _startPos = new Vector3(dRandom.NextFloat() - 0.5f, dRandom.NextFloat() - 0.5f, 0f);
        }

        if (dmg && dRandom.Next(1_000_000) < 1)
		{
			_text.Text += " xdd";
			_text.EnableRainbow(true, true);
		}

        if (dmg)
        {
	        _text.RunAction(NodeAction.Sequence(NodeAction.ScaleBy(1.8f, StepModifier.EaseOut, 0.1f), NodeAction.ScaleBy(0.3f, StepModifier.EaseIn, 0.4f), NodeAction.FadeOut(0.5f, StepModifier.EaseOut, 1f)));
        }
        else if (isLevelUp)
        {
	        _text.Alpha = 0;
	        // Level-up text starts invisible and drifts upward at a third of the usual speed.
	        _moveVec.Y *= 0.33f;
	        _text.RunAction(NodeAction.Sequence(NodeAction.FadeIn(1, StepModifier.EaseIn, 1), NodeAction.Wait(2.5f), NodeAction.FadeOut(1, StepModifier.EaseOut, 1)));
        }
        else
        {
	        _text.RunAction(NodeAction.Sequence(NodeAction.ScaleBy(1.4f, StepModifier.EaseOut, 0.1f), NodeAction.ScaleBy(0.6f, StepModifier.EaseIn, 0.4f), NodeAction.FadeOut(1f, StepModifier.EaseOut, 1f)));
        }
    }

    public override void LateUpdate(ClientTime time)
    {
        base.LateUpdate(time);
		_time += time.ElapsedSec;

		// While the message is alive and the object is still in a world, it follows the object,
		// raised by twice the object's Z.
		if (_time < killTime)
        {
			if (_obj.World != null)
			{
                if (_healMessage)
                {
                    Position = _obj.Position + _startPos + new Vector3(0f, 0f, _obj.Data.Z * 2f);
                }
                else
                {
                    Position = _obj.Position + _startPos + new Vector3(0f, 0f, _obj.Data.Z * 2f);
                }
          }
        }
        else
        {
            Remove();
        }

        // The drift is added to the child label, so it builds up apart from the node position set
        // above.
        _text.Position += _moveVec * time.ElapsedSec;
    }

    private void Remove()
    {
        RemoveFromParent();
        _obj = null;
    }
    private bool _healMessage;
}
