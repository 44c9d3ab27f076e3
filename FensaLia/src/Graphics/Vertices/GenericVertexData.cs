/*
 * Vertex layout of a 2D position plus two 2D vectors, Coords and Data, sent as texture coordinates
 * 0 and 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
    public struct GenericVertexData : IVertexType
    {
        /// <summary>
        /// Three 8-byte vectors make 24, which is the last element's offset of 16 plus its 8 bytes.
        /// </summary>
        public const int Vertex_Size = 24;

        public Vector2 Vertex, Coords, Data;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        static GenericVertexData()
        {
            var vertexElements = new[]
            {
                new VertexElement(0, VertexElementFormat.Vector2, VertexElementUsage.Position, 0),
                new VertexElement(8, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(16, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1)
            };

            VertexDeclaration = new VertexDeclaration(Vertex_Size, vertexElements);
        }
    }
}
