/*
 * Describes one sprite-sheet region by its tile size, columns per row, sheet and texture. It is
 * built either from loaded asset data plus its sheet, or from a bare texture that is treated as a
 * single sheet covering the whole image, with Combine set to -1.
 */
using System;
using JalbeVia.Data;
using FensaLia.Graphics;

namespace FensaLia.Data {
    public struct AssetInfo {
        public int Width;
        public int Height;
        public int Combine;
        public int LengthX;
        public int Offset;
        public GameSheet Sheet;
        public GameTexture Texture;

        public AssetInfo(AssetData data, GameSheet sheet, GameTexture texture) {
            Width = data.Width;
            Height = data.Height;
            Combine = data.Combine;
            // Columns per sheet row round up, so a partial last column still counts: a sheet 100
            // wide with 8-wide tiles gives 12.5, which becomes 13.
            LengthX = (int) Math.Ceiling((float) sheet.Width / (float) Width);
            Offset = data.Offset;
            Sheet = sheet;
            Texture = texture;
        }

        public AssetInfo(int width, int height, int lengthX, GameTexture texture) {
            Width = width;
            Height = height;
            LengthX = lengthX;
            Combine = -1;
            Offset = 0;
            Sheet = new GameSheet {
                X = 0,
                Y = 0,
                Width = texture.Point.Width,
                Height = texture.Point.Height,
                MaxX = texture.Point.Width,
                MaxY = texture.Point.Height
            };
            Texture = texture;
        }
    }
}
