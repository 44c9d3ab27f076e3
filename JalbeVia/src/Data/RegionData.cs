using System.Xml.Linq;
using JalbeVia.Structures;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A map region kind, read from a Region element such as
    /// &lt;Region type="0x01" id="Spawn"&gt;&lt;Color&gt;00FF00&lt;/Color&gt;&lt;/Region&gt;;
    /// Color is the swatch shown in the map editor.
    /// </summary>
    public class RegionData
    {
        public RegionType Type;
        public string Name;
        public GameColor Color;

        public static RegionData HandleElement(XElement e)
        {
            return new RegionData
            {
                Type = (RegionType)StringUtils.ParseShort(XmlUtils.Attribute(e, "type")),
                Name = XmlUtils.Attribute(e, "id"),
                Color = ColorParser.Parse(XmlUtils.String(e, "Color", false) ?? "FFFFFF")
            };
        }
    }
}
