using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A player title, read from a Title element of the Titles file such as
    /// &lt;Title type="0x01" id="Champion"&gt;&lt;Icon&gt;Gold Shield&lt;/Icon&gt;&lt;Color&gt;FFD700&lt;/Color&gt;&lt;/Title&gt;.
    /// Id is the title text, Icon the id of the item or object drawn beside it, Color 0xRRGGBB.
    /// </summary>
    public class TitleData
    {
        public short Type;
        public string Id;
        public string Icon;
        public int Color;

        public static TitleData HandleElement(XElement e)
        {
            return new TitleData
            {
                Type = StringUtils.ParseShort(XmlUtils.Attribute(e, "type")),
                Id = XmlUtils.Attribute(e, "id"),
                Icon = XmlUtils.String(e, "Icon", false) ?? "",
                Color = ColorParser.ParseInt(XmlUtils.String(e, "Color", false) ?? "FFFFFF")
            };
        }
    }
}
