/*
 * Vertex format for game objects: a 3D position, tint and glow colors, and six 2D vectors. The
 * vectors go out as texture coordinates 0 to 5, in field order.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
    public struct GameObjectVertexData : IVertexType
    {
        /// <summary>
        /// Totals 12 bytes for the Vector3, 8 for the two colors and 48 for the six vectors.
        /// </summary>
        public const int Vertex_Size = 68;

        public Vector3 Vertex;
        public Color Color;
        /// <summary>
        /// Sent as the second color channel, with usage index 1.
        /// </summary>
        public Color GlowColor;
        public Vector2 Coords;
        public Vector2 Masks;
        public Vector2 Scale;
        public Vector2 OriginalPosition;
        public Vector2 NormalizedPos;
        public Vector2 NormalizedSize;

        public static readonly VertexDeclaration VertexDeclaration;
        VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;

        static GameObjectVertexData()
        {
            // Offsets follow the field order above, so adding or moving a field needs matching
            // offsets here and a new Vertex_Size.
            var vertexElements = new[] {
                new VertexElement(0, VertexElementFormat.Vector3, VertexElementUsage.Position, 0),
                new VertexElement(12, VertexElementFormat.Color, VertexElementUsage.Color, 0),
                new VertexElement(16, VertexElementFormat.Color, VertexElementUsage.Color, 1),
                new VertexElement(20, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 0),
                new VertexElement(28, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 1),
                new VertexElement(36, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 2),
                new VertexElement(44, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 3),
                new VertexElement(52, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 4),
                new VertexElement(60, VertexElementFormat.Vector2, VertexElementUsage.TextureCoordinate, 5)
            };

            VertexDeclaration = new VertexDeclaration(Vertex_Size, vertexElements);
        }
    }
}
