/*
 * Declares three keyboard states and a void delegate that takes an input string.
 */
namespace FensaLia.Main.Engine.Nodes
{
    public enum KeyboardState
    {
        normal,
        shift,
        alt,
    }

    public delegate void KeyboardInputDelegate(string input);
}
