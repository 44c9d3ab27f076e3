/*
 * Defines an attainment record that is loaded from XML, deep-copied, and written to or read from a
 * compact binary form. Parsing reads the fixed fields, then turns each Class child into a concrete
 * AttainmentClass. The subclass is chosen by the child's Kind through a per-thread type table
 * built by reflection. The binary layout writes every class kind before any class body, so Read
 * can create the right subclass before reading its body. Write and Read must keep the same field
 * order.
 */
using DarzaInternalNet.Attainments;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using JalbeVia.Exceptions;
using JalbeVia.Tools;

namespace JalbeVia.Data.Attainments
{
    public class Attainment
    {
        /// <summary>
        /// Maps each AttainmentType to its concrete AttainmentClass subclass; being ThreadLocal,
        /// every thread builds its own copy the first time it reads Value, so the dictionary is
        /// never shared between threads.
        /// </summary>
        private static readonly ThreadLocal<Dictionary<AttainmentType, Type>> DataTypes = new ThreadLocal<Dictionary<AttainmentType, Type>>(() =>
        {
            var type = typeof(AttainmentClass);

            // Scans only the assembly that defines AttainmentClass; every subclass found must have
            // a public parameterless constructor, since each one is instantiated just to read its
            // Attainment property.
            var allTypes = type.Assembly.GetTypes().Where(a => type.IsAssignableFrom(a));

            var dict = new Dictionary<AttainmentType, Type>();

            foreach (var i in allTypes)
            {
                // The base type itself is not a registrable kind and is skipped.
                if (i == type)
                    continue;

                var attType = (AttainmentClass)Activator.CreateInstance(i);

                // Add throws if two subclasses report the same AttainmentType, so each kind must
                // belong to exactly one class.
                dict.Add(attType.Attainment, attType.GetType());
            }

            return dict;
        });

        private static AttainmentClass HandleAttainmentClass(XElement e)
        {
            // Kind is required; its text must convert to an AttainmentType, and the table must
            // hold a subclass for that kind or the indexer throws.
            var kind = XmlUtils.String(e, "Kind", true).ToEnum<AttainmentType>();

            var attainment = (AttainmentClass) Activator.CreateInstance(DataTypes.Value[kind]);

            // A fresh instance per element, so each parsed class owns its own state.
            attainment.Parse(e);

            return attainment;
        }

        public AttainmentCategory Category { get; set; }
        public Int16 Type { get; set; }
        public string Name { get; set; }
        public byte Season { get; set; }
        public bool ForceNewLine { get; set; }
        public Int16 ParseIndex { get; set; }
        public bool Retired { get; set; }

        [JsonIgnore] public bool Hidden { get; set; }
        [JsonIgnore] public bool Secret { get; set; }

        public AttainmentClass[] Classes { get; set; }

        /// <summary>
        /// Reads the type and name attributes, the Category and Season child values, and one
        /// AttainmentClass per Class child in document order. Hidden, Secret, ForceNewLine and
        /// Retired become true when the child element is present, whatever its content, and
        /// ParseIndex is left at 0.
        /// </summary>
        public static Attainment Parse(XElement e)
        {
            var attainment = new Attainment
            {
                Type = Int16.Parse(XmlUtils.Attribute(e, "type", true)),
                Name = XmlUtils.Attribute(e, "name", true),
                Category = XmlUtils.String(e, "Category", true).ToEnum<AttainmentCategory>(),
                Season = Byte.Parse(XmlUtils.String(e, "Season", true)),
                Classes = e.Elements("Class").Select(HandleAttainmentClass).ToArray(),
                Hidden = XmlUtils.Exists(e, "Hidden"),
                Secret = XmlUtils.Exists(e, "Secret"),
                ForceNewLine = XmlUtils.Exists(e, "ForceNewLine"),
                Retired = XmlUtils.Exists(e, "Retired")

            };

            // Only the final class may be Repeatable: the loop stops before testing the last
            // index, so with classes A, B, C a repeatable C passes while a repeatable B throws; an
            // empty class list skips the check.
            for (var i = 0; i < attainment.Classes.Length; i++)
            {
                var current = attainment.Classes[i];

                if (i == attainment.Classes.Length - 1)
                    break;

                if (current.Repeatable)
                    throw new Exception("Only the last Attainment Class can be repeatable.");
            }

            return attainment;
        }

        /// <summary>
        /// Classes are deep-copied through each class's Clone, so changing a clone's classes leaves
        /// this instance untouched.
        /// </summary>
        public Attainment Clone()
        {
            return new Attainment
            {
                Type = Type,
                Name = Name,
                Category = Category,
                Season = Season,
                Classes = Classes.Select(attainmentClass => attainmentClass.Clone()).ToArray(),
                Hidden = Hidden,
                Secret = Secret,
                ForceNewLine = ForceNewLine,
                ParseIndex = ParseIndex,
                Retired = Retired
            };
        }

        /// <summary>
        /// Layout: Int16 Type, length-prefixed Name, Int32 Category, byte Season, bool
        /// ForceNewLine, Int16 ParseIndex, Int32 class count; Hidden, Secret and Retired are not
        /// written.
        /// </summary>
        public void Write(ByteWriter w)
        {
            w.Write(Type);
            w.WriteString8(Name);
            w.Write((int)Category);
            w.Write(Season);
            w.Write(ForceNewLine);
            w.Write(ParseIndex);
            w.Write(Classes.Length);

            // All kinds go out before any class body so Read knows which subclass to build for
            // every body.
            foreach (var c in Classes)
            {
                w.WriteString8(c.Kind);
            }

            foreach (var c in Classes)
            {
                c.Write(w);
            }
        }

        /// <summary>
        /// Decodes the base64 text and reads one attainment from it; Convert.FromBase64String
        /// throws FormatException on text that is not valid base64.
        /// </summary>
        public static Attainment Read(string buffer)
        {
            using (var ms = new MemoryStream(Convert.FromBase64String(buffer)))
            using (var reader = new ByteReader(ms))
            {
                var attainment = new Attainment();
                attainment.Read(reader);
                return attainment;
            }
        }

        /// <summary>
        /// Must mirror Write field for field; Hidden, Secret and Retired are absent from the stream
        /// and keep their current values, false on a fresh instance.
        /// </summary>
        public void Read(ByteReader r)
        {
            Type = r.ReadInt16();
            Name = r.ReadString8();
            Category = (AttainmentCategory)r.ReadInt32();
            Season = r.ReadByte();
            ForceNewLine = r.ReadBool();
            ParseIndex = r.ReadInt16();
            var classesLength = r.ReadInt32();
            Classes = new AttainmentClass[classesLength];

            var kinds = new string[classesLength];
            for (var i = 0; i < classesLength; i++)
            {
                kinds[i] = r.ReadString8();
            }

            // Each kind string becomes an AttainmentType again, and the matching subclass is
            // created and then fills itself from the stream, in the same order Write emitted the
            // bodies.
            for (var i = 0; i < classesLength; i++)
            {
                var kind = kinds[i].ToEnum<AttainmentType>();

                var attainmentClass = (AttainmentClass)Activator.CreateInstance(DataTypes.Value[kind]);

                attainmentClass.Read(r);

                Classes[i] = attainmentClass;
            }

        }
    }
}
