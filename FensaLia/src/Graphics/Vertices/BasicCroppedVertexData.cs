/*
 * Describes a cropped-sprite vertex to the graphics device: position, colour, texture coordinates,
 * crop data and a normalised rectangle split into two vectors, carried as texture coordinates 1–3.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Vertices
{
	public struct BasicCroppedVertexData : IVertexType
	{
		/// <summary>
		/// The uvs vector is split: X and Y become NormalizedPos, Z and W become NormalizedSize.
		/// </summary>
		public BasicCroppedVertexData(Vector2 vertex, Color color, Vector2 coords, Vector2 cropData, Vector4 uvs)
		{
			Vertex = new Vector2(vertex.X, vertex.Y);
			Color = color;
			Coords = coords;
			CropData = cropData;
			NormalizedPos = new Vector2(uvs.X, uvs.Y);
			NormalizedSize = new Vector2(uvs.Z, uvs.W);
		}

		/// <summary>
		/// Counts 4-byte slots: each Vector2 takes two and the packed Color one, giving 11 × 4 = 44
		/// bytes. Each element offset is the running slot count times 4, such as Coords at slot 3,
		/// byte 12. Field order must therefore match these offsets.
		/// </summary>
		public const int Vertex_Size 
			= (2 + 1 + 2 + 2 + 2 + 2)
		* 4;

		public Vector2 Vertex;
		public Color Color;
		public Vector2 Coords;
		public Vector2 CropData;
		public Vector2 NormalizedPos;
		public Vector2 NormalizedSize;
		public static readonly VertexDeclaration VertexDeclaration = new(
			Vertex_Size, new VertexElement(0 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.Position, 0),
			new VertexElement(2 * 4, VertexElementFormat.Color,
				VertexElementUsage.Color, 0),
			new VertexElement(3 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 0),
			new VertexElement(5 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 1),
			new VertexElement(7 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 2),
			new VertexElement(9 * 4, VertexElementFormat.Vector2,
				VertexElementUsage.TextureCoordinate, 3)
		);
		VertexDeclaration IVertexType.VertexDeclaration => VertexDeclaration;
	}
}
