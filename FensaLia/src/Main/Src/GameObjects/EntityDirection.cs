/*
 * Four directions numbered zero to three: Up, Left, Down, Right.
 */
namespace FensaLia.Main.Src.GameObjects
{
    public enum EntityDirection
    {
        Up,
        Left,
        Down,
        Right
    }
}
