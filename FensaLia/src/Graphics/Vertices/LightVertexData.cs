/*
 * Vertex layout for light geometry: a position and a color, then five 2D light parameters as
 * texture coordinates 0 to 4, in field order from IntensityRadius to IntensityMinMax.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
    public struct LightVertexData : IVertexType
    {
        /// <summary>
        /// 8 bytes for the position, 4 for the color and five 8-byte vectors give 52. The field
        /// order must stay in step with the offsets below.
        /// </summary>
        private const int Vertex_Size = 52;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        public Vector2 Vertex;

        public Color Color;

        public Vector2
            IntensityRadius, LightPosition, LightDirection, RadialFalloff, IntensityMinMax;

        static LightVertexData()
        {
            // The last element starts at 44, and its 8 bytes end exactly at Vertex_Size.
            var vertex_elements = new[]
            {
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
                new VertexElement(8, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(20, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(36, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(44, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 4),
            };

            VertexDeclaration = new VertexDeclaration(Vertex_Size, vertex_elements);
        }
    }
}
