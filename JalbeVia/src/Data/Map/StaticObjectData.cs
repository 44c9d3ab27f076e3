using System.Linq;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data.Map
{
    /// <summary>
    /// A placed map object such as a tree, wall or sign. RandomIndex lists variant frames, one
    /// picked per object (just Index when not given). BlocksPath stops walking through it.
    /// ShowsName draws the object's name above it, with the label's vertical origin, height
    /// and paragraph width given by the ShowsName attributes origin, scale and width.
    /// </summary>
    public class StaticObjectData : GameObjectData
    {
        public int[] RandomIndex;
        public bool BlocksPath;
        public bool ShowsName;
        public float ShowsNameOrigin;
        public float ShowsNameScale;
        public float ShowsNameWidth;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            RandomIndex = StringUtils.FromElementsSplitByComma(ElementValue(element, "RandomIndex", Index.ToString()), ParseInt).ToArray();
            BlocksPath = ElementExists(element, "BlocksPath");
            ShowsName = ElementExists(element, "ShowsName");
            var showsName = element.Element("ShowsName");
            ShowsNameOrigin = ParseFloat(AttributeValue(showsName, "origin", "0"));
            ShowsNameScale = ParseFloat(AttributeValue(showsName, "scale", "0.5"));
            ShowsNameWidth = ParseFloat(AttributeValue(showsName, "width", "10"));
        }
    }
}
