/*
 * Has the same float-and-bool shape as the CustomNodes UpdateValueDelegate, but is a separate
 * type.
 */
namespace FensaLia.Main.Src.Menus.Settings
{
    public delegate void UpdateValueDelegate(float value, bool last);
}
