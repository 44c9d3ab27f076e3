using System;
using System.IO;

namespace ContentGen
{
    /// <summary>
    /// Writes an uncompressed XNB file for DesktopGL (format version 5): the header, the list of
    /// type readers, no shared resources, and the primary object written by the caller.
    /// </summary>
    public static class Xnb
    {
        public const string Texture2DReader = "Microsoft.Xna.Framework.Content.Texture2DReader";
        public const string EffectReader = "Microsoft.Xna.Framework.Content.EffectReader";
        public const string SoundEffectReader = "Microsoft.Xna.Framework.Content.SoundEffectReader";
        public const string SongReader = "Microsoft.Xna.Framework.Content.SongReader";
        public const string Int32Reader = "Microsoft.Xna.Framework.Content.Int32Reader";
        public const string BitmapFontReader = "MonoGame.Extended.BitmapFonts.BitmapFontReader, MonoGame.Extended";

        /// <summary>
        /// The primary object is read with the first reader in the list; writeObject writes its
        /// data, and writes the reader index (plus one) of any nested object itself.
        /// </summary>
        public static void Write(string path, string[] readers, Action<BinaryWriter> writeObject)
        {
            using var body = new MemoryStream();
            using (var w = new BinaryWriter(body, System.Text.Encoding.UTF8, true))
            {
                w.Write7BitEncodedInt(readers.Length);
                foreach (var reader in readers)
                {
                    w.Write(reader);
                    w.Write(0);
                }

                w.Write7BitEncodedInt(0);
                w.Write7BitEncodedInt(1);
                writeObject(w);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using var file = File.Create(path);
            using var fw = new BinaryWriter(file);
            fw.Write((byte)'X');
            fw.Write((byte)'N');
            fw.Write((byte)'B');
            fw.Write((byte)'d');
            fw.Write((byte)5);
            fw.Write((byte)0);
            fw.Write((int)(10 + body.Length));
            fw.Write(body.ToArray());
        }

        /// <summary>
        /// A Texture2D in SurfaceFormat.Color with one mip level; pixels are RGBA bytes, row by row
        /// from the top.
        /// </summary>
        public static void WriteTexture(string path, int width, int height, byte[] rgba)
        {
            Write(path, new[] { Texture2DReader }, w =>
            {
                w.Write(0);
                w.Write(width);
                w.Write(height);
                w.Write(1);
                w.Write(rgba.Length);
                w.Write(rgba);
            });
        }
    }
}
