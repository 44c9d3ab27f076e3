/*
 * The same 24-byte layout as GenericVertexData: a position, with Coords and Data as texture
 * coordinates 0 and 1.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
    public struct PaletteVertexData : IVertexType
    {
        public const int Vertex_Size = 24;

        /// <summary>
        /// All three are 8-byte vectors, so their field order must follow offsets 0, 8 and 16.
        /// </summary>
        public Vector2 Vertex, Coords, Data;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        static PaletteVertexData()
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
