/*
 * Game object data that adds TakeOnly, true when a TakeOnly child element is present.
 */
using System.Xml.Linq;

namespace JalbeVia.Data.Containers
{
    public class ContainerData : GameObjectData
    {
        public bool TakeOnly;
        public override void Parse(XElement element)
        {
            base.Parse(element);
            TakeOnly = ElementExists(element, "TakeOnly");
        }
    }
}
