using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JalbeVia.Data.Attainments;
using JalbeVia.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DarzaInternalNet.Attainments
{
    /// <summary>
    /// One goal of an attainment (one "Class" element): its texts, bar colour, icon and stages.
    /// Each kind of goal is a subclass that names its AttainmentType and reads its own extra
    /// elements after calling base.Parse. Kind is the AttainmentType name, which Attainment.Write
    /// sends so Read can create the right subclass. In JSON the subclass is chosen the same way,
    /// from "Kind".
    /// </summary>
    [JsonConverter(typeof(AttainmentClassConverter))]
    public abstract class AttainmentClass
    {
        public abstract AttainmentType Attainment { get; }

        /// <summary>
        /// The AttainmentType name of this goal, for example "GemConsume".
        /// </summary>
        public string Kind => Attainment.ToString();

        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Extra note shown behind an info button; empty when there is none.
        /// </summary>
        public string Info { get; set; }
        /// <summary>
        /// Progress bar style: "Score", "ScoreInfinite", "Stellar", "Divine" or "Gold".
        /// </summary>
        public string Color { get; set; }
        /// <summary>
        /// Id of the item or object drawn as the goal's icon; empty for none.
        /// </summary>
        public string Icon { get; set; }
        /// <summary>
        /// A repeatable goal restarts its last stage once complete. Only the last class of an
        /// attainment may be repeatable.
        /// </summary>
        public bool Repeatable { get; set; }
        public AttainmentStage[] Stages { get; set; } = Array.Empty<AttainmentStage>();

        /// <summary>
        /// Reads the shared settings: Name, Description, Info, Color (default "Score") and Icon
        /// elements, a Repeatable flag set by presence, and one Stage element per stage in order.
        /// </summary>
        public virtual void Parse(XElement e)
        {
            Name = XmlUtils.String(e, "Name", false) ?? string.Empty;
            Description = XmlUtils.String(e, "Description", false) ?? string.Empty;
            Info = XmlUtils.String(e, "Info", false) ?? string.Empty;
            Color = XmlUtils.String(e, "Color", false) ?? "Score";
            Icon = XmlUtils.String(e, "Icon", false) ?? string.Empty;
            Repeatable = XmlUtils.Exists(e, "Repeatable");
            Stages = e.Elements("Stage").Select(AttainmentStage.Parse).ToArray();
        }

        /// <summary>
        /// A copy of the same subclass with all fields copied and its own copies of the stages.
        /// </summary>
        public AttainmentClass Clone()
        {
            var clone = (AttainmentClass)MemberwiseClone();
            clone.Stages = Stages.Select(stage => stage.Clone()).ToArray();
            return clone;
        }

        /// <summary>
        /// Writes Name, Color and Icon as 8-bit-length strings, Description and Info as 16-bit-length
        /// strings, Repeatable, then the stage count as an int and each stage. Subclasses append
        /// their own fields after this.
        /// </summary>
        public virtual void Write(ByteWriter w)
        {
            w.WriteString8(Name);
            w.WriteString16(Description);
            w.WriteString16(Info);
            w.WriteString8(Color);
            w.WriteString8(Icon);
            w.Write(Repeatable);

            w.Write(Stages.Length);
            foreach (var stage in Stages)
                stage.Write(w);
        }

        public virtual void Read(ByteReader r)
        {
            Name = r.ReadString8();
            Description = r.ReadString16();
            Info = r.ReadString16();
            Color = r.ReadString8();
            Icon = r.ReadString8();
            Repeatable = r.ReadBool();

            var stageCount = r.ReadInt32();
            Stages = new AttainmentStage[stageCount];
            for (var i = 0; i < stageCount; i++)
            {
                var stage = new AttainmentStage();
                stage.Read(r);
                Stages[i] = stage;
            }
        }

        /// <summary>
        /// Creates the subclass an AttainmentType belongs to; throws for a type no subclass has.
        /// </summary>
        public static AttainmentClass Create(AttainmentType type)
        {
            return (AttainmentClass)Activator.CreateInstance(ClassTypes[type]);
        }

        private static readonly Dictionary<AttainmentType, Type> ClassTypes = typeof(AttainmentClass).Assembly
            .GetTypes()
            .Where(a => typeof(AttainmentClass).IsAssignableFrom(a) && !a.IsAbstract)
            .ToDictionary(a => ((AttainmentClass)Activator.CreateInstance(a)).Attainment, a => a);

        /// <summary>
        /// Reads an AttainmentClass from JSON into the subclass named by its "Kind" (or, without
        /// one, its numeric "Attainment"); writing uses the default layout.
        /// </summary>
        private class AttainmentClassConverter : JsonConverter
        {
            public override bool CanWrite => false;

            public override bool CanConvert(Type objectType) => typeof(AttainmentClass).IsAssignableFrom(objectType);

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                    return null;

                var obj = JObject.Load(reader);
                var kind = (string)obj["Kind"];
                var type = kind != null ? kind.ToEnum<AttainmentType>() : (AttainmentType)(int)obj["Attainment"];

                var attainmentClass = Create(type);
                using (var objReader = obj.CreateReader())
                    serializer.Populate(objReader, attainmentClass);
                return attainmentClass;
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
