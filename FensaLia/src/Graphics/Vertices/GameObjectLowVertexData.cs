/*
 * Game-object vertex with a 3D position, colour and texture coordinates, plus masks, scale and
 * original position passed as texture coordinates 1–3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
	public struct GameObjectLowVertexData : IVertexType
	{
		/// <summary>
		/// 12 slots × 4 = 48 bytes. Because position is a Vector3, colour starts at byte 12 and
		/// later fields shift one slot from the 2D layouts: Coords at 16, Masks 24, Scale 32 and
		/// OriginalPosition 40.
		/// </summary>
		public const int Vertex_Size
		= (3 + 1 + 2 + 2 + 2 + 2) // Pos, Color, Coords, Masks, Scale, OriginalPosition
		* 4;
    
		public Vector3 Vertex;
		public Color Color;
		public Vector2 Coords;
		public Vector2 Masks;
		public Vector2 Scale;
		public Vector2 OriginalPosition;

		public static readonly VertexDeclaration VertexDeclaration = new(
			Vertex_Size, new VertexElement(0 * 4, VertexElementFormat.Vector3,
				VertexElementUsage.Position, 0),
			new VertexElement(3 * 4, VertexElementFormat.Color,
				VertexElementUsage.Color, 0),
			new VertexElement(4 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(6 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 1),
			new VertexElement(8 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 2),
			new VertexElement(10 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 3)
		);
		VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;
	}
}
