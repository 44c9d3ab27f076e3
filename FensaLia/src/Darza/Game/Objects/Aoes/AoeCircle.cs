using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.Objects.Aoes;

/// <summary>
/// A filled circle of Radius tiles around the node's position, drawn by the circle shader.
/// </summary>
public class AoeCircle : AoeNode
{
    public float Radius;

    public override AoeTypes AoeType => AoeTypes.Circle;

    protected override void DrawShape(GameRenderer renderer, Color color)
    {
        // The quad covers the circle's diameter in screen units and is centred on the position.
        var size = new Vector2(Radius * 2 * _exactScale.X, Radius * 2 * _exactScale.Y);
        renderer.DrawAoeCircle(ExactPosition, size * -0.5f, size, _sin, _cos, Radius, color);
    }
}
