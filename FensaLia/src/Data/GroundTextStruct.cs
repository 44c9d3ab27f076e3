/*
 * Reports "GroundText" through handles and parses exactly as StaticObjectStruct does, adding no
 * fields.
 */
using FensaLia.Data;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class GroundTextStruct : StaticObjectStruct
    {
        public override string handles { get { return "GroundText"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
        }
    }
}
