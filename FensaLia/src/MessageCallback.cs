/*
 * Declares a void delegate type that receives a button number as an int.
 */
namespace FensaLia
{
    public delegate void MessageCallback(int button);
}
