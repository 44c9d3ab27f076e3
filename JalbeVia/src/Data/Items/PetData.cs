/*
 * Adds a Generator flag. This field hides ItemData.Generator, and both are set from the same
 * element, so they end up equal.
 */
#region

using System.Xml.Linq;

#endregion

namespace JalbeVia.Data.Items
{
    public class PetData : ItemData
    {
        public bool Generator;

        public override void Parse(XElement element)
        {
            base.Parse(element);
            Generator = ElementExists(element, "Generator");
        }
    }
}
