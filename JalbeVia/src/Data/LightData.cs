using System.Globalization;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A light kind, read from a Light element of the Lights file. Color is 0xRRGGBB. The light
    /// pulses between MaxShrink and MaxGrow times its Size at GrowSpeed and ShrinkSpeed (no
    /// pulse when both are 0); RandomStartSize starts it at a random point of the pulse.
    /// </summary>
    public class LightData
    {
        public short Type;
        public string Id;
        public int Color;
        public float Intensity;
        public float Radius;
        public float LinearFallOff;
        public float QuadraticFallOff;
        public float MinIntensity;
        public float MaxIntensity;
        public float Size;
        public bool RandomStartSize;
        public float MaxGrow;
        public float MaxShrink;
        public float GrowSpeed;
        public float ShrinkSpeed;

        public static LightData HandleElement(XElement e)
        {
            return new LightData
            {
                Type = StringUtils.ParseShort(XmlUtils.Attribute(e, "type")),
                Id = XmlUtils.Attribute(e, "id"),
                Color = ColorParser.ParseInt(XmlUtils.String(e, "Color", false) ?? "FFFFFF"),
                Intensity = Float(e, "Intensity", 1),
                Radius = Float(e, "Radius", 1),
                LinearFallOff = Float(e, "LinearFallOff", 0),
                QuadraticFallOff = Float(e, "QuadraticFallOff", 1),
                MinIntensity = Float(e, "MinIntensity", 1),
                MaxIntensity = Float(e, "MaxIntensity", 1),
                Size = Float(e, "Size", 256),
                RandomStartSize = XmlUtils.Exists(e, "RandomStartSize"),
                MaxGrow = Float(e, "MaxGrow", 1),
                MaxShrink = Float(e, "MaxShrink", 1),
                GrowSpeed = Float(e, "GrowSpeed", 0),
                ShrinkSpeed = Float(e, "ShrinkSpeed", 0)
            };
        }

        private static float Float(XElement e, string name, float defaultValue)
        {
            var value = XmlUtils.String(e, name, false);
            return value == null ? defaultValue : float.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
