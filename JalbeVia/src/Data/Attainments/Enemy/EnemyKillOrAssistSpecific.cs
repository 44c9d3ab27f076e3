/*
 * Attainment reporting EnemyKillOrAssistSpecific; it reads an Enemy name and a DamagePercent
 * double, rejects an Enemy that is missing from GameData.Shared.ObjectsId, and serializes Enemy
 * after the base data.
 */
namespace JalbeVia.Data.Attainments.Enemy
{
    using JalbeVia.Exceptions;
    using JalbeVia.Tools;
    using DarzaInternalNet.Attainments;
    using System.Xml.Linq;

    public class EnemyKillOrAssistSpecific : AttainmentClass
    {
        public string Enemy;
        public double DamagePercent;

        public override AttainmentType Attainment => AttainmentType.EnemyKillOrAssistSpecific;

        public override void Parse(XElement e)
        {
            base.Parse(e);

            this.Enemy = XmlUtils.String(e, "Enemy", true);
            // Both fields are set before the check, so they stay assigned even when the parse then
            // throws.
            this.DamagePercent = XmlUtils.Double(e, "DamagePercent");

            if (!GameData.Shared.ObjectsId.ContainsKey(this.Enemy))
                throw new GameObjectNotFoundException(this.Enemy);
        }

        public override void Write(ByteWriter w)
        {
            base.Write(w);

            w.WriteString8(this.Enemy);
        }

        /// <summary>
        /// Read must follow the order Write used, base data first and then Enemy.
        /// </summary>
        public override void Read(ByteReader r)
        {
            base.Read(r);

            this.Enemy = r.ReadString8();
        }
    }
}
