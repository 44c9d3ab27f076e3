/*
 * Int-backed stat identifiers, numbered from Speed at 0 to Mana at 7.
 */
namespace FensaLia.Data
{
    public enum PlayerStat : int
    {
        Speed,
        Dexterity,
        Attack,
        Vitality,
        Wisdom,
        Armor,
        Health,
        Mana,
    }
}
