/*
 * Keeps a local cache of downloaded asset files under the user's local application data folder,
 * with an index that maps each asset name to a stored file name, a version, an XML flag and an MD5
 * hash. LoadFileDescriptions reads the index and checks it against its stored hash, then reads
 * every listed file into memory and drops entries whose content fails its hash. UpdateFile and
 * RemoveFile change both the files on disk and FileDictionary, and SaveFileDescriptions writes the
 * index back. Asset files are stored with each byte shifted by two, and XmlSum and AssetSum are
 * rebuilt after loading, updating and removing.
 */
using System.IO;
using JalbeVia.Data;
using FensaLia.Nodes;
using JalbeVia.Tools;
using WelleMex.Packets.WebServer;
using System.Linq;
using System.Collections.Generic;
using FensaLia.Graphics;
using System;
using System.Security.Cryptography;

namespace FensaLia.Data
{
    public class FileVersions
    {
        public const bool Reset_Data = false;

        public static string PersistentDataPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        
        /// <summary>
        /// Static initializers run in textual order, so DataFilePath is set before the three paths
        /// below combine it. The folder itself is only created by SetVersionsPath or ResetData.
        /// </summary>
        public static string DataFilePath = Path.Combine(PersistentDataPath, "ElnoDor", "Darza");
        public static string VersionsPath = Path.Combine(DataFilePath, "versions.ver");
        public static string VersionHashPath = Path.Combine(DataFilePath, "version.hash");
        public static string SettingsPath = Path.Combine(DataFilePath, "settings.dat");

        private const string ConfigureUIMapName = "ConfigureUI";

        private static string GameSheetsName => "DesktopSheets";

        public const string AssetsVersion = "AssetsVersion";

        /// <summary>
        /// Sum of Version over all entries with IsXml set, while AssetSum holds the sum over the
        /// rest. CalculateSums rebuilds both from scratch: XML entries at versions 3 and 4 plus one
        /// asset at version 7 give XmlSum 7 and AssetSum 7.
        /// </summary>
        public static int XmlSum;
        public static int AssetSum;

        /// <summary>
        /// Keyed by AssetName, not by the stored file name. Buffer on each entry holds the
        /// decrypted content once it has been loaded or updated, and the Load methods return it
        /// instead of reading the disk again.
        /// </summary>
        public static readonly Dictionary<string, FileDesc> FileDictionary = new Dictionary<string, FileDesc>();

        /// <summary>
        /// Used only by GetNewFileName to build random file names.
        /// </summary>
        private static readonly char[] _charPool = "abcdefghijklmnopqrstuvwxyz".ToCharArray();
        private static readonly Random _rnd = new Random();

        /// <summary>
        /// Builds the version list from the index, skipping the AssetsVersion entry and any entry
        /// with a negative Version.
        /// </summary>
        public static Dictionary<string, AssetVersion> GetAssetVersions()
        {
            Dictionary<string, AssetVersion> dic = new Dictionary<string, AssetVersion>();

            foreach(FileDesc L in FileDictionary.Values)
            {
                if(L.Version >= 0 && L.AssetName != AssetsVersion)
                {
                    AssetVersion V = new AssetVersion() {
                        Name = L.AssetName,
                        Version = L.Version
                    };

                    dic[L.AssetName] = V;
                }
            }

            return dic;
        }

        /// <summary>
        /// Creates the data folder if it is absent. Refresh updates the returned DirectoryInfo,
        /// which is then discarded.
        /// </summary>
        public static void SetVersionsPath()
        {
            if (!Directory.Exists(DataFilePath))
            {
                Directory.CreateDirectory(DataFilePath).Refresh();
            }
        }

        /// <summary>
        /// Deletes the whole data folder recursively, including every asset file and the index,
        /// then recreates it empty. Directory.Delete throws if the folder does not exist, so the
        /// folder must already be present.
        /// </summary>
        public static void ResetData() {
            Directory.Delete(DataFilePath, true);
            Directory.CreateDirectory(DataFilePath);
        }

        /// <summary>
        /// Rebuilds FileDictionary from disk. A missing index, a missing hash file, or an index
        /// whose MD5 differs from the stored hash wipes the whole data folder and returns early. In
        /// that case no entries are added and the sums are not recalculated.
        /// </summary>
        public static void LoadFileDescriptions()
        {
            bool verPath = File.Exists(VersionsPath);
            bool hashPath = File.Exists(VersionHashPath);

            if (!verPath)
            {
                ResetData();

                return;
            }

            if (!hashPath)
            {
                ResetData();

                return;
            }

            byte[] versionData = File.ReadAllBytes(VersionsPath);
            string versionHash = File.ReadAllText(VersionHashPath);

            // The hash file holds the Base64 MD5 string written by SaveFileDescriptions, so any
            // changed byte in the index, or a hash file edited by hand, forces a reset.
            if (CalculateHash(versionData) != versionHash)
            {
                ResetData();

                return;
            }

            using (MemoryStream M = new MemoryStream(versionData))
            {
                ByteReader R = new ByteReader(M);

                // Matches SaveFileDescriptions field by field: a count, then for each entry the
                // file name, asset name, version, XML flag and hash, in that order.
                int count = R.ReadInt32();

                for (int x = 0; x < count; x++)
                {
                    var f = new FileDesc()
                    {
                        Filename = R.ReadString8(),

                        AssetName = R.ReadString8(),

                        Version = R.ReadInt32(),

                        IsXml = R.ReadBool(),

                        Hash = R.ReadString16()
                    };

                    // Indexer assignment, so a repeated asset name keeps the last entry instead of
                    // throwing.
                    FileDictionary[f.AssetName] = f;
                }

                R.Dispose();
            }

            // Keys are collected first and removed after the loop, so the dictionary is not
            // changed while its Values are being enumerated.
            List<string> removeKeys = new List<string>();

            foreach (FileDesc L in FileDictionary.Values) {
                bool corrupt = false;

                // For an entry without a Buffer, LoadFile reads, decrypts and hash-checks the
                // file. A missing file, a read error or a hash mismatch marks the entry corrupt.
                var bytes = LoadFile(L.AssetName, out corrupt);

                if (corrupt)
                {
                    removeKeys.Add(L.AssetName);
                } else
                {
                    // Caching the bytes lets later Load calls return them without touching the
                    // disk.
                    L.Buffer = bytes;
                }
            }

            if (removeKeys.Count > 0)
            {
                foreach(var L in removeKeys)
                {
                    FileDictionary.Remove(L);
                }
            }

            CalculateSums();
        }

        /// <summary>
        /// Writes the index for every current entry and then its MD5 hash, in the format
        /// LoadFileDescriptions reads. Buffers are not written here, because UpdateFile writes the
        /// asset files itself.
        /// </summary>
        public static void SaveFileDescriptions()
        {
            // The old index is deleted first. If a later write fails, the next load finds either
            // no index or a mismatched hash and resets the folder.
            if (File.Exists(VersionsPath))
            {
                File.Delete(VersionsPath);
            }

            byte[] data;
            string hash;

            using (MemoryStream M = new MemoryStream())
            {
                ByteWriter W = new ByteWriter(M);

                var values = FileDictionary.Values.ToArray();

                W.Write(values.Length);

                foreach (var f in values)
                {
                    W.WriteString8(f.Filename);

                    W.WriteString8(f.AssetName);

                    W.Write(f.Version);

                    W.Write(f.IsXml);

                    W.WriteString16(f.Hash);
                }

                // Taken before the writer is disposed. The hash is computed over exactly these
                // bytes, which are also the bytes written to VersionsPath.
                data = M.ToArray();

                W.Dispose();

                hash = CalculateHash(data);
            }

            File.WriteAllBytes(VersionsPath, data);

            File.WriteAllText(VersionHashPath, hash);
        }

        private static void CalculateSums()
        {
            XmlSum = 0;
            AssetSum = 0;

            foreach (FileDesc L in FileDictionary.Values)
            {
                if(L.IsXml)
                {
                    XmlSum += L.Version;
                } else
                {
                    AssetSum += L.Version;
                }
            }
        }

        /// <summary>
        /// Picks one name from the array, using dRandom.Next(maps.Length) as the index.
        /// </summary>
        private static string GetMenuMaps(string[] maps)
        {
            return maps[dRandom.Next(maps.Length)];
        }

        //------------------------//
        //----Load File Support---//
        //----------------------//

        public static byte[] LoadMenuMap(out bool corrupted)
        {
            // Only these three names can be chosen, so the menu map must be cached under one of
            // them. The ambient light is set before the lookup, even when the map turns out to be
            // missing.
            string name = GetMenuMaps(new string[] { "MenuCentralSerenity", "MenuFungalForest", "MenuTheJungle" });

            if (name == "MenuCentralSerenity")
                PostProcessing.SetAmbientLight(0x9DA1C8);

            if (name == "MenuFungalForest")
                PostProcessing.SetAmbientLight(0x7C81B6);

            if (name == "MenuTheJungle")
                PostProcessing.SetAmbientLight(0xADB0D1);

            if (name == "MenuChristmas2023TheJungle")
                PostProcessing.SetAmbientLight(0x5A707F);

            // A missing entry is reported as corrupted and returns null.
            if (!FileDictionary.ContainsKey(name))
            {
                corrupted = true;

                return null;
            }

            FileDesc L = FileDictionary[name];

            if (L.Buffer != null)
            {
                corrupted = false;

                return L.Buffer;
            }
            else
            {
                // Without a cached buffer, the file is read and decrypted from disk. The bytes are
                // returned even on a hash mismatch, with corrupted set, and are not stored in
                // Buffer. Unlike LoadFile, there is no try block here, so a missing file throws.
                byte[] bytes = Decrypt(File.ReadAllBytes(FullAssetName(L.Filename)));

                var hash = CalculateHash(bytes);

                corrupted = hash != L.Hash;

                return bytes;
            }
        }

        /// <summary>
        /// Same lookup and disk fallback as LoadMenuMap, for the fixed ConfigureUI entry.
        /// </summary>
        public static byte[] LoadConfigureUIMap(out bool corrupted)
        {
            string name = ConfigureUIMapName;

            if (!FileDictionary.ContainsKey(name))
            {
                corrupted = true;

                return null;
            }

            FileDesc L = FileDictionary[name];

            if (L.Buffer != null)
            {
                corrupted = false;

                return L.Buffer;
            }
            else
            {
                byte[] bytes = Decrypt(File.ReadAllBytes(FullAssetName(L.Filename)));

                var hash = CalculateHash(bytes);

                corrupted = hash != L.Hash;

                return bytes;
            }
        }

        /// <summary>
        /// Reads the assets version as a 32-bit integer from the first four bytes of the entry, in
        /// BitConverter's machine byte order. A missing entry is not treated as corrupt: it reports
        /// false and returns -1. Content shorter than four bytes makes ToInt32 throw.
        /// </summary>
        public static int LoadAssetsVersion(out bool corrupted)
        {
            string name = AssetsVersion;

            if (!FileDictionary.ContainsKey(name))
            {
                corrupted = false;

                return -1;
            }

            FileDesc L = FileDictionary[name];

            if (L.Buffer != null)
            {
                corrupted = false;

                return BitConverter.ToInt32(L.Buffer, 0);
            }
            else
            {
                byte[] bytes = Decrypt(File.ReadAllBytes(FullAssetName(L.Filename)));

                var hash = CalculateHash(bytes);

                corrupted = hash != L.Hash;

                return BitConverter.ToInt32(bytes, 0);
            }
        }

        /// <summary>
        /// Unlike the other loaders, the hash is checked even for a cached buffer. The bytes are
        /// parsed into a GameSheetDescriptor whatever the corrupted result is, so callers must
        /// check the flag themselves.
        /// </summary>
        public static GameSheetDescriptor LoadGameSheets(out bool corrupted)
        {
            FileDesc L;

            if (!FileDictionary.TryGetValue(GameSheetsName, out L))
            {
                corrupted = true;

                return null;
            }

            byte[] bytes;

            if(L.Buffer != null)
            {
                bytes = L.Buffer;
            } else
            {
                bytes = Decrypt(File.ReadAllBytes(FullAssetName(L.Filename)));
            }

            var hash = CalculateHash(bytes);

            corrupted = hash != L.Hash;

            using (MemoryStream M = new MemoryStream(bytes))
            {
                ByteReader R = new ByteReader(M);

                var sheet = new GameSheetDescriptor();
                sheet.Read(R);

                R.Dispose();

                return sheet;
            }
        }

        /// <summary>
        /// General loader, used by LoadFileDescriptions for every entry. Any exception while
        /// reading, including the explicit FileNotFoundException, is caught and reported as
        /// corrupted with null, so an entry whose file has vanished is dropped instead of stopping
        /// the load.
        /// </summary>
        public static byte[] LoadFile(string name, out bool corrupted)
        {
            if(!FileDictionary.ContainsKey(name))
            {
                corrupted = true;

                return null;
            }

            FileDesc L = FileDictionary[name];

            if (L.Buffer != null)
            {
                corrupted = false;

                return L.Buffer;
            }
            else
            {
                try
                {
                    string filename = FullAssetName(L.Filename);

                    if (!File.Exists(filename)) throw new FileNotFoundException($"File at: {filename} was not found!");

                    byte[] bytes = Decrypt(File.ReadAllBytes(FullAssetName(L.Filename)));

                    var hash = CalculateHash(bytes);

                    corrupted = hash != L.Hash;

                    return bytes;
                } catch
                {
                    corrupted = true;

                    return null;
                }
            }
        }

        /// <summary>
        /// Stores new content for an asset. An existing entry keeps its file name and IsXml flag
        /// and gets the new version, hash and buffer, while a new entry gets a fresh random file
        /// name. The hash covers the plain bytes and the file is written shifted, which matches
        /// what the loaders hash after decrypting. The index on disk changes only on a later
        /// SaveFileDescriptions call.
        /// </summary>
        public static void UpdateFile(string name, int version, bool isXml, byte[] newData)
        {
            string hash = CalculateHash(newData);

            FileDesc L;

            if (FileDictionary.ContainsKey(name))
            {
                L = FileDictionary[name];
                L.Version = version;
                L.Hash = hash;
                L.Buffer = newData;
            } else
            {
                L = new FileDesc()
                {
                    Filename = GetNewFileName(),

                    AssetName = name,

                    Version = version,

                    IsXml = isXml,

                    Hash = hash,

                    Buffer = newData
                };

                FileDictionary[name] = L;
            }

            File.WriteAllBytes(FullAssetName(L.Filename), Encrypt(newData));

            CalculateSums();
        }

        /// <summary>
        /// Unknown names are ignored. The index on disk keeps listing a removed entry until
        /// SaveFileDescriptions runs; a load before then finds its file missing and drops the
        /// entry.
        /// </summary>
        public static void RemoveFile(string name)
        {
            FileDesc L;

            if (!FileDictionary.TryGetValue(name, out L))
            {
                return;
            }

            FileDictionary.Remove(name);

            string filename = FullAssetName(L.Filename);

            if(File.Exists(filename))
            {
                File.Delete(filename);
            }

            CalculateSums();
        }

        /// <summary>
        /// Builds "asset-" followed by ten random lowercase letters, for example asset-qwhzkmnbte,
        /// and retries when the check on disk reports a clash.
        /// </summary>
        private static string GetNewFileName()
        {
            string name;

            do
            {
                name = "asset-";

                for (int x = 0; x < 10; x++)
                {
                    name += _charPool[_rnd.Next(_charPool.Length)];
                }
            } while (File.Exists(FullAssetName(name + ".ast")));

            return name;
        }

        //-------//
        //Crypto//
        //-----//

        private static byte[] Encrypt(byte[] data) {
            // Adds 2 to each byte with byte wraparound, so 0xFE becomes 0x00 and 0x41 becomes
            // 0x43. Decrypt subtracts 2 the same way, which makes the two exact inverses.
            byte[] cryp = new byte[data.Length];

            for (int x = 0; x < data.Length; x++)
            {
                cryp[x] = (byte)(data[x] + 2);
            }

            return cryp;
        }

        /// <summary>
        /// Subtracts 2 with wraparound, so 0x00 becomes 0xFE.
        /// </summary>
        private static byte[] Decrypt(byte[] data) {
            byte[] cryp = new byte[data.Length];

            for (int x = 0; x < data.Length; x++)
            {
                cryp[x] = (byte)(data[x] - 2);
            }

            return cryp;
        }

        /// <summary>
        /// MD5 of the bytes as a Base64 string. It serves as the content check for both the index
        /// and each asset, and is compared as a string.
        /// </summary>
        private static string CalculateHash(byte[] data)
        {
            using (var md5 = MD5.Create())
            {
                return Convert.ToBase64String(md5.ComputeHash(data));
            }
        }

        /// <summary>
        /// Stored file names are joined to DataFilePath; Path.Combine would ignore the folder if a
        /// name were rooted.
        /// </summary>
        private static string FullAssetName(string name)
        {
            return Path.Combine(DataFilePath, name);
        }
    }

    /// <summary>
    /// One cache index entry. Every field except Buffer is written to the index by
    /// SaveFileDescriptions; Buffer lives only in memory and holds the decrypted content.
    /// </summary>
    public class FileDesc
    {
        public string Filename;

        public string AssetName;

        public int Version;

        public bool IsXml;

        public string Hash;

        public byte[] Buffer;
    }
}
