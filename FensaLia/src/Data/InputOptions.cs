/*
 * Names 32 input actions with implicit values 0 to 31 in declared order; inserting or reordering
 * members shifts the value of every later action.
 */
namespace FensaLia.Data;

public enum InputOptions
{
    WalkUp,
    WalkDown,
    WalkLeft,
    WalkRight,
    RotateLeft,
    RotateRight,
    ResetCamera,
    OffsetCamera,
    WorldScaleZoom,
    Nexus,
    ShowOptions,
    AutoFire,
    UseAbility,
    ToggleBackpack,
    Activate,
    /// <summary>
    /// UseSlot1 to UseSlot8 take consecutive values 15 to 22, so slot n is UseSlot1 + (n - 1).
    /// </summary>
    UseSlot1,
    UseSlot2,
    UseSlot3,
    UseSlot4,
    UseSlot5,
    UseSlot6,
    UseSlot7,
    UseSlot8,
    UseHealthPotion,
    ToggleHidePlayers,
    HideInventory,
    EmoteWheel,
    ShowLootContent,
    StartChat,
    StartCommand,
    StartReply,
    StartGuild
}
