namespace FensaLia.Data;

/// <summary>
/// Values run Axe 0 to ShowBagContents 29 in declared order; inserting a member renumbers the later
/// ones.
/// </summary>
public enum SlotTypeSprites
{
    Axe,
    Bow,
    Dagger,
    Element,
    Heavy,
    Accessory,
    Cape,
    Quiver,
    Talisman,
    Staff,
    Light,
    Potion,
    Mask,
    Mortar,
    Whip,
    Crosier,
    Robe,
    Generic,
    Backpack,
    Essence,
    Settings,
    Home,
    Beyond,
    ReforgeScroll,
    Helmet,
    AddEssenceSlot,
    PlayerToggle,
    CameraOffset,
    Autofire,
    ShowBagContents,
    /// <summary>
    /// The way back to the nexus (The Beyond) shows the Beyond cell.
    /// </summary>
    BackToNexus = Beyond
}
