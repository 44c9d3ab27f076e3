/*
 * Loads game data from files listed in the local version index. Load builds a VersionFile once and
 * keeps it in infoFile, which starts null, so Load must run before any other method here. Each XML
 * loader looks up the stored file name for a key, joins it with the data directory, passes the
 * bytes through GameSettings.unloadArray and parses the XML. Challenge groups, image asset info
 * and object or ground definitions are pulled from different element names. LoadImage instead
 * reads the image file bytes straight into a texture.
 */
using FensaLia.Data;
using FensaLia.Main.Engine;
using FensaLia.Main.Src;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using System.Xml.XPath;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main
{
    public class VersionControl
    {
        /// <summary>
        /// Null until Load runs, and every loader below dereferences it.
        /// </summary>
        public static VersionFile infoFile;

        public static void Load()
        {
            infoFile = new VersionFile();
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException from the index lookup; every ChallengeGroup
        /// element at any depth is collected in document order.
        /// </summary>
        public static List<ChallengeGroup> LoadChallenges(string name)
        {
            string path = PathForFile(infoFile.xmls[name].path);
            MainGame.Log($"Loading XML - {name} | {path}", true);
            var data = GameSettings.unloadArray(File.ReadAllBytes(path));
            var doc = XElement.Load(new MemoryStream(data));
            var ret = new List<ChallengeGroup>();
            foreach (XElement i in doc.XPathSelectElements("//ChallengeGroup"))
            {
                ret.Add(new ChallengeGroup(i));
            }
            return ret;
        }

        /// <summary>
        /// The indexer overwrites, so a later Image element with the same Name replaces an earlier
        /// one.
        /// </summary>
        public static Dictionary<string, AssetInfo> LoadImages()
        {
            string path = PathForFile(infoFile.xmls["Images.xml"].path);
            MainGame.Log("Loading Asset Information...", true);
            var data = GameSettings.unloadArray(File.ReadAllBytes(path));
            var doc = XElement.Load(new MemoryStream(data));
            Dictionary<string, AssetInfo> ret = new Dictionary<string, AssetInfo>();

            foreach (XElement i in doc.XPathSelectElements("//Image"))
            {
                var info = new AssetInfo(i);
                ret[info.Name] = info;
            }
            return ret;
        }

        /// <summary>
        /// Objects and grounds share one dictionary keyed by Type, so a ground with the same Type
        /// as an object replaces it; elements without a Class child are skipped.
        /// </summary>
        public static Dictionary<short, ObjStruct> LoadXml(string name)
        {
            string path = PathForFile(infoFile.xmls[name].path);
            MainGame.Log($"Loading XML - {name} | {path}", true);
            var data = GameSettings.unloadArray(File.ReadAllBytes(path));
            var ret = new Dictionary<short, ObjStruct>();
            var doc = XElement.Load(new MemoryStream(data));
            foreach (XElement i in doc.XPathSelectElements("//Object"))
            {
                if (i.Element("Class") == null)
                    continue;

                // Create chooses the concrete type from the Class text before Parse fills in the
                // rest.
                ObjStruct obj = ObjStruct.Create(i.Element("Class").Value);
                obj.Parse(i);
                ret[obj.Type] = obj;
            }
            foreach (XElement i in doc.XPathSelectElements("//Ground"))
            {
                if (i.Element("Class") == null)
                    continue;

                ObjStruct obj = ObjStruct.Create(i.Element("Class").Value);
                obj.Parse(i);
                ret[obj.Type] = obj;
            }
            return ret;
        }

        public static string PathForFile(string name)
        {
            // New index entries store only a bare file name, which is joined here with the data
            // directory.
            return Path.Combine(VersionFile.dataDir, name);
        }

        public static Texture2D LoadImage(string name)
        {
            // An unknown name is logged and gives null rather than throwing.
            if (infoFile.images.ContainsKey(name))
            {
                // Image bytes are not passed through unloadArray, which matches updateImg writing
                // them unchanged.
                var tex = Texture2D.FromStream(MainGame.graphicsDevice, new MemoryStream(File.ReadAllBytes(PathForFile(infoFile.images[name].path))));
                if (tex == null)
                    MainGame.Log("File: " + name + " is null", true);
                return tex;
            }
            MainGame.Log("File: " + name + " does not exist", true);
            return null;   
        }
    }
}
