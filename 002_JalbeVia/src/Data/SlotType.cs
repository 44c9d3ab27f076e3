using JalbeVia.Tools;

namespace JalbeVia.Data
{
    /// <summary>
    /// Values are explicit and not in order (30 to 36 sit after 65 to 69), so never infer a value
    /// from position. 255 is the largest byte value.
    /// </summary>
    public enum SlotType
    {
        Generic = 0,
        Axe = 1,
        Dagger = 2,
        Bow = 3,
        Element = 4,
        Staff = 5,
        Cape = 6,
        Quiver = 7,
        Talisman = 8,
        Whip = 9,
        Mask = 10,
        Mortar = 11,
        Crosier = 12,
        Helmet = 13,

        Robe = 20,
        Heavy = 21,
        Light = 22,

        SmallCloth = 65,
        LargeCloth = 66,

        Pets = 67,
        Skins = 68,
        Hats = 69,

        Accessory = 30,
        Spirit = 31,
        ReforgeScroll = 32,

        PlayerToggle = 33,
        CameraOffset = 34,
        Autofire = 35,
        ShowBagContents = 36,

        Universal = 255,
    }
}
