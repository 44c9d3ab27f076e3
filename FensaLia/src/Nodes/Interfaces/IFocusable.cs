/*
 * Contract for a focusable text element: position, text, focus flag, per-key character input,
 * Enter, and a Secure flag.
 */
namespace FensaLia.Nodes.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

public interface IFocusable
{
    Vector3 ExactPosition { get; }
    string Text { get; }
    bool Focused { get; set; }
    void TextUpdated(string text);

    void CharInput(Keys key, char character);

    void Enter();
    bool Secure { get; set; }
}
