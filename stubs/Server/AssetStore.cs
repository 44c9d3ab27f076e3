// Stand-in for the game's web API / queue server (stubs/Server), not the real one: the game data
// and placeholder sheets that /assets/checkversion and /assets/updateassets hand the client.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using JalbeVia.Data;
using JalbeVia.Maps;
using JalbeVia.Tools;
using WelleMex.Packets.WebServer;
using WelleMex.WebResponses;

namespace Server
{
    /// <summary>
    /// The files the client keeps in its asset cache, built once from the Assets folder: every
    /// Xml/*.xml as an XML asset (named without extension), the placeholder textures of
    /// Textures.xml as PNGs, "DesktopSheets", the index of the Image regions on the page
    /// textures, and the offline maps of Maps.xml in the rmap layout. Each file's version comes
    /// from its content, so a changed file reaches the client again. The client adds up its XML
    /// versions and its other versions, the latter including the "AssetsVersion" entry that
    /// holds AssetsId; the sums here are made the same way.
    /// </summary>
    public class AssetStore
    {
        public const string SheetsName = "DesktopSheets";

        private readonly Dictionary<string, Asset> _assets = new Dictionary<string, Asset>();

        public int XmlSum { get; private set; }
        public int AssetSum { get; private set; }
        public int AssetsId { get; private set; }

        /// <summary>
        /// The game data parsed from the XML assets with JalbeVia's own parser, as the client will
        /// parse it.
        /// </summary>
        public GameData Data { get; private set; }

        public IReadOnlyDictionary<string, Asset> Assets => _assets;

        public static AssetStore Load(string directory)
        {
            var store = new AssetStore();
            var xmlDirectory = Path.Combine(directory, "Xml");
            var data = new GameData(true);
            var images = new List<XElement>();

            foreach (var file in Directory.EnumerateFiles(xmlDirectory, "*.xml").OrderBy(a => a, StringComparer.Ordinal))
            {
                var bytes = File.ReadAllBytes(file);
                var root = XElement.Load(file);
                data.ParseXml(root);
                images.AddRange(root.Descendants("Image").Where(a => a.Attribute("page") != null));
                store.Add(Path.GetFileNameWithoutExtension(file), true, bytes);
            }

            data.GenerateHallucinatingGroup();
            store.Data = data;

            var textures = XElement.Load(Path.Combine(directory, "Textures.xml"));
            foreach (var texture in textures.Elements("Texture"))
                store.Add(Attr(texture, "name"), false, MakeTexture(texture, images));

            store.Add(SheetsName, false, MakeSheetIndex(images));

            var maps = XElement.Load(Path.Combine(directory, "Maps.xml"));
            foreach (var map in maps.Elements("Map"))
                store.Add(Attr(map, "name"), false, MakeMap(map));

            store.CalculateSums();
            return store;
        }

        /// <summary>
        /// Tells the client which of its two sums is out of date.
        /// </summary>
        public AssetCheckResponse Check(int xmlSum, int assetsSum, string gameVersion)
        {
            return new AssetCheckResponse
            {
                UpdateXmls = xmlSum != XmlSum,
                UpdateAssets = assetsSum != AssetSum,
                GameVersion = gameVersion
            };
        }

        /// <summary>
        /// Every file the client lacks or holds at another version, and the client's files that
        /// are no longer served.
        /// </summary>
        public UpdateAssetsResponse Update(Dictionary<string, AssetVersion> clientVersions)
        {
            var changed = _assets.Values
                .Where(a => !clientVersions.TryGetValue(a.Name, out var version) || version.Version != a.Version)
                .ToArray();
            var removed = clientVersions.Keys.Where(a => !_assets.ContainsKey(a)).ToArray();

            return new UpdateAssetsResponse
            {
                AssetsId = AssetsId,
                Assets = changed,
                Removed = removed
            };
        }

        private void Add(string name, bool isXml, byte[] file)
        {
            _assets[name] = new Asset
            {
                Name = name,
                Version = VersionOf(file),
                IsXml = isXml,
                File = file
            };
        }

        private void CalculateSums()
        {
            XmlSum = _assets.Values.Where(a => a.IsXml).Sum(a => a.Version);
            AssetsId = VersionOf(_assets.Values.OrderBy(a => a.Name, StringComparer.Ordinal)
                .SelectMany(a => BitConverter.GetBytes(a.Version)).ToArray());
            AssetSum = _assets.Values.Where(a => !a.IsXml).Sum(a => a.Version) + AssetsId;
        }

        /// <summary>
        /// A positive number below a million taken from the content's SHA-256, so a dozen
        /// versions add up without overflow.
        /// </summary>
        private static int VersionOf(byte[] content)
        {
            var hash = SHA256.HashData(content);
            return (int)(BitConverter.ToUInt32(hash, 0) % 999_999) + 1;
        }

        /// <summary>
        /// Paints the texture's colour, its Fill rectangles and, on a page texture, the regions of
        /// the images placed on that page.
        /// </summary>
        private static byte[] MakeTexture(XElement texture, List<XElement> images)
        {
            var width = Int(texture, "width");
            var height = Int(texture, "height");
            var pixels = new byte[width * height * 4];
            Paint(pixels, width, height, 0, 0, width, height, Attr(texture, "color"));

            foreach (var fill in texture.Elements("Fill"))
                Paint(pixels, width, height, Int(fill, "x"), Int(fill, "y"), Int(fill, "w"), Int(fill, "h"), Attr(fill, "color"));

            var page = texture.Attribute("page")?.Value;
            if (page != null)
            {
                foreach (var image in images.Where(a => Attr(a, "page") == page))
                    Paint(pixels, width, height, Int(image, "x"), Int(image, "y"), Int(image, "w"), Int(image, "h"), Attr(image, "color"));
            }

            return Png.Encode(width, height, pixels);
        }

        /// <summary>
        /// The layout GameSheetDescriptor reads: an Int32 count, then per image a String16 name
        /// and Int32 page, x, y, width and height.
        /// </summary>
        private static byte[] MakeSheetIndex(List<XElement> images)
        {
            using var stream = new MemoryStream();
            using (var writer = new ByteWriter(stream))
            {
                writer.Write(images.Count);
                foreach (var image in images)
                {
                    writer.WriteString16(Attr(image, "name"));
                    writer.Write(Int(image, "page"));
                    writer.Write(Int(image, "x"));
                    writer.Write(Int(image, "y"));
                    writer.Write(Int(image, "w"));
                    writer.Write(Int(image, "h"));
                }
            }

            return stream.ToArray();
        }

        /// <summary>
        /// An offline map in the rmap layout the client's RmapReader reads: the Object and Tile
        /// elements, each a type placed at x, y and covering w by h cells (1 by 1 when left out);
        /// no regions.
        /// </summary>
        private static byte[] MakeMap(XElement map)
        {
            using var stream = new MemoryStream();
            RmapReader.Write(stream, Int(map, "width"), Int(map, "height"), MapElements(map, "Object"),
                MapElements(map, "Tile"), Array.Empty<MapElement>());
            return stream.ToArray();
        }

        private static MapElement[] MapElements(XElement map, string name)
        {
            return map.Elements(name).Select(a => new MapElement
            {
                Type = StringUtils.ParseShort(Attr(a, "type")),
                X = (short)Int(a, "x"),
                Y = (short)Int(a, "y"),
                Width = byte.Parse(a.Attribute("w")?.Value ?? "1", CultureInfo.InvariantCulture),
                Height = byte.Parse(a.Attribute("h")?.Value ?? "1", CultureInfo.InvariantCulture)
            }).ToArray();
        }

        /// <summary>
        /// Colour is RRGGBB (opaque) or RRGGBBAA; the rectangle is cut to the texture.
        /// </summary>
        private static void Paint(byte[] pixels, int width, int height, int x, int y, int w, int h, string color)
        {
            var r = byte.Parse(color.Substring(0, 2), NumberStyles.HexNumber);
            var g = byte.Parse(color.Substring(2, 2), NumberStyles.HexNumber);
            var b = byte.Parse(color.Substring(4, 2), NumberStyles.HexNumber);
            var a = color.Length >= 8 ? byte.Parse(color.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;

            for (var py = Math.Max(0, y); py < Math.Min(height, y + h); py++)
            {
                for (var px = Math.Max(0, x); px < Math.Min(width, x + w); px++)
                {
                    var i = (py * width + px) * 4;
                    pixels[i] = r;
                    pixels[i + 1] = g;
                    pixels[i + 2] = b;
                    pixels[i + 3] = a;
                }
            }
        }

        private static string Attr(XElement element, string name)
        {
            return element.Attribute(name)?.Value
                ?? throw new InvalidDataException($"<{element.Name}> has no {name} attribute.");
        }

        private static int Int(XElement element, string name)
        {
            return int.Parse(Attr(element, name), CultureInfo.InvariantCulture);
        }
    }
}
