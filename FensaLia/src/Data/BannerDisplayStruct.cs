/*
 * Reports "BannerDisplay" through handles and parses exactly as StaticObjectStruct does, adding no
 * fields.
 */
using FensaLia.Data;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class BannerDisplayStruct : StaticObjectStruct
    {
        public override string handles { get { return "BannerDisplay"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
        }
    }
}
