using System.Globalization;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A light attached to an object: the id of a LightData and its offset from the object,
    /// read from a Light element such as &lt;Light id="Torch" x="0" y="0.5" z="1"/&gt;.
    /// </summary>
    public class LightDesc
    {
        public string Id;
        public float X;
        public float Y;
        public float Z;

        public static LightDesc Handle(XElement e)
        {
            return new LightDesc
            {
                Id = XmlUtils.Attribute(e, "id"),
                X = float.Parse(e.Attribute("x")?.Value ?? "0", CultureInfo.InvariantCulture),
                Y = float.Parse(e.Attribute("y")?.Value ?? "0", CultureInfo.InvariantCulture),
                Z = float.Parse(e.Attribute("z")?.Value ?? "0", CultureInfo.InvariantCulture)
            };
        }
    }
}
