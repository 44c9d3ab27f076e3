/*
 * Stores item flags as one bit each, combined with bitwise OR in a byte. For example, Soulbound |
 * Shiny is 9.
 */
using System;

namespace JalbeVia.Structures
{
    [Flags]
    public enum ItemFlags : byte
    {
        Soulbound = 0b0000_0001,
        CharacterBound = 0b0000_0010,
        HasBeenPickedUp = 0b0000_0100,
        Shiny = 0b0000_1000
    }
}
