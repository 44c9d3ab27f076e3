using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A challenge and its tiers, read from a Challenge element such as
    /// &lt;Challenge id="BabySteps" name="Baby Steps"&gt;&lt;Tier gold="100"&gt;&lt;Description&gt;Reach level 5&lt;/Description&gt;
    /// &lt;Progression&gt;Level @x of 5&lt;/Progression&gt;&lt;/Tier&gt;...&lt;/Challenge&gt;.
    /// Descriptions and Golds hold one entry per tier, in order. A tier's Progression text shows
    /// progress with "@x" standing for the current value; a tier with Check elements lists them
    /// instead (Lists), each done when its byte of the value is non-zero.
    /// </summary>
    public class ChallengeData
    {
        public Challenge Id;
        public string Name;
        public int Tiers;
        public string[] Descriptions;
        public int[] Golds;
        public Dictionary<byte, string> Progression = new Dictionary<byte, string>();
        public Dictionary<byte, string[]> Lists = new Dictionary<byte, string[]>();

        public static ChallengeData HandleElement(XElement e)
        {
            var tiers = e.Elements("Tier").ToArray();
            var data = new ChallengeData
            {
                Id = XmlUtils.Attribute(e, "id").ToEnum<Challenge>(),
                Name = XmlUtils.Attribute(e, "name"),
                Tiers = tiers.Length,
                Descriptions = tiers.Select(a => XmlUtils.String(a, "Description", false) ?? "").ToArray(),
                Golds = tiers.Select(a => int.Parse(XmlUtils.Attribute(a, "gold", false))).ToArray()
            };

            for (var i = 0; i < tiers.Length; i++)
            {
                var progression = XmlUtils.String(tiers[i], "Progression", false);
                if (progression != null)
                    data.Progression[(byte)i] = progression;

                var checks = tiers[i].Elements("Check").Select(a => a.Value).ToArray();
                if (checks.Length > 0)
                    data.Lists[(byte)i] = checks;
            }

            return data;
        }
    }
}
