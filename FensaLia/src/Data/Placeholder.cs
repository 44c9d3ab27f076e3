/*
 * Names 25 placeholder kinds with implicit values from Home at 0 to Helmet at 24; None is 21, not
 * 0.
 */
namespace FensaLia.Data;

public enum Placeholder
{
    Home,
    Potion,
    Talisman,
    Accessory,
    Armor,
    Axe,
    Bow,
    Cape,
    Dagger,
    LightArmor,
    Quiver,
    Robe,
    Spell,
    Staff,
    Settings,
    Challenges,
    Whip,
    Mask,
    Mortar,
    Generic,
    Backpack,
    None,
    Crosier,
    Essence,
    Helmet
}
