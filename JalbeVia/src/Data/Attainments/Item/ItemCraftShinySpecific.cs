/*
 * Attainment class naming one item in a required Item child; parsing throws ItemNotFoundException
 * unless GameData.Shared.ItemsId already holds that name, so items must be loaded beforehand.
 */
using System.Xml.Linq;
using JalbeVia.Exceptions;
using JalbeVia.Tools;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Item
{
    public class ItemCraftShinySpecific : AttainmentClass
    {
        public string Item { get; set; }
        public override AttainmentType Attainment => AttainmentType.ItemCraftShinySpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            Item = XmlUtils.String(e, "Item", true);

            if(!GameData.Shared.ItemsId.ContainsKey( Item ))
                throw new ItemNotFoundException( Item );
        }
    }
}
