namespace FensaLia.Darza.Game.UI.Components {

    /// <summary>
    /// Object types of the playable characters, as held by SkinData.CharacterType; ItemNode.GetColor
    /// casts such a type to this enum to pick the name colour. Wizard_s is 0x200, the character
    /// type SkinData falls back to, and the others follow in class order.
    /// </summary>
    public enum ObjectType : short {
        Wizard_s = 0x200,
        Archer_s,
        Knight_s,
        Priest_s,
        Prisoner_s,
        Gravedigger_s,
        Jouster_s,
        Summoner_s,
        Mender_s
    }
}
