/*
 * Currency choice for a button; None is zero, so it is the default value.
 */
namespace FensaLia.Main.Src.GameObjects
{
    public enum ButtonCurrency
    {
        None,
        Gold,
        Glory
    }
}
