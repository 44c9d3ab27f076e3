using System.Collections.Generic;
using JalbeVia.Tools;

namespace FensaLia.Data
{
    /// <summary>
    /// The index of the packed game sheets: each asset name with the page and rectangle it takes.
    /// Stored as an Int32 count, then per asset a String16 name and Int32 page, x, y, width and
    /// height.
    /// </summary>
    public class GameSheetDescriptor
    {
        public readonly Dictionary<string, GameSheet> Sheets = new Dictionary<string, GameSheet>();

        /// <summary>
        /// Adds the entries read from r; a repeated name keeps the last entry.
        /// </summary>
        public void Read(ByteReader r)
        {
            var count = r.ReadInt32();
            for (var i = 0; i < count; i++)
            {
                var name = r.ReadString16();
                var sheet = new GameSheet
                {
                    Page = r.ReadInt32(),
                    X = r.ReadInt32(),
                    Y = r.ReadInt32(),
                    Width = r.ReadInt32(),
                    Height = r.ReadInt32()
                };
                sheet.MaxX = sheet.X + sheet.Width;
                sheet.MaxY = sheet.Y + sheet.Height;
                Sheets[name] = sheet;
            }
        }
    }
}
