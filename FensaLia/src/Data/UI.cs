namespace FensaLia.Data;

public enum UI
{
    Gold,
    Glory,
    Character,
    Inventory,
    Map,
    Stats,
    Challenges,
    NoAudio,
    Audio,
    Settings,
    Chat,
    Platinum,
    PackageBag,
    Discord,
    /// <summary>
    /// PingEmpty to PingGreen are consecutive, 14 to 17, in that order.
    /// </summary>
    PingEmpty,
    PingRed,
    PingYellow,
    PingGreen,
    Wiki,
    You,
    TP,
    /// <summary>
    /// The muted-audio icon, the same cell as NoAudio.
    /// </summary>
    AudioMute = NoAudio
}
