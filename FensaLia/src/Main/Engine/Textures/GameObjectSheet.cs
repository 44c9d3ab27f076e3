/*
 * Packs game-object sprite strips into two 2048×2048 atlas textures and answers where a named
 * strip's frames lie in them. Callers queue strips with addSheet, each one stacked below the
 * previous on its page, and then call rasterize once. rasterize appends three built-in strips on
 * page 0, copies every queued image into a per-page SheetInfo pixel buffer, records each strip by
 * name and uploads the textures. After that, sprite, particle, effect and maskInfo turn names and
 * frame indices into rectangles, and getShaderPosition turns pixel positions into coordinates
 * scaled to the atlas size.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace FensaLia.Main.Engine.Textures
{
	public class GameObjectSheet
	{
		const int Sheet_Size = 2048;
		const int Sheet_Count = 2;
		/// <summary>
		/// Filled only by rasterize, keyed by strip name; a repeated name replaces the earlier
		/// entry.
		/// </summary>
		Dictionary<string, GameObjectElements> elements;
		List<GameObjectElements> tempObjects;
		/// <summary>
		/// Becomes true once rasterize has uploaded the atlases.
		/// </summary>
		public static Boolean ready;
		public Texture2D[] sheets = new Texture2D[Sheet_Count];
		public int rootWidth, rootHeight;
		public Vector2 rootSize;
		public GameObjectSheet ()
		{
			elements = new Dictionary<string, GameObjectElements> ();
			tempObjects = new List<GameObjectElements> ();
		}

		/// <summary>
		/// Next free row on each page; every queued strip starts here, and the value then moves
		/// down by that strip's height.
		/// </summary>
		int[] current_y = new int[Sheet_Count];
		object rasterLock = new object ();
		/// <summary>
		/// If the image fails to load, nothing is queued and the page offset stays the same.
		/// </summary>
		public void addSheet(String file, int width, int height, int combine, int page) {
			MainGame.Log (String.Format ("Adding Sheet \"{0}\"...", file), true);

			Texture2D t = VersionControl.LoadImage (file + "-c.png");
			if (t == null)
				return;
			
			GameObjectElements obj = new GameObjectElements {
					y_index = current_y[page],
					width = (width * 5) + 8,
					height = (height * 5) + 8,
					name = file,
					combine = combine,
					tempTex = t,
					page = page
			};
			tempObjects.Add (obj);

			current_y [page] += obj.tempTex.Height;
		}

		/// <summary>
		/// Needs both the strip and the strip named with the suffix "-mask". The mask rectangle is
		/// shifted down by the gap between their start rows. For example, a strip at row 100 with
		/// its mask at row 400 moves rect.Y 50 to 350. Both positions are returned scaled to the
		/// atlas size.
		/// </summary>
		public Tuple<Vector2, Vector2> maskInfo (String file, Rectangle rect)
		{
			GameObjectElements elem = elements [file];
			GameObjectElements element_mask = elements [file + "-mask"];
			
			int x = rect.X;
			int y1 = rect.Y;
			int y2 = rect.Y + (element_mask.y_index - elem.y_index);

			return new Tuple<Vector2, Vector2> (getShaderPosition(x, y1), getShaderPosition(x, y2));
		}

		/// <summary>
		/// rootWidth and rootHeight are set only by rasterize, so this scaling depends on it having
		/// run.
		/// </summary>
		public Vector2 getShaderPosition(int x, int y) {
			return new Vector2 ((float)x / rootWidth, (float)y / rootHeight);
		}

		/// <summary>
		/// Needs TextureLibrary.blank to exist already. Page 0 advances by the fixed amounts 10, 20
		/// and 1 for the three built-in strips.
		/// </summary>
		public void rasterize ()
		{
			GameObjectElements particles = new GameObjectElements {
				y_index = current_y [0],
				width = 10,
				height = 10,
				name = "Particles",
				combine = -1,
				tempTex = VersionControl.LoadImage ("Particles.png")
			};
			tempObjects.Add (particles);
			current_y [0] += 10;

			GameObjectElements statuses = new GameObjectElements {
				y_index = current_y[0],
				width = 20,
				height = 20,
				name = "StatusEffects",
				combine = -1,
				tempTex = VersionControl.LoadImage ("StatusEffects.png")
			};
			tempObjects.Add (statuses);
			current_y [0] += 20;

			GameObjectElements blank = new GameObjectElements {
				y_index = current_y[0],
				width = 1,
				height = 1,
				name = "Blank",
				combine = -1,
				tempTex = TextureLibrary.blank
			};
			tempObjects.Add (blank);
			current_y [0] ++;

			MainGame.Log ("Rasterizing GameObjects...", true);

			SheetInfo[] sheetInfo = new SheetInfo[Sheet_Count];

			for (int i = 0; i < sheetInfo.Length; i ++)
				sheetInfo [i] = new SheetInfo (Sheet_Size);

			// Strips are copied in the order they were queued, each into the buffer of its own
			// page.
			while (tempObjects.Count > 0) {
				GameObjectElements obj = tempObjects [0];
				sheetInfo [obj.page].addElement (obj);

				elements [obj.name] = obj;

				tempObjects.RemoveAt (0);
			}

			// Every page is uploaded, including a page that received no strips.
			for (int i = 0; i < sheetInfo.Length; i ++) {
				sheetInfo [i].rasterize ();
				sheets[i] = sheetInfo [i].texture;
			}

			rootWidth = Sheet_Size;
			rootHeight = Sheet_Size;
			rootSize = new Vector2 (rootWidth, rootHeight);
			
			MainGame.Log ("Done Rasterizing GameObjects", true);

			ready = true;
		}

		public Vector2 shaderSize (Vector2 src)
		{
			return new Vector2( src.X / rootWidth, src.Y / rootHeight);
		}

		public Vector2 posInRoot (Rectangle src)
		{
			return new Vector2 ((float)src.X / rootWidth, (float)src.Y / rootHeight);
		}

		/// <summary>
		/// An unknown name gives two empty rectangles and page 0. Otherwise the frame index is laid
		/// out row-major over as many cells as fit across the page, e.g. 2048 / 88 = 23 per row. A
		/// combine value other than -1 skips every combine-th cell. With combine 3, index 2 moves
		/// to cell 3. Index 1 stays at cell 1 and sets otherFrame, so the skipped cell 2 is
		/// returned as the second rectangle. Without a second frame, that rectangle is (-1, -1, -1,
		/// -1), which DrawMaskedSprite tests for.
		/// </summary>
		public Tuple<Rectangle, Rectangle> sprite (string file, int index, out int sheetIndex)
		{
			if (!elements.ContainsKey (file)) {
				sheetIndex = 0;
				return new Tuple<Rectangle, Rectangle> (Rectangle.Empty, Rectangle.Empty);
			}

			GameObjectElements elem = elements [file];
			int elem_x_len = sheets [elem.page].Width / elem.width;
			bool otherFrame = false;

			if (elem.combine != -1) {
				index += index / (elem.combine - 1);
				otherFrame = index % elem.combine == elem.combine - 2;
			}

			Rectangle rect = new Rectangle (
				index % elem_x_len * elem.width,
				elem.y_index + index / elem_x_len * elem.height,
				elem.width,
				elem.height
			);

			Rectangle rect2 = new Rectangle (-1, -1, -1, -1);

			if (otherFrame)
				rect2 = new Rectangle (
					(index + 1) % elem_x_len * elem.width,
					elem.y_index + (index + 1) / elem_x_len * elem.height,
					elem.width,
					elem.height
				);
			sheetIndex = elem.page;
			return new Tuple<Rectangle, Rectangle> (rect, rect2);
		}

		/// <summary>
		/// Returns an empty rectangle when the built-in strip is missing; effect has no such check
		/// and throws through the dictionary indexer instead.
		/// </summary>
		public Rectangle particle (int index)
		{
			if (elements != null && elements.ContainsKey ("Particles")) {
				GameObjectElements elem = elements ["Particles"];
				return new Rectangle (
					index * elem.width,
					elem.y_index,
					elem.width,
					elem.height
				);
			}

			return Rectangle.Empty;
		}

		public Rectangle effect (int index)
		{
			GameObjectElements elem = elements ["StatusEffects"];
			return new Rectangle (
				index * elem.width,
				elem.y_index,
				elem.width,
				elem.height
			);
		}
	}

	/// <summary>
	/// Holds one page's pixels in CPU memory until rasterize uploads them in a single SetData call.
	/// </summary>
	public class SheetInfo
	{
		public Texture2D texture;
		public Color[] data;
		public int last_y;

		public SheetInfo (int size)
		{
			texture = new Texture2D (MainGame.graphicsDevice, size, size);
			data = new Color[size * size];
		}

		/// <summary>
		/// Copies the image row by row at its start row, from column 0. The image must fit inside
		/// the page, or the index runs past data and throws. The temporary texture is disposed
		/// afterwards and its reference cleared.
		/// </summary>
		public void addElement (GameObjectElements elem)
		{
			Color[] _data = new Color[elem.tempTex.Width * elem.tempTex.Height];
			elem.tempTex.GetData (_data);

			for (int y = 0; y < elem.tempTex.Height; y++) {
				for (int x = 0; x < elem.tempTex.Width; x++) {
					data [(y + elem.y_index) * texture.Width + x] = _data [y * elem.tempTex.Width + x];
				}
			}

			last_y = elem.y_index + elem.tempTex.Height;
			elem.tempTex.Dispose ();
			elem.tempTex = null;
		}

		public void rasterize ()
		{
			texture.SetData (data);
		}
	}

	public class GameObjectElements
	{
		public Texture2D tempTex;
		public int y_index, width, height, combine, page;
		public string name;
	}
}
