/*
 * Loads every definitions XML file found under the executable's directory and sorts the parsed
 * structs into lookup tables. Each file goes through ProcessXml, which reads its Object elements
 * into the item or object tables, by type number and by Id, and then its Ground elements into
 * tiles. All tables are shared across files, so a later file's entry replaces an earlier one with
 * the same key.
 */
using System.Collections.Generic;
using FensaLia.Main.Src;
using System.IO;
using System.Xml.Linq;
using System.Reflection;
using System;
using System.Linq;
using System.Xml.XPath;

namespace FensaLia.Data
{
    public class XmlData
    {
        public Dictionary<short, ObjStruct> objects = new Dictionary<short, ObjStruct>();
        public Dictionary<string, ObjStruct> objectsId = new Dictionary<string, ObjStruct>();
        public Dictionary<short, ItemStruct> items = new Dictionary<short, ItemStruct>();
        public Dictionary<string, ItemStruct> itemsId = new Dictionary<string, ItemStruct>();
        public Dictionary<short, TileStruct> tiles = new Dictionary<short, TileStruct>();
        public Dictionary<byte, ChallengeStruct> challenges = new Dictionary<byte, ChallengeStruct>();
        public List<ChallengeGroup> challengeGroups = new List<ChallengeGroup>();

        public XmlData(string path = "Data")
        {
            string executableLocation = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            // Files are found recursively, and they are processed in the order the enumeration
            // returns them, which decides which duplicate wins.
            string[] files = Directory.EnumerateFiles(executableLocation, "*.xml", SearchOption.AllDirectories).ToArray();
            for (int i = 0; i < files.Length; i++)
            {
                Console.WriteLine("Loading '{0}'({1}/{2})...", files[i].Substring(executableLocation.Length, files[i].Length - executableLocation.Length), i + 1, files.Length);
                using (var stream = File.OpenRead(files[i]))
                {
                    ProcessXml(XElement.Load(stream));
                }
            }
        }
        static string AssemblyDirectory
        {
            get
            {
                return System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            }
        }
        void ProcessXml(XElement root)
        {
            AddObjects(root);
            AddTiles(root);
        }

        void AddObjects(XElement root)
        {
            foreach (var node in root.XPathSelectElements("//Object"))
            {
                if (node.Element("Class") != null)
                {
                    string className = node.Element("Class").Value;
                    ObjStruct @struct = ObjStruct.Create(className);
                    @struct.Parse(node);

                    // Only the class names listed here go into items and itemsId, and the cast
                    // requires their structs to derive from ItemStruct. Every other class goes
                    // into objects, whatever struct it produces.
                    switch (className)
                    {
                        case "Pet":
                        case "Item":
                        case "Skin":
                        case "Key":
                        case "MysteryBox":
                            items[@struct.Type] = (ItemStruct)@struct;
                            itemsId[@struct.Id] = (ItemStruct)@struct;
                            break;
                        case "Equipment":
                            items[@struct.Type] = (ItemStruct)@struct;
                            itemsId[@struct.Id] = (ItemStruct)@struct;
                            break;
                        default:
                            objects[@struct.Type] = @struct;
                            objectsId[@struct.Id] = @struct;
                            break;
                    }
                }
            }
            // Re-added after each file, so the key -1 always maps to ItemStruct.Blank in items,
            // even if a file defined that type.
            items[-1] = ItemStruct.Blank();
        }

        void AddTiles(XElement root)
        {
            foreach (var node in root.XPathSelectElements("//Ground"))
            {
                if (node.Element("Class") != null)
                {
                    ObjStruct @struct = ObjStruct.Create(node.Element("Class").Value);
                    @struct.Parse(node);
                    // A Ground whose Class creates a struct other than TileStruct makes this cast
                    // throw.
                    tiles[@struct.Type] = (TileStruct)@struct;
                }
            }
        }
    }
}
