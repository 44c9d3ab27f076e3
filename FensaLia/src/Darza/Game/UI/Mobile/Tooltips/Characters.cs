namespace FensaLia.Darza.Game.UI.Mobile.Tooltips
{
    /// <summary>
    /// Object types of the playable characters, as held by SkinData.CharacterType. Wizard is the
    /// mage (0x200, the type SkinData falls back to), Rogue the archer, Hunter the wyrm rider and
    /// Warrior the juggernaut; 0x207 belongs to no class.
    /// </summary>
    public static class Characters
    {
        public const short Wizard = 0x200;
        public const short Paladin = 0x201;
        public const short Rogue = 0x202;
        public const short Assassin = 0x203;
        public const short Hunter = 0x204;
        public const short Warrior = 0x205;
        public const short Apothecary = 0x206;
        public const short Bishop = 0x208;
        public const short Gladiator = 0x209;
    }
}
