using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data.Map.Activatable
{
    /// <summary>
    /// A map object the player can use through a panel (portals, shops, graves and so on).
    /// Title heads the panel (the object's id when blank) and Button labels its button; a
    /// ButtonImage element (file and index attributes) gives the button a sprite, and a
    /// ButtonImage2 element adds a second button.
    /// </summary>
    public class ActivatableObjectData : StaticObjectData
    {
        public string Title;
        public string Button;
        public string ImageTexture;
        public short ImageIndex;
        public string ImageTexture2;
        public short ImageIndex2;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Title = ElementValue(element, "Title", "");
            Button = ElementValue(element, "Button", "Enter");
            var image = element.Element("ButtonImage");
            ImageTexture = AttributeValue(image, "file", "");
            ImageIndex = StringUtils.ParseShort(AttributeValue(image, "index", "0"));
            var image2 = element.Element("ButtonImage2");
            ImageTexture2 = AttributeValue(image2, "file", "");
            ImageIndex2 = StringUtils.ParseShort(AttributeValue(image2, "index", "0"));
        }
    }
}
