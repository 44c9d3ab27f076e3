/*
 * Reports "Container" through handles and parses only what ObjStruct reads, adding no fields of
 * its own.
 */
using FensaLia.Data;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class ContainerStruct : ObjStruct
    {
        public override string handles { get { return "Container"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
        }
    }
}
