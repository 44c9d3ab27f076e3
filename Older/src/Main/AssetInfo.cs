using System.Xml.Linq;
using JalbeVia.Data;

namespace FensaLia.Main
{
    /// <summary>
    /// How the older version cuts one sprite sheet and on which GameObjects page it packs it, read
    /// from an Image element of Images.xml such as
    /// &lt;Image name="Chars8x8" page="0"&gt;&lt;Width&gt;8&lt;/Width&gt;&lt;Height&gt;8&lt;/Height&gt;&lt;/Image&gt;.
    /// Name, Width, Height and Combine are read as the program's AssetData reads them; Page is 0
    /// when absent.
    /// </summary>
    public class AssetInfo
    {
        public string Name;
        public int Width;
        public int Height;
        public int Combine;
        public int Page;

        public AssetInfo(XElement elem)
        {
            AssetData data = AssetData.HandleElement(elem);
            Name = data.Name;
            Width = data.Width;
            Height = data.Height;
            Combine = data.Combine;
            Page = elem.Attribute("page") != null ? int.Parse(elem.Attribute("page").Value) : 0;
        }
    }
}
