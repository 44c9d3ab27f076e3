using System.Globalization;

namespace Desktop
{
    /// <summary>
    /// Starts the client on the desktop.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // As the Android activity does: keep the user's culture, then make en-US the default
            // of every thread that sets none itself.
            DesktopGame.DefaultCulture = CultureInfo.CurrentCulture;
            CultureInfo.DefaultThreadCurrentCulture = new CultureInfo("en-US");

            ServerSetting.Apply();

            using var game = new DesktopGame();
            game.Run();
        }
    }
}
