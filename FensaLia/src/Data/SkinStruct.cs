/*
 * Item struct reported as "Skin". CharType is read from a hexadecimal CharacterType element, so
 * "30E" gives 782. Effect copies the text of an Effect element or stays empty, and Generator is
 * set by the element's presence alone.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace FensaLia.Data
{
    public class SkinStruct : ItemStruct
    {
        public short CharType;
        public bool Generator;
        public String Effect = "";

        public override string handles { get { return "Skin"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            Generator = elem.Element("Generator") != null;
            if(elem.Element("CharacterType") != null)
            {
                CharType = short.Parse(elem.Element("CharacterType").Value, System.Globalization.NumberStyles.HexNumber);
            }
            if (elem.Element("Effect") != null)
            {
                Effect = elem.Element("Effect").Value;
            }
        }
    }
}
