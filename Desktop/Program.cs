using System;
using System.Globalization;
using System.IO;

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

            // The client keeps its settings and asset cache in the user's local data folder, which
            // .NET names only once it exists; without it they land in the working directory.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify));
            ServerSetting.Apply();

            using var game = new DesktopGame();
            game.Run();
        }
    }
}
