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
    AoeRectangle
}
