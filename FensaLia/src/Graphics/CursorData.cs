/*
 * Pairs a cursor texture with a Vector2 origin.
 */
namespace FensaLia.Graphics;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public struct CursorData
{
    public Texture2D Texture;
    public Vector2 Origin;
}
