/*
 * Byte-backed slot kinds with explicit values. Numbers between the groups have no name, and 252 to
 * 255 form a separate group; ItemStruct.Blank uses 255.
 */
namespace FensaLia.Data
{
    public enum SlotType : byte
    {
        generic = 0,
        axe = 1,
        dagger = 2,
        bow = 3,
        spell = 4,
        staff = 5,
        cape = 6,
        quiver = 7,
        talisman = 8,
        whip = 9,
        mask = 10,
        mortar = 11,
        robe = 20,
        armor = 21,
        lightarmor = 22,
        accessory = 30,
        nexus = 255,
        potion = 254,
        settings = 253,
        challenges = 252,
    }
}
