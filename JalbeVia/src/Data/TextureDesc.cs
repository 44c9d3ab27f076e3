using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// One animated sprite of an object, read from a Texture element. Move, Attack and Still list
    /// the frame indexes of each state (null when the state has no element); Fps, StillFps and
    /// AttackFps are the seconds each frame shows, repeated when shorter than the frame list.
    /// X, Y, Width and Height give an explicit sheet area (all -1 when not given); Id groups
    /// textures of one 3D model face.
    /// </summary>
    public class TextureDesc
    {
        public int Id;
        public int X = -1;
        public int Y = -1;
        public int Width = -1;
        public int Height = -1;
        public int[] Move;
        public int[] Attack;
        public int[] Still;
        public double[] Fps;
        public double[] StillFps;
        public double[] AttackFps;
        /// <summary>
        /// "still", "move" or "attack" keeps the animation in that state; empty for none.
        /// </summary>
        public string Force;

        /// <summary>
        /// Frame lists are comma separated and may be hex ("0x1F") or decimal.
        /// </summary>
        public static TextureDesc Handle(XElement e)
        {
            return new TextureDesc
            {
                Id = int.Parse(XmlUtils.Attribute(e, "id", false)),
                X = int.Parse(e.Attribute("x")?.Value ?? "-1"),
                Y = int.Parse(e.Attribute("y")?.Value ?? "-1"),
                Width = int.Parse(e.Attribute("w")?.Value ?? "-1"),
                Height = int.Parse(e.Attribute("h")?.Value ?? "-1"),
                Move = Frames(e, "Move"),
                Attack = Frames(e, "Attack"),
                Still = Frames(e, "Still"),
                Fps = Delays(e, "Fps"),
                StillFps = Delays(e, "StillFps"),
                AttackFps = Delays(e, "AttackFps"),
                Force = XmlUtils.String(e, "Force", false) ?? ""
            };
        }

        private static int[] Frames(XElement e, string name)
        {
            var value = XmlUtils.String(e, name, false);
            if (value == null)
                return null;
            return StringUtils.FromElementsSplitByComma(value, a => (int)StringUtils.ParseShort(a)).ToArray();
        }

        /// <summary>
        /// A missing list is a single delay of 0.4 seconds.
        /// </summary>
        private static double[] Delays(XElement e, string name)
        {
            var value = XmlUtils.String(e, name, false);
            if (value == null)
                return new[] { 0.4 };
            return StringUtils.FromElementsSplitByComma(value, a => double.Parse(a, CultureInfo.InvariantCulture)).ToArray();
        }
    }
}
