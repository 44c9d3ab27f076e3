/*
 * Texture sampling choice: Linear is 0 and the default, Point is 1.
 */
namespace FensaLia.Graphics;

public enum SampleStates
{
    Linear,
    Point
}
