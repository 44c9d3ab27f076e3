/*
 * Reads the fields shared by placed, non-item objects: a path-blocking flag, a name-display flag,
 * an effect string, a height and a texture. The flags are set by element presence alone, and
 * Height stays 0 when no Height element is given.
 */
using System;
using FensaLia.Data;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Graphics;
using System.Globalization;

namespace FensaLia.Data
{
    public class StaticObjectStruct : ObjStruct
    {
        public int[] Random = new int[1];
        public bool BlocksPath;
        public bool ShowsName;
        public Texture Texture;
        public string Effect = "";
        public double Height;

        public override string handles { get { return "StaticObject"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            // Random starts as only this object's own Index, and a Random element replaces it with
            // a hex list, so "A,B" gives {10, 11}.
            Random[0] = Index;
            if (elem.Element("Random") != null)
            {
                Random = Utils.componentsSplitByComma<int>(elem.Element("Random").Value, delegate(String a) { return int.Parse(a, System.Globalization.NumberStyles.HexNumber); });
            }
            BlocksPath = elem.Element("BlocksPath") != null;
            ShowsName = elem.Element("ShowsName") != null;
            if (elem.Element("Effect") != null)
            {
                Effect = elem.Element("Effect").Value;
            }
            if (elem.Element("Texture") != null)
            {
                Texture = new Texture(elem.Element("Texture"));
            }
            else
            {
                // Without a Texture element, a texture is built from this object's Index alone.
                Texture = new Texture(new int[] { Index });
            }

            if (elem.Element("Height") != null)
            {
                Height = ObjStruct.parseDouble(elem.Element("Height").Value);
            }
        }
    }
}
