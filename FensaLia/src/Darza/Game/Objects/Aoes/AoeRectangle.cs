using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.Objects.Aoes;

/// <summary>
/// A filled rectangle of Width by Height tiles centred on the node's position and turned by its
/// Rotation, drawn by the rectangle shader.
/// </summary>
public class AoeRectangle : AoeNode
{
    public float Width;
    public float Height;

    public override AoeTypes AoeType => AoeTypes.Rectangle;

    protected override void DrawShape(GameRenderer renderer, Color color)
    {
        var size = new Vector2(Width * _exactScale.X, Height * _exactScale.Y);
        renderer.DrawAoeRectangle(ExactPosition, size * -0.5f, size, _sin, _cos, Width, Height, color);
    }
}
