/*
 * Declares what a layered drawable exposes: a float layer, an int add order, and a draw method
 * that takes a sprite batch with the current position, rotation, scale and alpha.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main.Engine.Nodes
{
    public interface ILayerable
    {
        float layer { get; }
        int addOrder { get; }
        void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha);
    }
}
