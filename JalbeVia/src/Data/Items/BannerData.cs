using System.Xml.Linq;

namespace JalbeVia.Data.Items
{
    /// <summary>
    /// A guild banner item; Level is the guild level it belongs to (one banner per level).
    /// </summary>
    public class BannerData : ItemData
    {
        public int Level;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Level = int.Parse(ElementValue(element, "Level", "0"));
        }
    }
}
