/*
 * Item struct reported as "MysteryBox" that reads Items as comma-separated hexadecimal type
 * numbers, so "10,1F" gives {16, 31}. Items stays null without the element and is empty when the
 * element is empty.
 */
using System;
using System.Xml.Linq;
using System.Globalization;

namespace FensaLia.Data
{
    public class MysteryBoxStruct : ItemStruct
    {
        public short[] Items;

        public override string handles { get { return "MysteryBox"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            if (elem.Element("Items") != null)
            {
                Items = Utils.componentsSplitByComma<short>(elem.Element("Items").Value, delegate(String a) { return short.Parse(a, NumberStyles.HexNumber); });
            }
        }
    }
}
