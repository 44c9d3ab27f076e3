/*
 * Keeps the local index of downloaded data files: for each XML or image name, its random file name
 * under dataDir and its version. The constructor reads the index file if it exists. updateXml and
 * updateImg write incoming data to disk and change entries in memory only. flush writes the whole
 * index back, so version changes are lost unless flush is called. The index and XML files go
 * through GameSettings.transformArray on write and unloadArray on read; images are stored as
 * given.
 */
using System.IO;
using FensaLia.Main.Engine;
using FensaLia.Data;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Servers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FensaLia.Networking.Packets.Utils;

namespace FensaLia.Main
{
    public class VersionFile
    {
        /// <summary>
        /// Number of random letters in a generated file name, before the .gxl extension.
        /// </summary>
        public const int length = 10;

        /// <summary>
        /// Each read creates the Personal folder if it is missing, then returns the index file path
        /// inside it.
        /// </summary>
        private static string filePath
        {
            get
            {
                string location = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                if (!Directory.Exists(location))
                    Directory.CreateDirectory(location);

                return Path.Combine(location, "infhdr.gdh");
            }
        }
        /// <summary>
        /// Data files live in a Data subfolder of the same Personal folder that holds the index.
        /// </summary>
        public static string dataDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Data/");
        public Dictionary<string, ManagedFile> xmls = new Dictionary<string, ManagedFile>();
        public Dictionary<string, ManagedFile> images = new Dictionary<string, ManagedFile>();

        /// <summary>
        /// Letters that createPath draws from.
        /// </summary>
        public static char[] chars = "abcdefghifjklmnopqrstuvwxyz".ToCharArray();

        /// <summary>
        /// Creates the data directory first; with no index file, both dictionaries stay empty.
        /// </summary>
        public VersionFile()
        {
            Directory.CreateDirectory(dataDir);
            if (File.Exists(filePath))
            {
                var reader = new PacketReader(new MemoryStream(GameSettings.unloadArray(File.ReadAllBytes(filePath))));
                // Layout is the XML count, then name, path and version for each entry, then the
                // same for images; this must match the order flush writes.
                int xmllen = reader.ReadInt32();

                for (int i = 0; i < xmllen; i++)
                {
                    var name = reader.ReadUTF32();
                    var path = reader.ReadUTF32();
                    var version = reader.ReadInt32();
                    // Add throws if the index holds a duplicate name.
                    xmls.Add(name, new ManagedFile { path = path, version = version } );
                }

                int imagelen = reader.ReadInt32();
                for (int i = 0; i < imagelen; i++)
                {
                    var name = reader.ReadUTF32();
                    var path = reader.ReadUTF32();
                    var version = reader.ReadInt32();
                    images.Add(name, new ManagedFile { path = path, version = version });
                }
            }
        }

        /// <summary>
        /// A known name reuses and overwrites its file; a new name gets a fresh random file.
        /// ManagedFile is a class, so setting file.version changes the stored entry.
        /// </summary>
        public void updateXml(UpdatedXML xml)
        {
            string path;
            if (xmls.ContainsKey(xml.Name))
            {
                var file = xmls[xml.Name];
                path = Path.Combine(dataDir, file.path);
                file.version = xml.Version;
            }
            else
            {
                // Retries until the random name is not already on disk.
                path = createPath();
                while (File.Exists(path))
                    path = createPath();

                // Only the bare file name is stored, so both this class and PathForFile can rejoin
                // it with dataDir.
                xmls[xml.Name] = new ManagedFile { path = Path.GetFileName(path), version = xml.Version };
            }
            MainGame.Log("Saving XML - " + xml.Name + " - " + path, true);
            // XML data is transformed before writing, and VersionControl reverses this with
            // unloadArray when loading.
            File.WriteAllBytes(path, GameSettings.transformArray(xml.Data));
        }

        /// <summary>
        /// Same flow as updateXml, but image bytes are written unchanged.
        /// </summary>
        public void updateImg(UpdatedImage img)
        {
            string path;
            if (images.ContainsKey(img.Name))
            {
                var file = images[img.Name];
                path = Path.Combine(dataDir, file.path);
                file.version = img.Version;
            }
            else
            {
                path = createPath();
                while (File.Exists(path))
                    path = createPath();

                images[img.Name] = new ManagedFile { path = Path.GetFileName(path), version = img.Version };
            }
            MainGame.Log("Saving IMG - " + img.Name + " - " + path, true);
            File.WriteAllBytes(path, img.Data);
        }

        /// <summary>
        /// Appends length random letters plus .gxl, for example "qazwsxedcr.gxl", and returns the
        /// full path under dataDir; callers check that the file does not already exist.
        /// </summary>
        public string createPath()
        {
            string path = "";

            while (path.Length < length)
            {
                path += chars[MainGame.Rnd.Next(chars.Length)];
            }
            path += ".gxl";

            return Path.Combine(dataDir, path);
        }

        /// <summary>
        /// Serializes both dictionaries in the order the constructor reads them, replacing the
        /// index file.
        /// </summary>
        public void flush()
        {
            MemoryStream ms = new MemoryStream();
            PacketWriter w = new PacketWriter(ms);

            var data = xmls.ToArray();
            w.Write(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                var file = data[i];
                w.Write(file.Key);
                w.Write(file.Value.path);
                w.Write(file.Value.version);
            }

            data = images.ToArray();
            w.Write(data.Length);
            for (int i = 0; i < data.Length; i++)
            {
                var file = data[i];
                w.Write(file.Key);
                w.Write(file.Value.path);
                w.Write(file.Value.version);
            }

            // The index is transformed before writing and unloaded again when the constructor
            // reads it.
            byte[] data2 = GameSettings.transformArray(ms.ToArray());
            File.WriteAllBytes(filePath, data2);
        }
    }

    /// <summary>
    /// One index entry: a stored file name and its version.
    /// </summary>
    public class ManagedFile
    {
        public string path;
        public int version;

        /// <summary>
        /// Encodes a 4-byte character count of path, the UTF-8 bytes of path, then a 4-byte
        /// version; path "ab.gxl" gives 4 + 6 + 4 = 14 bytes.
        /// </summary>
        public byte[] data
        {
            get
            {
                var ret = new List<byte>();
                ret.AddRange(BitConverter.GetBytes(path.Length));
                ret.AddRange(Encoding.UTF8.GetBytes(path));
                ret.AddRange(BitConverter.GetBytes(version));
                return ret.ToArray();
            }
        }
    }
}
