/*
 * Per-vertex layout for circles: a position and a color, then the circle's center and radius as
 * texture coordinates 0 and 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices.Aoes
{
    public struct CircleVertexData : IVertexType
    {
        /// <summary>
        /// An 8-byte position, a 4-byte color and two 8-byte vectors. The field order must match
        /// these offsets, since the declaration describes the struct's bytes.
        /// </summary>
        private const int Vertex_Size = 28;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        public Vector2 Vertex;

        public Color Color;

        public Vector2 CirclePosition, Radius;

        static CircleVertexData()
        {
            var vertex_elements = new[]
            {
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
                new VertexElement(8, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                new VertexElement(12, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(20, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1)
            };
            VertexDeclaration = new VertexDeclaration(Vertex_Size, vertex_elements);
        }
    }
}
