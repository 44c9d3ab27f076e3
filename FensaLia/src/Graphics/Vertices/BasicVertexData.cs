/*
 * Smallest vertex layout here: 2D position, packed colour and one texture coordinate, 20 bytes per
 * vertex.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
	public struct BasicVertexData : IVertexType
	{
		/// <summary>
		/// 5 slots × 4 = 20 bytes. Offsets 0, 8 and 12 follow field order, so reordering the fields
		/// means changing the offsets.
		/// </summary>
		public const int Vertex_Size
			= (2 + 1 + 2) // Pos, Color, Coords
          * 4;
		public Vector2 Vertex;
		public Color Color;
		public Vector2 Coords;

		public static readonly VertexDeclaration VertexDeclaration = new(
			Vertex_Size, new VertexElement(0 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.Position, 0),
			new VertexElement(2 * 4, VertexElementFormat.Color,
				VertexElementUsage.Color, 0),
			new VertexElement(3 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 0)
		);
		VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;
	}
}
