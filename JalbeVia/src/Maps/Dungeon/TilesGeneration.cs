/*
 * Declares small enums used in tile generation: directions, sample wrap modes, and tile and wall
 * fill styles.
 */
namespace JalbeVia.Maps.Dungeon
{
    /// <summary>
    /// Numbered 0 to 3, so (d + 1) % 4 steps from Up to Right, and from Left back to Up.
    /// </summary>
    public enum Direction { Up, Right, Down, Left }

    public enum SampleWrapMode
    {
        Clamp,
        Repeat,
        Scale,
        None,
    }

    
    public enum TileFillStyle
    {
        Plain,
        River,
        Docks,
        Asuras,
        Lava,
    }

    public enum WallFillStyle
    {
        Plain,
        Thicker,
        None,
    }
}
