/*
 * Numbers status effects from Shielded at 0 to Weakened at 64, in declaration order.
 * Newtonsoft.Json writes each effect as its EnumMember text, not its number. The same texts are
 * read back into values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Runtime.Serialization;

namespace JalbeVia.Data
{
    /// <summary>
    /// StringEnumConverter writes the EnumMember text. On reading, it matches that text or the
    /// member name, and it also accepts integers by default. A string that matches neither makes
    /// deserialisation throw.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum StatusEffect
    {
        /// <summary>
        /// Values follow position: Shielded is 0 and Enfeebled is 30. Moving a member changes the
        /// number of every member after it.
        /// </summary>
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
        /// <summary>
        /// The text has a space, so JSON carries "Armor Broken", not the member name. The same
        /// holds for the other multi-word effects.
        /// </summary>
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
        /// <summary>
        /// Text and name differ in spacing only: "Fear of the Bull".
        /// </summary>
        [EnumMember(Value = "Fear of the Bull")] FearOfTheBull,
        [EnumMember(Value = "Cutscene")] Cutscene,
        [EnumMember(Value = "Trade Backing")] TradeBacking,
        [EnumMember(Value = "Residential Backing")] ResidentialBacking,
        [EnumMember(Value = "Agricultural Backing")] AgriculturalBacking,
        [EnumMember(Value = "City Backing")] CityBacking,
        [EnumMember(Value = "Grounded")] Grounded,
        [EnumMember(Value = "Enfeebled")] Enfeebled,

        // Effects the client names that the list above does not have; each is a value of its
        // own, so existing values and texts stay as they are.
        [EnumMember(Value = "Armor Break Immunity")] ArmorBreakImmunity,
        /// <summary>
        /// Appended effects continue from 31, after Enfeebled, so ArmorReduced is 32.
        /// </summary>
        [EnumMember(Value = "Armor Reduced")] ArmorReduced,
        [EnumMember(Value = "Armor Rend Slow")] ArmorRendSlow,
        [EnumMember(Value = "Berserk")] Berserk,
        [EnumMember(Value = "Blind")] Blind,
        [EnumMember(Value = "Bloodlust")] Bloodlust,
        [EnumMember(Value = "Curse")] Curse,
        [EnumMember(Value = "Curse I")] CurseI,
        [EnumMember(Value = "Curse II")] CurseII,
        [EnumMember(Value = "Darkness")] Darkness,
        [EnumMember(Value = "Dazed")] Dazed,
        [EnumMember(Value = "Decrepit")] Decrepit,
        [EnumMember(Value = "Dizzy")] Dizzy,
        [EnumMember(Value = "Energized")] Energized,
        [EnumMember(Value = "Erupting")] Erupting,
        [EnumMember(Value = "Exposed")] Exposed,
        [EnumMember(Value = "Hastened")] Hastened,
        /// <summary>
        /// The name uses an underscore where the text has a space.
        /// </summary>
        [EnumMember(Value = "Invincible Short")] Invincible_Short,
        [EnumMember(Value = "Paused")] Paused,
        [EnumMember(Value = "Petrified")] Petrified,
        [EnumMember(Value = "Poison I")] PoisonI,
        [EnumMember(Value = "Poison II")] PoisonII,
        [EnumMember(Value = "Quiet")] Quiet,
        /// <summary>
        /// Shield (54) is a different value from Shielded (0), and each has its own text.
        /// </summary>
        [EnumMember(Value = "Shield")] Shield,
        [EnumMember(Value = "Sick")] Sick,
        [EnumMember(Value = "Silence")] Silence,
        /// <summary>
        /// Slow (57) and Slowed (7) are separate values.
        /// </summary>
        [EnumMember(Value = "Slow")] Slow,
        [EnumMember(Value = "Sluggish")] Sluggish,
        /// <summary>
        /// Speed (59), Speedy (14) and SpeedBoost (60) are all separate values.
        /// </summary>
        [EnumMember(Value = "Speed")] Speed,
        [EnumMember(Value = "Speed Boost")] SpeedBoost,
        [EnumMember(Value = "Strengthened")] Strengthened,
        [EnumMember(Value = "Targeted")] Targeted,
        [EnumMember(Value = "Unstable")] Unstable,
        /// <summary>
        /// Weakened ends the list at 64. Weak stays at 9.
        /// </summary>
        [EnumMember(Value = "Weakened")] Weakened
    }
}
