/*
 * Three alignment options, Left, Center and Right, numbered 0 to 2.
 */
namespace FensaLia.Main.Engine.Nodes
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
    }
}
