/*
 * Attainment class naming one game object in a required Enemy child; parsing throws
 * GameObjectNotFoundException unless GameData.Shared.ObjectsId already holds that name, so object
 * data must load before attainments.
 */
using System.Xml.Linq;
using JalbeVia.Exceptions;
using JalbeVia.Tools;
using DarzaInternalNet.Attainments;

namespace JalbeVia.Data.Attainments.Item
{
    public class ItemLootFromEnemy : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.ItemLootFromEnemy;
        public string Enemy { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            Enemy = XmlUtils.String(e, "Enemy", true);

            // Check to see if object exists.
            if(!GameData.Shared.ObjectsId.ContainsKey(Enemy))
                throw new GameObjectNotFoundException(Enemy);
        }
    }
}
