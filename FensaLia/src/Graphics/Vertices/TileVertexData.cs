/*
 * The smallest tile vertex: a 2D position and one set of texture coordinates, 16 bytes for each
 * vertex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
    public struct TileVertexData : IVertexType
    {
        public const int Vertex_Size = 16;

        public Vector2 Vertex, Coords;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        /// <summary>
        /// Copies the position by its components and the coordinates as given; these two fields
        /// fill the declaration's only two elements.
        /// </summary>
        public TileVertexData(Vector2 vertex, Vector2 coords)
        {
            Vertex = new Vector2(vertex.X, vertex.Y);
            Coords = coords;
        }

        static TileVertexData()
        {
            var vertexElements = new[]
            {
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
                new VertexElement(8, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0)
            };

            VertexDeclaration = new VertexDeclaration(Vertex_Size, vertexElements);
        }
    }
}
