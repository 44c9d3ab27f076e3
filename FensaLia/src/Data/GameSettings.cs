/*
 * Stores game settings as typed key/value pairs in a static dictionary and writes them to a file
 * in a binary format whose bytes are each shifted up by one. Load must run first, because it sets
 * the path that Flush writes to. If a settings file from the older Documents location exists, Load
 * merges it with the current file, writes the result to the new path and deletes the old file. The
 * typed get and set methods only touch memory, and nothing reaches disk until Flush.
 */
using JalbeVia.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace FensaLia.Data
{
    public class GameSettings
    {
        private static readonly Dictionary<string, SavableData> _currentData = new Dictionary<string, SavableData>();
        private static string _currentPath;
        /// <summary>
        /// Reading this property creates the Documents folder if it is absent.
        /// </summary>
        private static string _oldPath
        {
            get
            {
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.DoNotVerify);

                if (!Directory.Exists(documents))
                {
                    Directory.CreateDirectory(documents);
                }

                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "cfxg.gfc");
            }
        }

        /// <summary>
        /// flushing marks a write in progress. A Flush call made during that write sets flushAgain,
        /// so one more write follows instead of being lost.
        /// </summary>
        private static bool flushing;
        private static bool flushAgain;

        public static void Load(string path) {
            string oldPath = _oldPath;

            if (File.Exists(oldPath))
            {
                // The old file is read first, so a key present in both files ends up with the
                // current file's value.
                unpackData(unloadArray(File.ReadAllBytes(oldPath)));

                // Copies Prefs.old_uuid into Prefs.access_token, only while migrating the old
                // file.
                Prefs.access_token = Prefs.old_uuid;

                // The current file is loaded before this flush so its keys are kept in the saved file.
                _currentPath = path;

                if (File.Exists(path))
                {
                    unpackData(unloadArray(File.ReadAllBytes(path)));
                }

                Flush();

                File.Delete(oldPath);
            }

            // In the migration case the current file is read a second time; this only overwrites
            // keys with the same values.
            _currentPath = path;

            if (File.Exists(path))
            {
                unpackData(unloadArray(File.ReadAllBytes(path)));
            }
        }

        /// <summary>
        /// Returns null, not def, when the key holds a value that is not a string, because "as"
        /// yields null.
        /// </summary>
        public static string getString(string key, string def = null)
        {
            if (_currentData.TryGetValue(key, out SavableData data))
            {
                return data.Obj as string;
            }

            return def;
        }

        /// <summary>
        /// The cast unboxes directly, so a key stored with a different type, such as a float read
        /// through getInt, throws InvalidCastException instead of falling back to def.
        /// </summary>
        public static int getInt(string key, int def = 0)
        {
            if (_currentData.TryGetValue(key, out SavableData data))
            {
                return (int)data.Obj;
            }

            return def;
        }

        public static bool getBool(string key, bool def = false)
        {
            if (_currentData.TryGetValue(key, out SavableData data))
            {
                return (bool)data.Obj;
            }

            return def;
        }

        public static float getFloat(string key, float def = 0f)
        {
            if (_currentData.TryGetValue(key, out SavableData data))
            {
                return (float)data.Obj;
            }

            return def;
        }

        /// <summary>
        /// Each setter replaces the whole entry, so a key can change type. The new value is saved
        /// only on the next Flush.
        /// </summary>
        public static void setString(string key, string value)
        {
            _currentData[key] = new SavableData() {
                Type = ValueTypes.String,
                Obj = value
            };
        }

        public static void setInt(string key, int value)
        {
            _currentData[key] = new SavableData() {
                Type = ValueTypes.Int,
                Obj = value
            };
        }

        public static void setBool(string key, bool value)
        {
            _currentData[key] = new SavableData() {
                Type = ValueTypes.Bool,
                Obj = value
            };
        }

        public static void setFloat(string key, float value)
        {
            _currentData[key] = new SavableData() {
                Type = ValueTypes.Float,
                Obj = value
            };
        }

        /// <summary>
        /// Each save method prefixes a one-byte type tag from 0 to 3, which convert casts straight
        /// to ValueTypes, so the tags must match that enum's values. For example, saveInt(5) gives
        /// 1 followed by BitConverter's four bytes of 5.
        /// </summary>
        public static byte[] saveString(string value)
        {
            var arr = Encoding.UTF8.GetBytes(value).ToList();
            arr.Insert(0, 0);

            return arr.ToArray();
        }

        public static byte[] saveInt(int value)
        {
            var arr = BitConverter.GetBytes(value).ToList();
            arr.Insert(0, 1);

            return arr.ToArray();
        }

        public static byte[] saveBool(bool value)
        {
            byte[] arr = new byte[2];

            arr[0] = 2;
            arr[1] = value == true ? (byte)1 : (byte)0;

            return arr.ToArray();
        }

        public static byte[] saveFloat(float value)
        {
            var arr = BitConverter.GetBytes(value).ToList();
            arr.Insert(0, 3);

            return arr.ToArray();
        }

        /// <summary>
        /// Reads the tag from the first byte and decodes the rest. For a bool, any byte other than
        /// 1 reads as false, and an unknown tag leaves Obj null.
        /// </summary>
        public static SavableData convert(byte[] data)
        {
            var arr = data.ToList();

            ValueTypes type = (ValueTypes)arr[0];
            object obj = null;

            arr.RemoveAt(0);

            switch(type)
            {
                case ValueTypes.String:
                    obj = Encoding.UTF8.GetString(arr.ToArray());
                    break;

                case ValueTypes.Int:
                    obj = BitConverter.ToInt32(arr.ToArray(), 0);
                    break;

                case ValueTypes.Bool:
                    obj = arr[0] == 1 ? true : false;
                    break;

                case ValueTypes.Float:
                    obj = BitConverter.ToSingle(arr.ToArray(), 0);
                    break;
            }

            return new SavableData() {
                Type = type,
                Obj = obj
            };
        }

        /// <summary>
        /// Serializes all entries and overwrites the file at _currentPath. Without a prior Load the
        /// path is null, and File.WriteAllBytes throws.
        /// </summary>
        public static void Flush() {
            if (!flushing)
            {
                flushing = true;

                File.WriteAllBytes(_currentPath, convertedData());

                flushing = false;

                if (flushAgain)
                {
                    flushAgain = false;

                    Flush();
                }
            } else
            {
                flushAgain = true;
            }
        }

        /// <summary>
        /// Layout: a count, then for each entry a key string, a value length and that many bytes
        /// holding a tagged value from the save methods. Entries are merged into _currentData,
        /// overwriting matching keys and keeping all others.
        /// </summary>
        private static void unpackData(byte[] data)
        {
            ByteReader R = new ByteReader(new MemoryStream(data));

            int count = R.ReadInt32();

            for (int x = 0; x < count; x++)
            {
                string key = R.ReadString32();

                int len = R.ReadInt32();

                byte[] v = R.ReadBytes(len);

                _currentData[key] = convert(v);
            }
        }

        /// <summary>
        /// Writes the layout that unpackData reads, then shifts every byte up by one; unloadArray
        /// reverses the shift on load.
        /// </summary>
        private static byte[] convertedData()
        {
            var pairs = _currentData.ToArray();

            MemoryStream M = new MemoryStream();
            ByteWriter W = new ByteWriter(M);

            W.Write(pairs.Length);

            foreach (var p in pairs)
            {
                W.WriteString32(p.Key);

                byte[] v = null;

                switch(p.Value.Type)
                {
                    case ValueTypes.String:
                        // A null string is stored as empty, so it reads back as "" rather than
                        // null.
                        v = saveString((string)p.Value.Obj ?? string.Empty);
                        break;

                    case ValueTypes.Int:
                        v = saveInt((int)p.Value.Obj);
                        break;

                    case ValueTypes.Bool:
                        v = saveBool((bool)p.Value.Obj);
                        break;

                    case ValueTypes.Float:
                        v = saveFloat((float)p.Value.Obj);
                        break;
                }

                W.Write(v.Length);

                W.Write(v);
            }

            W.Dispose();

            return transformArray(M.ToArray());
        }

        /// <summary>
        /// Shifts each byte down by one in place, wrapping 0 to 255. The input array itself is
        /// changed and then returned.
        /// </summary>
        public static byte[] unloadArray(byte[] arr)
        {
            for (int x = 0; x < arr.Length; x++)
            {
                byte b = arr[x];

                if (b - 1 < 0)
                {
                    b = 255;
                } else
                {
                    b--;
                }

                arr[x] = b;
            }

            return arr;
        }

        /// <summary>
        /// b + 1 is computed as an int, so 255 is detected and wraps to 0, while 0x41 becomes 0x42.
        /// The array is changed in place.
        /// </summary>
        public static byte[] transformArray(byte[] arr)
        {
            for (int x = 0; x < arr.Length; x++)
            {
                byte b = arr[x];

                if (b + 1 > 255)
                {
                    b = 0;
                }
                else
                {
                    b++;
                }

                arr[x] = b;
            }

            return arr;
        }
    }
}
