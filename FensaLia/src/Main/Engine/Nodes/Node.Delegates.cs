/*
 * Declares touch callbacks that take the touched node and its touch location, with a bool named
 * contains at touch end, plus a three-way vertical alignment.
 */
using System.CodeDom.Compiler;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Engine.Nodes
{
    public delegate void TouchBeganDelegate(Node n, TouchLocation t);
    public delegate void TouchEndDelegate(Node n, TouchLocation t, bool contains);

    public enum VerticalAlignment
    {
        Top, Center, Bottom
    }
}
