/*
 * Declares a delegate type with no parameters and no return value.
 */
namespace FensaLia.Main.Engine
{
    public delegate void QueueBlock();
}
