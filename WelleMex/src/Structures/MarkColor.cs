/*
 * Six colors, numbered by default from Red at 0 to Purple at 5.
 */
namespace WelleMex.Structures
{
    public enum MarkColor
    {
        Red,
        Orange,
        Yellow,
        Green,
        Blue,
        Purple
    }
}
