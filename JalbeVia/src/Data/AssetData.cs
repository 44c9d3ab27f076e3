using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// How one sprite sheet is cut, read from an Image element such as
    /// &lt;Image name="Chars8x8"&gt;&lt;Width&gt;8&lt;/Width&gt;&lt;Height&gt;8&lt;/Height&gt;&lt;/Image&gt;:
    /// frames are Width by Height pixels. When Combine is above 0, every Combine-th frame is drawn
    /// two frames wide; -1 (the default) turns this off. Offset shifts the frames.
    /// </summary>
    public class AssetData
    {
        public string Name;
        public int Width;
        public int Height;
        public int Combine;
        public int Offset;

        public static AssetData HandleElement(XElement e)
        {
            return new AssetData
            {
                Name = XmlUtils.Attribute(e, "name"),
                Width = XmlUtils.Int(e, "Width"),
                Height = XmlUtils.Int(e, "Height"),
                Combine = XmlUtils.Int(e, "Combine", -1),
                Offset = XmlUtils.Int(e, "Offset", 0)
            };
        }
    }
}
