/// <summary>
/// Declared in the global namespace, unlike the other Nodes enums.
/// </summary>
public enum RenderState
{
    Basic,
    BasicCropped,
    GameObject,
    Tile,
    TileBlend,
    MapElement,
    PostProcessing,
    Lights,
    Palette,
    Generic,
    AoeCircle,
    AoeRectangle,
    /// <summary>
    /// The plain batch that Begin starts; another name for Basic.
    /// </summary>
    Normal = Basic
}
