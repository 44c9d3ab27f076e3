/*
 * Reads ground tile definitions. The walk, sink and slide flags come from element presence, and
 * Damage and Blend are decimal numbers that default to 0. Speed defaults to 1 unless a Speed
 * element is given. Color keeps the struct default, all channels zero, when there is no Color
 * element.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

using Color = Microsoft.Xna.Framework.Color;

namespace FensaLia.Data
{
    public class TileStruct : ObjStruct
    {
        public bool NoWalk;
        public short Damage;
        public int[] Random;
        public int Blend;
        public double Speed = 1;
        public bool Sinks;
        public bool Slides;
        public Color Color;

        public override string handles { get { return "Tile"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            NoWalk = elem.Element("NoWalk") != null;
            Sinks = elem.Element("Sinks") != null;
            Slides = elem.Element("Slides") != null;
            Damage = elem.Element("Damage") != null ? short.Parse(elem.Element("Damage").Value) : (short)0;
            // RandomTile gives a hex list of tile variants, so "1,2A" yields {1, 42}; without it
            // the list holds only this tile's Index.
            Random = elem.Element("RandomTile") != null ? Utils.componentsSplitByComma<int>(elem.Element("RandomTile").Value, delegate(String i) { return int.Parse(i, System.Globalization.NumberStyles.HexNumber); }) : new int[1] { Index };
            if (elem.Element("Blend") != null)
            {
                Blend = int.Parse(elem.Element("Blend").Value);
            }
            if (elem.Element("Speed") != null)
            {
                Speed = ObjStruct.parseDouble(elem.Element("Speed").Value);
            }
            if (elem.Element("Color") != null)
            {
                // Color is read as six hex digits in the order RRGGBB, so "FF8000" gives red 255,
                // green 128 and blue 0; a shorter string throws.
                string colorId = elem.Element("Color").Value;
                int r = int.Parse(colorId.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                int g = int.Parse(colorId.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                int b = int.Parse(colorId.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
                Color = new Color(r, g, b);
            }
        }
    }
}
