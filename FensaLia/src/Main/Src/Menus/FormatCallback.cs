/*
 * Callback that receives a price as a string and returns nothing.
 */
namespace FensaLia.Main.Src.Menus
{
    public delegate void FormatCallback(string price);
}
