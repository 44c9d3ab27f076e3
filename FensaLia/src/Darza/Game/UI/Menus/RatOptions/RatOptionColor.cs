/*
 * Five colour choices for the option menu; Default is 0, so it is the zero value.
 */
namespace FensaLia.Darza.Game.UI.Menus.RatOptions;

public enum RatOptionColor
{
    Default,
    Red,
    Blue,
    Purple,
    Yellow
}
