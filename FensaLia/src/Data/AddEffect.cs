/*
 * Builds one effect entry from an XML element. The element's text becomes the byte Effect, and the
 * optional time, area and amount attributes override Time (default 1000), Area and Amount (default
 * 0).
 */
using System;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class AddEffect
    {
        public int Area;
        public int Amount;
        public int Time = 1000;
        public byte Effect = 29;

        public AddEffect(XElement elem)
        {
            Effect = byte.Parse(elem.Value);
            if (elem.Attribute("time") != null)
            {
                Time = int.Parse(elem.Attribute("time").Value);
            }
            if (elem.Attribute("area") != null)
            {
                Area = int.Parse(elem.Attribute("area").Value);
            }
            if (elem.Attribute("amount") != null)
            {
                Amount = int.Parse(elem.Attribute("amount").Value);
            }
        }
    }
}
