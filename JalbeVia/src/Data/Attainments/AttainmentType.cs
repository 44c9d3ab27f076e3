/*
 * Numbers attainment kinds in blocks of a hundred per category, from Gems at 0 up to Account at
 * 700, with the two special kinds at 998 and 999. Inside a block, every member without its own
 * number takes the previous value plus one. Because of that, inserting a member shifts the value
 * of every unnumbered member after it in that block.
 */
namespace JalbeVia.Data.Attainments
{
    public enum AttainmentType
    {
        #region Gems
        /// <summary>
        /// Unnumbered, so the Gems block starts at the default 0 and runs to GemMax at 5.
        /// </summary>
        GemConsume,
        GemConsumeSpecific,
        GemLoot,
        GemDrop,
        GemMaxSpecific,
        GemMax,
        #endregion

        #region Enemies
        /// <summary>
        /// The Enemies block runs from 100 to EnemyKilledInWorldSpecific at 109.
        /// </summary>
        EnemyKill = 100,
        EnemyKillingBlowSpecific,
        EnemyKillGroup,
        EnemyKillInDungeon,
        EnemyHitInDungeon,
        EnemyKillInBiome,
        EnemyKillOrAssistSpecific,
        EnemySplatSpecific,
        EnemyKillAsClass,
        EnemyKilledInWorldSpecific,
        #endregion

        #region Items
        ItemLootFromEnemy = 200,
        ItemLootSpecific,
        /// <summary>
        /// ItemLootSpecific is 201, so 202 has no member. The block then runs on to ItemHealHP at
        /// 217.
        /// </summary>
        ItemLootSpecificTier = 203,
        ItemLootFromEveryEvent,
        ItemUseAbility,
        ItemUseAbilitySpecific,
        ItemLootShiny,
        ItemLootShinySpecific,
        ItemCraftShiny,
        ItemCraftShinySpecific,
        ItemConsumeSpecific,
        ItemLootMysteryBox,
        ItemLootMysteryBoxSpecific,
        ItemLootMysteryBoxItemSpecific,
        ItemUseAbilitySlotTypeSpecific,
        ItemLootMysteryBoxShinyItemSpecific,
        ItemHealHP,
        #endregion

        #region Dungeons
        DungeonComplete = 300,
        DungeonCompleteSpecific,
        DungeonCompleteClassSpecific,
        DungeonCompletePlayerCount,
        DungeonKillMinion,
        /// <summary>
        /// DungeonKillMinion is 304, so 305 has no member. The block runs on to
        /// DungeonCompletePlayerCountSpecific at 317.
        /// </summary>
        DungeonKillBoss = 306,
        DungeonKillBossSpecific,
        DungeonNoHit,
        DungeonLastHit,
        DungeonKillEnemySpecific,
        DungeonKillExpGroup,
        DungeonKillOrAssistBoss,
        DungeonKillOrAssistMinion,
        DungeonKillOrAssistExpGroup,
        DungeonNoHitSpecific,
        DungeonBoostLootShrine,
        DungeonCompletePlayerCountSpecific,
        #endregion

        #region Crafting
        CraftUT = 400,
        /// <summary>
        /// 401 has no member. CraftCollectEssenceSpecific is 403 and CraftRelic is 404.
        /// </summary>
        CraftCollectEssence = 402,
        CraftCollectEssenceSpecific,
        CraftRelic,
        /// <summary>
        /// 405 has no member. The block ends at CraftItemSpecific, 409.
        /// </summary>
        CraftCrate = 406,
        CraftDust,
        CraftTurnIn,
        CraftItemSpecific,
        #endregion

        #region Tile Discovery
        DiscoverTiles = 500,
        DiscoverBiome,
        DiscoverDungeon,
        #endregion

        #region Glory and Player Level
        /// <summary>
        /// The Glory and Player Level block runs from 600 to PlayerRespectOtherGrave at 606.
        /// </summary>
        PlayerLevel = 600,
        PlayerGlory,
        PlayerDieWithGlory,
        PlayerDieWithGloryAtleast,
        PlayerDie,
        PlayerCurrentGlory,
        PlayerRespectOtherGrave,
        #endregion

        #region Account
        AccountPlayTime = 700,
        AccountGloryAmount,
        AccountGlorySpent,
        AccountGlorySpentOnItemSpecific,
        AccountCurrentMaxedCharacters,
        AccountMaxedCharacters,
        AccountLoginSpecificDay,
        AccountDailyLogin,
        AccountCompleteDailyQuest,
        AccountCompleteDailyQuestTierSpecific,
        #endregion

        #region Hidden/Secret attainments
        /// <summary>
        /// These two sit outside the hundreds blocks.
        /// </summary>
        Hidden = 998,
        Secret = 999
        #endregion
    }
}
