/*
 * Identifies the six main-menu buttons, with values 0 to 5 in declared order.
 */
namespace FensaLia.Darza.MainMenu;

public enum MainMenuButtons
{
    Play,
    Servers,
    MapEditor,
    Exit,
    Discord,
    Settings
}
