/*
 * Nine positions of a three-by-three grid, numbered zero to eight row by row.
 */
namespace FensaLia.Main.Engine.Textures
{
    public enum TileDirection
    {
        TopLeft, TopCenter, TopRight,
        MidLeft, MidCenter, MidRight,
        BotLeft, BotCenter, BotRight
    }
}
