using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

// Stand-in for MonoGame.Extended's BitmapFontReader, not the library: MonoGame.Extended is not
// served here. It reads the XNB layout that library's content pipeline writes for a bitmap font,
// so content.Load<BitmapFont>(...) works.
namespace MonoGame.Extended.BitmapFonts
{
    /// <summary>
    /// Reads a BitmapFont from an XNB: the font's texture asset names, the line height, the glyph
    /// regions (code point, texture index, rectangle, offsets, advance) and the kerning pairs, all
    /// as Int32 (names as strings). Texture names are relative to the font asset.
    /// </summary>
    public class BitmapFontReader : ContentTypeReader<BitmapFont>
    {
        /// <summary>
        /// The reader name MonoGame.Extended's pipeline writes into font XNBs; it is mapped to this
        /// reader when the module loads, since that assembly is not here. Disposing a Game clears
        /// the mapping, so a game host maps it again when it is made.
        /// </summary>
        public const string ExtendedReaderName = "MonoGame.Extended.BitmapFonts.BitmapFontReader, MonoGame.Extended";

        [ModuleInitializer]
        public static void Register()
        {
            ContentTypeReaderManager.AddTypeCreator(ExtendedReaderName, () => new BitmapFontReader());
        }

        protected override BitmapFont Read(ContentReader reader, BitmapFont existingInstance)
        {
            var textureAssetCount = reader.ReadInt32();
            var textures = new GameTexture[textureAssetCount];
            for (var i = 0; i < textureAssetCount; i++)
            {
                var assetName = GetRelativeAssetName(reader, reader.ReadString());
                var texture = reader.ContentManager.Load<Texture2D>(assetName);
                textures[i] = new GameTexture(assetName, -1, texture, reader.GetGraphicsDevice(), false);
            }

            var lineHeight = reader.ReadInt32();
            var regionCount = reader.ReadInt32();
            var regions = new BitmapFontRegion[regionCount];
            var characterMap = new Dictionary<int, BitmapFontRegion>();
            for (var r = 0; r < regionCount; r++)
            {
                var character = reader.ReadInt32();
                var textureIndex = reader.ReadInt32();
                var x = reader.ReadInt32();
                var y = reader.ReadInt32();
                var width = reader.ReadInt32();
                var height = reader.ReadInt32();
                var xOffset = reader.ReadInt32();
                var yOffset = reader.ReadInt32();
                var xAdvance = reader.ReadInt32();
                var texture = textureIndex >= 0 && textureIndex < textures.Length ? textures[textureIndex] : null;
                regions[r] = new BitmapFontRegion(texture, character, new Rectangle(x, y, width, height), xOffset, yOffset, xAdvance);
                characterMap[character] = regions[r];
            }

            var kerningsCount = reader.ReadInt32();
            for (var k = 0; k < kerningsCount; k++)
            {
                var first = reader.ReadInt32();
                var second = reader.ReadInt32();
                var amount = reader.ReadInt32();
                if (characterMap.TryGetValue(first, out var region))
                    region.Kernings[second] = amount;
            }

            return new BitmapFont(reader.AssetName, regions, lineHeight);
        }

        /// <summary>
        /// Resolves a name written relative to the font asset's folder into a content asset name.
        /// </summary>
        private static string GetRelativeAssetName(ContentReader reader, string relativeName)
        {
            var assetDirectory = Path.GetDirectoryName(reader.AssetName) ?? "";
            var combined = Path.Combine(assetDirectory, relativeName).Replace('\\', '/');
            var parts = new List<string>();
            foreach (var part in combined.Split('/'))
            {
                if (part == "..")
                {
                    if (parts.Count > 0)
                        parts.RemoveAt(parts.Count - 1);
                }
                else if (part != "." && part.Length > 0)
                    parts.Add(part);
            }
            return string.Join("/", parts);
        }
    }
}
