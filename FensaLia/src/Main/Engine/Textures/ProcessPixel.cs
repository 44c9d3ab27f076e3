/*
 * Per-pixel callback that is given integer x and y coordinates and returns a Color.
 */
using Microsoft.Xna.Framework;

namespace FensaLia.Main.Engine.Textures
{
    public delegate Color ProcessPixel(int x, int y);
}
