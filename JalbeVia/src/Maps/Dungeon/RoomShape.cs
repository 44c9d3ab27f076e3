/*
 * Names two room shapes, with Rectangle the default.
 */
namespace JalbeVia.Maps.Dungeon
{
    public enum RoomShape
    {
        Rectangle,
        Circle
    }
}
