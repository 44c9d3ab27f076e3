/*
 * Names 65 sound effects with implicit values 0 to 64 in declared order; inserting or reordering
 * members changes the value of every later effect.
 */
namespace FensaLia.Data;

public enum SoundEffects
{
    Notification,
    BagDrop,
    Loot,
    Loot2,
    RareLoot,
    walkSnow,
    playerDeath,
    uiSplash,
    uiInventory,
    uiDungeonComplete,
    /// <summary>
    /// The seven fire-swoosh variants take consecutive values 10 to 16.
    /// </summary>
    sfxFireSwoosh1,
    sfxFireSwoosh2,
    sfxFireSwoosh3,
    sfxFireSwoosh4,
    sfxFireSwoosh5,
    sfxFireSwoosh6,
    sfxFireSwoosh7,
    sfxEnchanted,
    sfxUnsheathed,
    sfxHolySlash,
    sfxEnchantedUnsheathed,
    uiLevelUp,
    uiClick,
    uiError,
    hitBeast1,
    hitBird1,
    hitBlob1,
    hitBush1,
    hitDragon1,
    hitGoblin1,
    hitGremlin1,
    hitInsect1,
    hitRock1,
    hitRodent1,
    hitSlime1,
    hitTree1,
    deathBeast1,
    deathBird1,
    deathBlob1,
    deathBush1,
    deathDragon1,
    deathGoblin1,
    deathGremlin1,
    deathInsect1,
    deathRock1,
    deathRodent1,
    deathSlime1,
    deathTree1,
    lootGeneric,
    lootSoulbound,
    lootValuable,
    lootRare,
    lootUnique,
    lootRelic,
    /// <summary>
    /// The crystal and arachnid hit and death sounds come after the loot sounds, not with the other
    /// creature pairs.
    /// </summary>
    hitCrystal1,
    deathCrystal1,
    hitArachnid1,
    deathArachnid1,
    playerHit,
    shootAxe,
    shootBow,
    shootDagger,
    shootElement,
    consumeGem,
    consumePotion
}
