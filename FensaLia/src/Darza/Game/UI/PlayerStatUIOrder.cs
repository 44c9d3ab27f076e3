using JalbeVia.Data;

namespace FensaLia.Darza.Game.UI
{
    /// <summary>
    /// The order in which the UI lists the eight primary stats: health, mana, attack, armor,
    /// dexterity, speed, vitality, wisdom (the order of the tooltips' stat names).
    /// </summary>
    public static class PlayerStatUIOrder
    {
        private static readonly PlayerStat[] Order =
        {
            PlayerStat.Health,
            PlayerStat.Mana,
            PlayerStat.Attack,
            PlayerStat.Armor,
            PlayerStat.Dexterity,
            PlayerStat.Speed,
            PlayerStat.Vitality,
            PlayerStat.Wisdom
        };

        /// <summary>
        /// The stat shown at the given position, 0 to 7.
        /// </summary>
        public static PlayerStat GetPlayerStat(int index)
        {
            return Order[index];
        }
    }
}
