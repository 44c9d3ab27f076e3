/*
 * Vertex for blending tiles: a position, the tile's texture coordinates and a second set for the
 * mask, 24 bytes in all.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
    public struct TileBlendVertexData : IVertexType
    {
        /// <summary>
        /// Three 8-byte vectors, which is the last offset of 16 plus 8.
        /// </summary>
        public const int Vertex_Size = 24;

        public Vector2 Vertex, Coords, MaskCoords;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        /// <summary>
        /// Coords reaches the shader as texture coordinate 0 and MaskCoords as texture coordinate
        /// 1.
        /// </summary>
        public TileBlendVertexData(Vector2 vertex, Vector2 coords, Vector2 maskCoords)
        {
            Vertex = new Vector2(vertex.X, vertex.Y);
            Coords = coords;
            MaskCoords = maskCoords;
        }

        static TileBlendVertexData()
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
