/*
 * Wraps one image as a point-sampled texture and, unless disabled, a linear-sampled copy, and
 * keeps a CPU-side pixel array for lookups. Both constructors fill that array before any GPU copy
 * is made. GetColors reads the array whole or filtered to a rectangle. SetData writes to both GPU
 * textures, Apply binds them to sampler slots 0 and 1, and Dispose releases them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics
{
	public class GameTexture
	{
		public int Id;
		public Texture2D Linear;
		public string Name;
		public Texture2D Point;

		public GameTexture(string name, int id, Texture2D source, GraphicsDevice device, bool allowLin = true)
		{
			Name = name;
			Id = id;
			// Point is the given texture itself, not a copy, so Dispose also releases the caller's
			// texture.
			Point = source;
			// The source pixels are read back once so the linear copy can be seeded and GetColors
			// needs no later GPU read.
			var colors = new Color[source.Width * source.Height];
			Point.GetData(colors);
			_colors = colors;
			if (!allowLin) 
				return;
			Linear = new Texture2D(device, source.Width, source.Height);
			Linear.SetData(colors);
		}

		/// <summary>
		/// This overload keeps a copy of the given pixels, so GetColors works for textures built
		/// from raw data.
		/// </summary>
		public GameTexture(string name, int id, int w, int h, Color[] data, GraphicsDevice device, bool allowLin = true)
		{
			Name = name;
			Id = id;
			Point = new Texture2D(device, w, h);
			Point.SetData(data);
			_colors = (Color[])data.Clone();
			if (!allowLin)
				return;
			Linear = new Texture2D(device, w, h);
			Linear.SetData(data);
		}

		public Color[] GetColors()
		{
			return _colors;
		}

		readonly Color[] _colors;

		/// <summary>
		/// Walks columns, then rows, and maps each point to the row-major index x + X + (y + Y) *
		/// width. For example, with width 16 and a rect at (2,1), its first pixel is index 18.
		/// Indices past the end are skipped and fully transparent pixels are dropped, so the result
		/// can be shorter than Width*Height and comes out column by column.
		/// </summary>
		public Color[] GetColors(Rectangle rect)
		{
			var data = new List<Color>();
			for (var x = 0; x < rect.Width; x++)
			{
				for (var y = 0; y < rect.Height; y++)
				{
					var index = x + rect.X + (y + rect.Y) * Point.Width;
					if (index >= _colors.Length)
						continue;
					var color = _colors[index];
					if (color.A > 0)
						data.Add(color);
				}
			}
			return data.ToArray();
		}

		public void SetData<T>(T[] data) where T : struct
		{
			Point.SetData(data);
			Linear?.SetData(data);
		}

		/// <summary>
		/// Slot 0 always gets the point texture with point clamping. Slot 1 is touched only when a
		/// linear copy exists, so otherwise it keeps whatever was bound before.
		/// </summary>
		public void Apply(GraphicsDevice device)
		{
			device.SamplerStates[0] = SamplerState.PointClamp;
			device.Textures[0] = Point;
			if (Linear == null) 
				return;
			device.SamplerStates[1] = SamplerState.LinearClamp;
			device.Textures[1] = Linear;
		}

		public void Dispose()
		{
			Point.Dispose();
			Linear?.Dispose();
		}
	}
}
