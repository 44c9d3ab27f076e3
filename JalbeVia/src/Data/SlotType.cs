/*
 * Numbers item slot kinds. Related kinds share a numeric range: weapons and gear at 0 to 13,
 * armour at 20 to 22, others at 30 to 36 and 65 to 69, and Universal at 255. Client-only kinds
 * start at 100. Every value is written out, so moving a member never changes its number. Many
 * names are aliases that share a value with an earlier member.
 */
using JalbeVia.Tools;

namespace JalbeVia.Data
{
    public enum SlotType
    {
        /// <summary>
        /// Generic is 0 and therefore the default for an unset SlotType.
        /// </summary>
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

        /// <summary>
        /// 14 to 19 have no member.
        /// </summary>
        Robe = 20,
        Heavy = 21,
        Light = 22,

        SmallCloth = 65,
        LargeCloth = 66,

        Pets = 67,
        Skins = 68,
        Hats = 69,

        /// <summary>
        /// Declared after 69 but numbered lower, so declaration order is not numeric order.
        /// </summary>
        Accessory = 30,
        Spirit = 31,
        ReforgeScroll = 32,

        PlayerToggle = 33,
        CameraOffset = 34,
        Autofire = 35,
        ShowBagContents = 36,

        Universal = 255,

        /// <summary>
        /// Slot kinds the client names that have no items of their own here: always-usable
        /// kinds, storage, and the class-specific weapons, orbitals and rings. They take the
        /// free values from 100 up.
        /// </summary>
        EQ = 100,
        Object = 101,
        StoneT1 = 102,
        StoneT2 = 103,
        StoneT3 = 104,
        StoneT4 = 105,
        StoneT5 = 106,
        Backpack = 107,
        Vault = 108,
        Consumable = 109,
        /// <summary>
        /// None here is 110, not 0. An unset SlotType reads as Generic, not None.
        /// </summary>
        None = 110,
        Caster = 111,
        MeleeCombat = 112,
        RangedCombat = 113,
        Rogue = 114,
        ArmorOrbital = 115,
        BarrierOrbital = 116,
        InspirationalOrbital = 117,
        QuiverOrbital = 118,
        IceOrbital = 119,
        StarOrbital = 120,
        Ring2 = 121,
        Ring3 = 122,
        Ring4 = 123,
        Ring5 = 124,
        Ring6 = 125,
        Ring7 = 126,
        Ring8 = 127,
        Ring9 = 128,
        Ring10 = 129,
        RingCaster = 130,
        RingWarrior = 131,
        RingRanger = 132,
        Mage = 133,
        Tank = 134,
        Ranged = 135,
        Assassin = 136,
        Magus = 137,
        Fighter = 138,
        Titan = 139,
        Marksman = 140,
        Alchemist = 141,
        Lord = 142,
        Dragon = 143,
        Priest = 144,
        Gladiator = 145,
        MagusPriest = 146,
        FighterGladiator = 147,
        MarksmanAlchemist = 148,

        // Other names for the slot types above, as the client code writes them.
        Any = Generic,
        /// <summary>
        /// The aliases add no new values. Enum.Parse accepts any of them, but ToString on a shared
        /// value may return any of its names, so compare values, not names. Enum.GetValues also
        /// lists a shared value once per name.
        /// </summary>
        SLOT = Generic,
        Default = Generic,
        Blank = Generic,
        Unknown = Generic,
        /// <summary>
        /// All shares 255 with Universal.
        /// </summary>
        All = Universal,
        AXE = Axe,
        DAGGER = Dagger,
        BOW = Bow,
        ELEMENT = Element,
        STAFF = Staff,
        CAPE = Cape,
        QUIVER = Quiver,
        TALISMAN = Talisman,
        WHIP = Whip,
        MASK = Mask,
        MORTAR = Mortar,
        CROSIER = Crosier,
        HELMET = Helmet,
        ROBE = Robe,
        HEAVY = Heavy,
        LIGHT = Light,
        ACCESSORY = Accessory,
        REFORGE_SCROLL = ReforgeScroll,
        PLAYER_TOGGLE = PlayerToggle,
        CAMERA_OFFSET = CameraOffset,
        AUTOFIRE = Autofire,
        SHOW_BAG_CONTENTS = ShowBagContents,
    }
}
