/*
 * Small value types for drawing: a sprite's texture, source rectangle and crop data, crop edges, a
 * frame counter with elapsed time, and a four-vertex light.
 */
using Microsoft.Xna.Framework;
using FensaLia.Graphics.Vertices;

namespace FensaLia.Graphics.Data
{
    public struct SpriteData
    {
        public GameTexture Texture;
        public Rectangle Coords;
        public CropData CropData;
    }

    public enum CropDirection
    {
        /// <summary>
        /// None is -1, so a zero-initialized CropDirection reads as Bottom, not None.
        /// </summary>
        None = -1,
        Bottom,
        Top,
        Left,
        Right,
    }
}

namespace FensaLia.Graphics
{
    public struct FrameData
    {
        public int Frames;
        public float TimedPassed;
    }

    public struct Light
    {
        public LightVertexData V1;
        public LightVertexData V2;
        public LightVertexData V3;
        public LightVertexData V4;
    }
}
