/*
 * Callback signature receiving the scrolling node and a float scroll amount.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Engine.Nodes
{
    public delegate void didScroll(ScrollNode node, float amount);
}
