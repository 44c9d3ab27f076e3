/*
 * Pairs a crop direction with a fraction; the constructor starts it at 1, while default(CropData)
 * has 0.
 */
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Graphics.Data
{
    public struct CropData
    {
        public CropDirection Direction;
        public float Percent;

        public CropData(CropDirection direction)
        {
            Direction = direction;
            Percent = 1;
        }
    }
}
