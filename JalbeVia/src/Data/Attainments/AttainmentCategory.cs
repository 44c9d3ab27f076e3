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
        Event,

        // Other names for the categories above, as the client code writes them. They carry no
        // StringValue, so look-ups by text still find only the names above. Top to DailyGold are
        // the screen places of categories 1 to 11 in order.
        Top = Account,
        TopCenter = Gems,
        TopRight = Enemies,
        Left = Items,
        Center = Unique,
        Right = Relics,
        Bot = Dungeons,
        BotCenter = Glory,
        BotRight = Crafting,
        TutorialsCategory = Shield,
        DailyGold = Event,
        // The event tile, the menu's eleventh, is drawn with the gold egg; no sprite name stands
        // for it in TextureManager's list.
        GoldEgg = Event,
        Gem = Gems,
        Enemy = Enemies,
        Item = Items,
        Relic = Relics,
        Dungeon = Dungeons,
        Mage = Account,
        DexterityGem = Gems,
        ApexDarza = Enemies,
        NormalBag = Items,
        UTBag = Unique,
        RelicBag = Relics,
        FrostCavern = Dungeons,
        WeaponCrate = Crafting,
        // Start pages that this version does not have: the menu opens on the overview.
        Bosses = None,
        Milestones = None,
        Chapter01 = None
    }
}
