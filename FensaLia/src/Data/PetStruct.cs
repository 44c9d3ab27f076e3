/*
 * Item struct reported as "Pet" that builds one Texture for each Texture child, in document order,
 * and gives an empty array when there are none. Generator is set when a Generator element exists.
 */
using System.Linq;
using System.Xml.Linq;

namespace FensaLia.Data
{
    public class PetStruct : ItemStruct
    {
        public Texture[] Textures;
        public bool Generator;

        public override string handles { get { return "Pet"; } }
        public override void Parse(XElement elem)
        {
            base.Parse(elem);
            XElement[] nodes = elem.Elements("Texture").ToArray();
            Textures = new Texture[nodes.Length];
            for(int i = 0; i < nodes.Length; i++)
            {
                Textures[i] = new Texture(nodes[i]);
            }
            Generator = elem.Element("Generator") != null;
        }
    }
}
