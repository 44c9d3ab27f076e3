/*
 * Attainment reporting EnemySplatSpecific; it reads an Enemy name and throws
 * GameObjectNotFoundException unless GameData.Shared.ObjectsId has that name as a key.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemySplatSpecific : AttainmentClass
    {
        public string Enemy;

        public override AttainmentType Attainment => AttainmentType.EnemySplatSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Enemy = XmlUtils.String(e, "Enemy", true);

            if (!GameData.Shared.ObjectsId.ContainsKey(this.Enemy))
                throw new GameObjectNotFoundException(this.Enemy);
        }
    }
}
