/*
 * Attainment reporting DungeonCompleteClassSpecific; it reads a Class name and throws
 * ClassNotFoundException unless that name is a key in GameData.Shared.CharactersIds.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DungeonCompleteClassSpecific : AttainmentClass
    {
        public string Class;

        public override AttainmentType Attainment => AttainmentType.DungeonCompleteClassSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Class = XmlUtils.String(e, "Class", true);

            // This is a key lookup, so Class must match a CharactersIds key exactly as that
            // dictionary compares keys.
            if (!GameData.Shared.CharactersIds.ContainsKey(this.Class))
                throw new ClassNotFoundException(this.Class);
        }
    }
}
