using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace JalbeVia.Data
{
    /// <summary>
    /// Serialized to JSON as the EnumMember text, not as a number, so changing a Value string
    /// breaks data already saved or sent. Several texts contain spaces, so the member name cannot
    /// stand in for them. Reordering keeps the JSON but changes the numeric values used anywhere
    /// else.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StatusEffect
    {
        [EnumMember(Value = "Shielded")] Shielded,
        [EnumMember(Value = "Fury")] Fury,
        [EnumMember(Value = "Healing")] Healing,
        [EnumMember(Value = "Empowered")] Empowered,
        [EnumMember(Value = "Invisible")] Invisible,
        [EnumMember(Value = "Invulnerable")] Invulnerable,
        [EnumMember(Value = "Paralyzed")] Paralyzed,
        [EnumMember(Value = "Slowed")] Slowed,
        [EnumMember(Value = "Armored")] Armored,
        [EnumMember(Value = "Weak")] Weak,
        [EnumMember(Value = "Dispel")] Dispel,
        [EnumMember(Value = "Confused")] Confused,
        [EnumMember(Value = "Bleeding")] Bleeding,
        [EnumMember(Value = "Armor Broken")] ArmorBroken,
        [EnumMember(Value = "Speedy")] Speedy,
        [EnumMember(Value = "Invincible")] Invincible,
        [EnumMember(Value = "Hallucinating")] Hallucinating,
        [EnumMember(Value = "Blessed")] Blessed,
        [EnumMember(Value = "Burdened")] Burdened,
        [EnumMember(Value = "Minify")] Minify,
        [EnumMember(Value = "Gigantify")] Gigantify,
        [EnumMember(Value = "Vulnerable")] Vulnerable,
        [EnumMember(Value = "Damage Down")] DamageDown,
        [EnumMember(Value = "Fear of the Bull")] FearOfTheBull,
        [EnumMember(Value = "Cutscene")] Cutscene,
        [EnumMember(Value = "Trade Backing")] TradeBacking,
        [EnumMember(Value = "Residential Backing")] ResidentialBacking,
        [EnumMember(Value = "Agricultural Backing")] AgriculturalBacking,
        [EnumMember(Value = "City Backing")] CityBacking,
        [EnumMember(Value = "Grounded")] Grounded,
        [EnumMember(Value = "Enfeebled")] Enfeebled
    }
}
