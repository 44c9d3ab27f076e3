using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data.Map
{
    /// <summary>
    /// A ground tile, read from a Ground element. Index is the tile's frame in the tile sheet;
    /// RandomTile lists variant frames, one picked per cell (empty for none). Blend is the tile's
    /// blend priority: a neighbour with a higher Blend is drawn over this tile's edge using the
    /// mask BlendIndex[0]. Sink is how much of an object standing on it is hidden (0 to 1),
    /// Speed multiplies walking speed. Tiles with the same AnimationHash animate in step.
    /// </summary>
    public class TileData : GameObjectData
    {
        public bool NoWalk;
        public float Sink;
        public bool Slides;
        public double Speed;
        public int Blend;
        public int[] BlendIndex;
        public int[] RandomTile;
        public string AnimationHash;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            NoWalk = ElementExists(element, "NoWalk");
            Sink = ParseFloat(ElementValue(element, "Sink", "0"));
            Slides = ElementExists(element, "Slides");
            Speed = double.Parse(ElementValue(element, "Speed", "1"), CultureInfo.InvariantCulture);
            Blend = int.Parse(ElementValue(element, "Blend", "0"));
            BlendIndex = StringUtils.FromElementsSplitByComma(ElementValue(element, "BlendIndex", "0"), ParseInt).ToArray();
            RandomTile = StringUtils.FromElementsSplitByComma(ElementValue(element, "RandomTile", ""), ParseInt).ToArray();
            AnimationHash = ElementValue(element, "AnimationHash", File);
        }
    }
}
