using System.Xml.Linq;
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// A tab of the emote or title list, read from a Filter element such as
    /// &lt;Filter name="Dances" position="2"&gt;&lt;Icon&gt;Dance Emote&lt;/Icon&gt;&lt;/Filter&gt;.
    /// Items name their filter in their Filter element. Tabs are ordered by Position; Admin tabs
    /// are for admins only. Icon is the id of the item or object shown on the tab.
    /// </summary>
    public class FilterData
    {
        /// <summary>
        /// Name of the tab made by MakeAllFilter.
        /// </summary>
        public const string All_Filter_Name = "All";

        public string Name;
        public string Icon;
        public int Position;
        public bool Admin;

        public static FilterData HandleElement(XElement e)
        {
            return new FilterData
            {
                Name = XmlUtils.Attribute(e, "name"),
                Position = int.Parse(XmlUtils.Attribute(e, "position", false)),
                Icon = XmlUtils.String(e, "Icon", false) ?? "",
                Admin = XmlUtils.Exists(e, "Admin")
            };
        }

        /// <summary>
        /// The "All" tab, which shows every entry; it sorts before the loaded filters.
        /// </summary>
        public static FilterData MakeAllFilter(string icon)
        {
            return new FilterData
            {
                Name = All_Filter_Name,
                Icon = icon,
                Position = int.MinValue,
                Admin = false
            };
        }
    }
}
