using System.Linq;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// Sounds an object plays for one action, read from a Sound element such as
    /// &lt;Sound action="Hit"&gt;hit1,hit2&lt;/Sound&gt;; one of Effects is picked each time.
    /// </summary>
    public class SoundEffectData
    {
        public SoundEffectAction Action;
        public string[] Effects;

        public static SoundEffectData Handle(XElement e)
        {
            return new SoundEffectData
            {
                Action = (e.Attribute("action")?.Value ?? "Default").ToEnum<SoundEffectAction>(),
                Effects = StringUtils.FromElementsSplitByComma(e.Value, a => a).ToArray()
            };
        }
    }
}
