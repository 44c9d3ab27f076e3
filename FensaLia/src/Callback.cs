/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace FensaLia
{
    public delegate void Callback();
}
