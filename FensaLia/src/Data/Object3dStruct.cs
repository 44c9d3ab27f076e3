/*
 * Reports "Object3d" through handles and parses exactly as StaticObjectStruct does, adding no
 * fields.
 */
using FensaLia.Data;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class Object3dStruct : StaticObjectStruct
    {
        public override string handles { get { return "Object3d"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
        }
    }
}
