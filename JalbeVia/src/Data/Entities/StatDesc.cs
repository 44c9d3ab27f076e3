using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data.Entities
{
    /// <summary>
    /// A character class's limit for one stat, read from a Stat element such as
    /// &lt;Stat stat="Attack" max="75"/&gt;; the stat may be a name or a number.
    /// </summary>
    public class StatDesc
    {
        public PlayerStat Stat;
        public int Max;

        public static StatDesc Handle(XElement e)
        {
            return new StatDesc
            {
                Stat = XmlUtils.Attribute(e, "stat").ToEnum<PlayerStat>(),
                Max = int.Parse(XmlUtils.Attribute(e, "max"))
            };
        }
    }
}
