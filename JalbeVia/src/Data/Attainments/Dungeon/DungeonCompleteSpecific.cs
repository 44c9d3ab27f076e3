/*
 * Attainment reporting DungeonCompleteSpecific; it holds a Dungeon name that Parse reads from XML
 * and that Write and Read carry in binary form.
 */
namespace JalbeVia.Data.Attainments.Dungeon
{
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class DungeonCompleteSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.DungeonCompleteSpecific;
        public string Dungeon { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Dungeon = XmlUtils.String(e, "Dungeon", true);
        }

        public override void Write(ByteWriter w)
        {
            base.Write(w);

            // Read must take fields in this same order, base data first and then Dungeon, or the
            // stream goes out of step.
            w.WriteString8(this.Dungeon);
        }

        public override void Read(ByteReader r)
        {
            base.Read(r);

            this.Dungeon = r.ReadString8();
        }
    }
}
