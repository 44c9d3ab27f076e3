/*
 * Parameterless void callback; handlers receive no arguments and return nothing.
 */
namespace FensaLia.Main.Src.Menus.Tabs
{
    public delegate void Callback();
}
