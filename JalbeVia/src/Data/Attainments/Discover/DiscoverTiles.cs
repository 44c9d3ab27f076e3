/*
 * Attainment reporting DiscoverTiles; its Parse override only defers to the base class and adds no
 * fields.
 */
namespace JalbeVia.Data.Attainments.Discover
{
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DiscoverTiles : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DiscoverTiles;

        public override void Parse(XElement e)
        {
            base.Parse(e);
        }
    }
}
