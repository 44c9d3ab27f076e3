/*
 * Loads bitmap fonts through the content pipeline and binds each to a game texture, exposing the
 * results as shared static fonts. Init sets FontTexture and builds Jaunt and Jaunt32 from the UI
 * texture. Each GameFont wraps a ModifiableFont struct that holds the loaded BitmapFont, and
 * GetFont passes that font through both layers.
 */
using Microsoft.Xna.Framework.Content;
using MonoGame.Extended.BitmapFonts;
using FensaLia.Data;

namespace FensaLia.Graphics
{
    public class GameFont
    {
        public static GameFont Jaunt;
        public static GameFont Jaunt32;

        public static GameTexture FontTexture;

        public float LineHeight;
        private ModifiableFont _base;

        /// <summary>
        /// LineHeight is copied once here, so later changes to the font do not update it.
        /// </summary>
        public GameFont(ContentManager content, string file, GameTexture texture)
        {
            _base = TryLoadFont(content, file, texture).Value;
            LineHeight = _base.GetFont().LineHeight;
        }

        public static void Init(Microsoft.Xna.Framework.Content.ContentManager content)
        {
            // Reads TextureManager.LocalTextures.UI, so local textures must be loaded before Init
            // runs.
            FontTexture = TextureManager.LocalTextures.UI;
            Jaunt = new GameFont(content, "Fonts/Jaunt", TextureManager.LocalTextures.UI);
            Jaunt32 = new GameFont(content, "Fonts/Jaunt-32", TextureManager.LocalTextures.UI);
        }

        /// <summary>
        /// Any exception from loading or wrapping is caught and reported as null.
        /// </summary>
        private static ModifiableFont? TryLoadFont(ContentManager content, string file, GameTexture texture)
        {
            try
            {
                return new ModifiableFont(
                    content,
                    content.Load<BitmapFont>(file),
                    file,
                    texture
                );
            }
            catch
            {
                return null;
            }
        }

        public BitmapFont GetFont()
        {
            return _base.GetFont();
        }

        private struct ModifiableFont
        {
            private readonly BitmapFont _base;

            public ModifiableFont(ContentManager content, BitmapFont baseFont, string file, GameTexture texture)
            {
                _base = baseFont;
                // Both fonts built by Init get the UI texture through this call.
                _base.SetTexture(texture);
            }

            /// <summary>
            /// Returns the stored reference, so callers and this wrapper share one BitmapFont
            /// object.
            /// </summary>
            public BitmapFont GetFont()
            {
                return _base;
            }

            private static BitmapFont TryLoadFont(ContentManager content, string file)
            {
                try
                {
                    return content.Load<BitmapFont>(file);
                }
                catch
                {
                    return null;
                }
            }
        }
    }
}
