/*
 * Acts as a static registry of shared textures and holds helpers that load textures or build them
 * pixel by pixel. Setup disposes the old tile texture and atlas pages, then creates fresh
 * TileSheet and GameObjectSheet objects. Generate builds the procedural textures and loads the
 * named content through Content, which must be assigned first. blank must exist before
 * GameObjectSheet.rasterize, because that method reads it. DrawMaskedSprite draws an atlas frame
 * through MainGame.charMaskEffect, temporarily switching the caller's SpriteBatch to immediate
 * mode.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Engine.Textures
{
	public class TextureLibrary
	{
		public static ContentManager Content;

		public static TileSheet Tiles;
		public static GameObjectSheet GameObjects;

		public static Texture2D MenuBlocker, 
			Progress_cont, Progress_inner, Round_end, Button, Placeholders, PlayerRanks, GuildRanks,
			gold, glory, equipShadow, quest, tab_Inv, tab_Stats, tab_Chars, tab_Map, soundOn, soundOff, chatButton, challengeButton, lockImg,
			aimAssist;

		public static Texture2D tileMask, textile_10;
		public static Texture2D dropShadow, arrow, masks, chatBubble, fade, blank;
			
		public static void Generate(Vector2 size)
		{

			// The expression simplifies to cos(x / 600 · π / 2), so the white is fully opaque at x
			// = 0, about 0.707 at x = 300 and near zero at the right edge. Multiplying the colour
			// scales every channel.
			fade = generate (600, 600, (x, y) => {
				float vX = 1f - (float)( Math.Sin((float)x / 600.0f * Math.PI / 2.0f + Math.PI * 3.0f / 2.0f) + 1 );
				return new Color(255,255,255) * vX;
			});
			blank = generateBlank ();

			gold = texture ("Coin");
			glory = texture ("Glory");
			Progress_cont = texture ("Progress_cont");
			Progress_inner = texture ("Progress_inner");
			Round_end = texture ("Round_end");
			Button = texture ("Button");
			Placeholders = texture ("Placeholders");
			PlayerRanks = texture ("GuildRanks");
			GuildRanks = texture ("Ranks_Guild");
			equipShadow = texture ("Equip_Shadow");
			quest = texture ("Quest");

			tab_Inv = texture ("tab_Inv");
			tab_Stats = texture ("tab_Stats");
			tab_Chars = texture ("tab_Chars");
			tab_Map = texture ("tab_Map");

			soundOn = texture ("SoundOn");
			soundOff = texture ("SoundOff");
			chatButton = texture ("ChatButton");
			challengeButton = texture ("ChallengesButton");

			lockImg = texture ("Lock");
			aimAssist = texture ("aim_assist");

			tileMask = texture ("TileBlendMask");
			dropShadow = texture ("Shadow_m");
			arrow = texture ("Arrow");
			chatBubble = texture ("ChatBubble");

			Texture2D background = texture ("MenuBack");
			Color[] colors = new Color[background.Width * background.Height];
			background.GetData (colors);

			// Copies the top fifth of the menu background, e.g. 80 rows of a 400-row image, by
			// reading the pixel array row-major.
			MenuBlocker = generate (background.Width, (int)(background.Height * 0.2f), (x, y) => {
				return colors[y * background.Width + x];
			});
		}

		/// <summary>
		/// Lays indices out five per row in 12-pixel steps with a 1-pixel offset, scaled by 64. For
		/// example, index 7 gives (25, 13) / 64.
		/// </summary>
		static Vector2 textilePosFromIndex(int i) {
			int x = (i % 5) * 12 + 1;
			int y = (i / 5) * 12 + 1;

			return new Vector2 ((float)x / 64.0f, (float)y / 64.0f);
		}

		/// <summary>
		/// The batch must already be begun, because it is ended first. Immediate mode makes the
		/// effect parameters set before each Draw apply to that draw. The frame is always drawn
		/// from atlas page 1. A negative mask index turns its hasTex flag off.
		/// </summary>
		public static void DrawMaskedSprite (SpriteBatch spriteBatch, string file, Rectangle src, Rectangle alt_src, int mask1, int mask2, Texture2D alt, Vector2 p, float r, Vector2 sc, Color c, bool reverse, float a)
		{
			spriteBatch.End ();
			spriteBatch.Begin (SpriteSortMode.Immediate, BlendState.AlphaBlend, SamplerState.PointClamp, null, MainGame.rasterizerState, MainGame.charMaskEffect);

			MainGame.charMaskEffect.Parameters ["hasTex1"].SetValue (mask1 >= 0);
			MainGame.charMaskEffect.Parameters ["hasTex2"].SetValue (mask2 >= 0);
			MainGame.charMaskEffect.Parameters ["multColor"].SetValue(c.ToVector4());
			MainGame.charMaskEffect.Parameters ["textilePos1"].SetValue(textilePosFromIndex(mask1));
			MainGame.charMaskEffect.Parameters ["textilePos2"].SetValue(textilePosFromIndex(mask2));

			MainGame.charMaskEffect.Parameters ["alpha"].SetValue (a);
			MainGame.charMaskEffect.Parameters["posInTexture"].SetValue(GameObjects.getShaderPosition(src.X, src.Y));

			spriteBatch.Draw (GameObjects.sheets [1], p, src, c, r, Vector2.Zero, sc, (reverse ? SpriteEffects.FlipHorizontally : SpriteEffects.None), 0);
			// An alt_src with X of -1 means sprite found no second frame. Otherwise that frame is
			// drawn beside the first: to the right by the scaled source width, e.g. 88 × 2 = 176,
			// or to the left by its own scaled width when mirrored.
			if (alt_src.X != -1) {
				MainGame.charMaskEffect.Parameters["posInTexture"].SetValue(GameObjects.getShaderPosition(alt_src.X, alt_src.Y));
				spriteBatch.Draw (alt == null ? GameObjects.sheets [1] : alt, 
					p + new Vector2 ((reverse ? -(int)(alt_src.Width * sc.X): (int)(src.Width * sc.X)), 0), alt_src, 
					c, r, Vector2.Zero, sc, reverse ? SpriteEffects.FlipHorizontally : SpriteEffects.None, 0);
			}

			// Restarts the batch in deferred mode without the effect, so any settings the caller's
			// earlier Begin used are not restored.
			spriteBatch.End ();
			spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, null, MainGame.rasterizerState);
		}

		public static void Setup ()
		{
			// Disposes the textures of the previous instances before replacing them, so Setup can
			// be called again.
			if (Tiles != null)
				Tiles.root.Dispose ();

			Tiles = new TileSheet (VersionControl.LoadImage ("Tiles_8x8.png"));
			
			if (GameObjects != null && GameObjects.sheets != null) {
				for (int i = 0; i < GameObjects.sheets.Length; i ++) {
					GameObjects.sheets[i].Dispose ();
				}
			}

			GameObjects = new GameObjectSheet ();
		}

		public static Texture2D texture (String file, int index)
		{
			if (file == "Blank")
				return blank;
			
			return Content.Load<Texture2D> (file + "-" + index);
		}

		public static Texture2D texture (String directory, String file)
		{
			return Content.Load<Texture2D> (directory + "/" + file);
		}

		/// <summary>
		/// Loads count consecutive indices starting at index × count, e.g. index 2 with count 4
		/// loads 8 to 11.
		/// </summary>
		public static Texture2D[] textureArray (String file, int index, int count)
		{
			Texture2D[] rtn = new Texture2D[count];

			for (int i = 0; i < count; i++)
				rtn [i] = texture (file, index * count + i);

			return rtn;
		}

		public static Texture2D texture (String file)
		{
			return Content.Load<Texture2D> (file);
		}

		public static Texture2D generateSmallSquare ()
		{
			Texture2D result = new Texture2D (MainGame.graphicsDevice, 1, 1);
			// Four bytes set to 255 make one opaque white pixel.
			result.SetData<byte> (new byte[]{ 255, 255, 255, 255 });
			return result;
		}

		public static Texture2D generateBlank ()
		{
			Texture2D result = new Texture2D (MainGame.graphicsDevice, 1, 1);
			// Scaling by 0 makes the single pixel fully transparent.
			result.SetData<Color> (new Color[]{ new Color (0, 0, 0) * 0 });
			return result;
		}

		/// <summary>
		/// The texture side is twice the radius, truncated; pixels within the radius of (radius,
		/// radius) are white and all others black.
		/// </summary>
		public static Texture2D generateCircle (float radius)
		{
			return generate ((int)(radius * 2.0f), (int)(radius * 2.0f), (x, y) => {
				double dx = (float)x - radius;
				double dy = (float)y - radius;
				double d = Math.Sqrt((dx * dx) + (dy * dy));

				return (d <= radius) ? Color.White : Color.Black;
			});
		}

		/// <summary>
		/// Calls func once per pixel in row-major order and uploads the result with a single
		/// SetData.
		/// </summary>
		public static Texture2D generate (int width, int height, ProcessPixel func)
		{
			Texture2D result = new Texture2D (MainGame.graphicsDevice, width, height);
			Color[] colors = new Color[width * height];

			for (int y = 0; y < height; y++) {
				for (int x = 0; x < width; x++) {
					colors[y * width + x] = func (x, y);
				}
			}

			result.SetData (colors);
			return result;
		}
	}
}
