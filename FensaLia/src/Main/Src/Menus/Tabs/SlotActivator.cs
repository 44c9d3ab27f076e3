/*
 * Callback that receives a Slot and returns nothing.
 */
namespace FensaLia.Main.Src.Menus.Tabs
{
    public delegate void SlotActivated(Slot s);
}
