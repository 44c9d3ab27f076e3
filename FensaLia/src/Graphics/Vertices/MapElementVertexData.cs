/*
 * A 12-byte vertex of a 2D position and a packed 4-byte color, with no texture coordinates.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
    public struct MapElementVertexData : IVertexType
    {
        public const int Vertex_Size = 12;

        public Vector2 Vertex;
        public Color Color;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        /// <summary>
        /// Takes the position by its X and Y values, so the vertex holds its own copy.
        /// </summary>
        public MapElementVertexData(Vector2 vertex, Color color)
        {
            Vertex = new Vector2(vertex.X, vertex.Y);
            Color = color;
        }

        static MapElementVertexData()
        {
            var vertexElements = new[]
            {
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
                new VertexElement(8, VertexElementFormat.Color, VertexElementUsage.Color, 0)
            };

            VertexDeclaration = new VertexDeclaration(Vertex_Size, vertexElements);
        }
    }
}
