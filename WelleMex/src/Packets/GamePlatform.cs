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
        Linux,
        PC,
        Web,
        DesktopGl,
        WebGl,

        // Other spellings of iOS used by the client; Mobile means the App Store build.
        Ios = iOS,
        IOS = iOS,
        Mobile = iOS
    }
}
