/*
 * Lets the XNA content pipeline load a definitions XML file into a dictionary keyed by type
 * number. Every Object element at any depth is parsed first, then every Ground element. Each is
 * parsed through the struct that ObjStruct.Create returns for its Class, and elements without a
 * Class are skipped.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Xna.Framework.Content;

namespace FensaLia.Data
{
    public class XMLReader : ContentTypeReader<Dictionary<short, ObjStruct>>
    {
        protected override Dictionary<short, ObjStruct> Read(ContentReader input, Dictionary<short, ObjStruct> existingInstance)
        {
            Dictionary<short, ObjStruct> ret = new Dictionary<short, ObjStruct>();
            AddObjects(XElement.Load(input.BaseStream), ret);
            return ret;
        }

        void AddObjects(XElement root, Dictionary<short, ObjStruct> vals)
        {
            foreach (var node in root.XPathSelectElements("//Object"))
            {
                if (node.Element("Class") != null)
                {
                    ObjStruct @struct = ObjStruct.Create(node.Element("Class").Value);
                    @struct.Parse(node);
                    vals[@struct.Type] = @struct;
                }
            }
            // Grounds run second, so a Ground that shares a type number with an Object replaces
            // it; within each pass, later duplicates win.
            foreach (var node in root.XPathSelectElements("//Ground"))
            {
                if (node.Element("Class") != null)
                {
                    ObjStruct @struct = ObjStruct.Create(node.Element("Class").Value);
                    @struct.Parse(node);
                    vals[@struct.Type] = @struct;
                }
            }
        }
    }
}
