using JalbeVia.Tools;

namespace JalbeVia.Data.Attainments
{
    /// <summary>
    /// Look-ups go by the StringValue text, and Shield carries the text "NShieldone", not "Shield",
    /// so a name-based search will not find it.
    /// </summary>
    public enum AttainmentCategory
    {
        [StringValue("None")]
        None,
        [StringValue("Account")]
        Account,
        [StringValue("Gems")]
        Gems,
        [StringValue("Enemies")]
        Enemies,
        [StringValue("Items")]
        Items,
        [StringValue("Unique")]
        Unique,
        [StringValue("Relics")]
        Relics,
        [StringValue("Dungeons")]
        Dungeons,
        [StringValue("Glory")]
        Glory,
        [StringValue("Crafting")]
        Crafting,
        [StringValue("NShieldone")]
        Shield,
        [StringValue("Event")]
        Event
    }
}
