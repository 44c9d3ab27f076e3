/*
 * Attainment that reports EnemyKillingBlowSpecific rather than a type matching its class name; it
 * reads an Enemy name, requires that name as a key in GameData.Shared.ObjectsId, and serializes it
 * after the base data.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemyKillSpecific : AttainmentClass
    {
        public override AttainmentType Attainment => AttainmentType.EnemyKillingBlowSpecific;
        public string Enemy { get; set; }

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Enemy = XmlUtils.String(e, "Enemy", true);

            if (!GameData.Shared.ObjectsId.ContainsKey(this.Enemy))
                throw new GameObjectNotFoundException(this.Enemy);
        }

        public override void Write(ByteWriter w)
        {
            base.Write(w);

            w.WriteString8(this.Enemy);
        }

        /// <summary>
        /// Read mirrors Write, taking the base fields first and then the Enemy string.
        /// </summary>
        public override void Read(ByteReader r)
        {
            base.Read(r);

            this.Enemy = r.ReadString8();
        }
    }
}
