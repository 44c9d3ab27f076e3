/*
 * Attainment reporting EnemyKillGroup; it reads a Group name and throws GroupNotFoundException
 * unless that name is a key in GameData.Shared.Groups.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemyKillGroup : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.EnemyKillGroup;

        public string Group { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Group = XmlUtils.String(e, "Group", true);

            // An empty Groups dictionary rejects every name, so group data must be loaded before
            // this parse runs.
            if (!GameData.Shared.Groups.ContainsKey(this.Group))
            {
                throw new GroupNotFoundException(this.Group);
            }
        }
    }
}
