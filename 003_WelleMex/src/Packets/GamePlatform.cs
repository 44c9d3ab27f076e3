namespace WelleMex.Packets
{
    /// <summary>
    /// Sent as one byte in GmHello, where iOS is 0 and Linux is 4.
    /// </summary>
    public enum GamePlatform
    {
        iOS,
        Android,
        Windows,
        Mac,
        Linux
    }
}
