using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics
{
	/// <summary>
	/// The palette texture is never loaded here and stays null.
	/// </summary>
	public class Palettes
	{
		public static GameTexture Stellar;

		public static void LoadContent(ContentManager content, GraphicsDevice device)
		{
		}
	}
}
