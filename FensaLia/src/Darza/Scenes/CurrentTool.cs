/*
 * Selects one of four editing tools; Objects is 0, so it is the default value.
 */
namespace FensaLia.Darza.Scenes;

public enum CurrentTool
{
    Objects,
    Tiles,
    Regions,
    Dungeon
}
