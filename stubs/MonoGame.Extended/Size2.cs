using Microsoft.Xna.Framework;

// Stand-in for MonoGame.Extended's Size2, not the library: MonoGame.Extended is not served here,
// so this holds only the members the client uses.
namespace MonoGame.Extended
{
    /// <summary>
    /// A width and a height, as a font measures text.
    /// </summary>
    public struct Size2
    {
        public float Width;
        public float Height;

        public Size2(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public static Size2 operator *(Size2 size, float value)
        {
            return new Size2(size.Width * value, size.Height * value);
        }

        public static implicit operator Vector2(Size2 size)
        {
            return new Vector2(size.Width, size.Height);
        }
    }
}
