/*
 * Names three particle kinds that Newtonsoft.Json writes and reads as their EnumMember strings,
 * which here equal the member names.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace JalbeVia.Structures
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum AoeParticles
    {
        [EnumMember(Value = "None")] None,
        [EnumMember(Value = "Healing")] Healing,
        [EnumMember(Value = "Circle")] Circle
    }
}
