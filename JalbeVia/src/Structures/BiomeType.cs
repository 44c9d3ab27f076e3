/*
 * Numbers biome kinds as bytes from 0 to 13, with None at 0 and so the default. Every number is
 * written out, so moving a member keeps its value.
 */
namespace JalbeVia.Structures
{
    public enum BiomeType : byte
    {
        None = 0,
        LowGrass = 1,
        LowPlains = 2,
        LowForest = 3,
        MidPlains = 4,
        MidForest = 5,
        HighPlains = 6,
        HighForest = 7,
        Mountains = 8,
        MountainsNorth = 9,
        MountainsSouth = 10,
        MountainsEast = 11,
        MountainsWest = 12,
        Road = 13,
    }
}
