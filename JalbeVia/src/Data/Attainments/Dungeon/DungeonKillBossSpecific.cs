/*
 * Attainment reporting DungeonKillBossSpecific; it reads a Boss name and throws
 * GameObjectNotFoundException unless GameData.Shared.ObjectsId has that name as a key.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DungeonKillBossSpecific : AttainmentClass
    {
        public string Boss;

        public override AttainmentType Attainment => AttainmentType.DungeonKillBossSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Boss = XmlUtils.String(e, "Boss", true);

            // Boss is stored before the check, so it still holds the rejected name when the
            // exception is thrown.
            if (!GameData.Shared.ObjectsId.ContainsKey(this.Boss))
                throw new GameObjectNotFoundException(this.Boss);
        }
    }
}
