/*
 * Per-vertex layout for rectangles: a position and a color, then the rectangle's position, size,
 * rotation and coordinates as texture coordinates 0 to 3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices.Aoes
{
    public struct RectangleVertexData : IVertexType
    {
        /// <summary>
        /// 8 bytes for the position, 4 for the color and 8 for each of the four vectors give 44.
        /// Reordering the fields would break their match with the element offsets.
        /// </summary>
        private const int Vertex_Size = 44;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        public Vector2 Vertex;

        public Color Color;

        public Vector2 RectanglePosition, Size, Rotation, Coords;

        static RectangleVertexData()
        {
            var vertex_elements = new[]
            {
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
                new VertexElement(8, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(20, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(36, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 3)
            };
            VertexDeclaration = new VertexDeclaration(Vertex_Size, vertex_elements);
        }
    }
}
