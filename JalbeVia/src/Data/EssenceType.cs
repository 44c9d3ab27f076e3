/*
 * Numbers the essence kinds and pairs each one with display text through StringValue. None is -1,
 * so the default value 0 is Mushroom_Forest, not None. Code that needs "no essence" must set None
 * on purpose.
 */
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    public enum EssenceType
    {
        [StringValue("None")]
        None = -1,

        [StringValue("Mushroom Forest")]
        Mushroom_Forest = 0,
        [StringValue("Frost Cavern")]
        Frost_Cavern = 1,
        [StringValue("River Maze")]
        River_Maze = 2,
        [StringValue("Chasm of Dread")]
        Chasm_Of_Dread = 3,
        /// <summary>
        /// Here the member name and the text differ: Asuras displays as "Shrine of Devas". A
        /// look-up by text must use the attribute string, not the name.
        /// </summary>
        [StringValue("Shrine of Devas")]
        Asuras = 4,
        /// <summary>
        /// The text keeps an apostrophe that the member name drops, as with Thiefs_Cave.
        /// </summary>
        [StringValue("Harbinger's Oblivion")]
        Harbingers_Oblivion = 5,
        [StringValue("Reaper")]
        Reaper = 6,
        [StringValue("Great Eagle")]
        Great_Eagle = 7,


        [StringValue("Corrupted Skull")]
        Corrupted_Skull = 8,
        [StringValue("Crimson Lord")]
        Crimson_Lord = 9,
        [StringValue("Conquest")]
        Conquest = 10,
        [StringValue("Legion")]
        Legion = 11,
        [StringValue("Corruption")]
        Corruption = 12,
        [StringValue("Void")]
        Void = 13,


        [StringValue("Flower Thicket")]
        Flower_Thicket = 14,
        [StringValue("Trembling Giant")]
        Trembling_Giant = 15,
        [StringValue("Primal Marsh")]
        Primal_Marsh = 16,
        [StringValue("Rampant Citadel")]
        Rampant_Citadel = 17,
        [StringValue("Butterfly Woods")]
        Butterfly_Woods = 18,
        [StringValue("Infested Cellar")]
        Infested_Cellar = 19,
        [StringValue("Ancient Ruins")]
        Ancient_Ruins = 20,
        /// <summary>
        /// Numbering jumps from 20 to 24, so 21 to 23 have no member. Casting one of them gives an
        /// unnamed value.
        /// </summary>
        [StringValue("Thief's Cave")]
        Thiefs_Cave = 24,
        [StringValue("Love")]
        Love = 25,
        [StringValue("Axis of Trade")]
        Axis_Of_Trade = 26,

        /// <summary>
        /// The last two kinds continue the numbering at 27 and 28.
        /// </summary>
        [StringValue("Ravana")]
        Ravana = 27,
        [StringValue("Darza")]
        Darza = 28,
    }
}
