using System;
using System.Diagnostics;
using Desktop;
using FensaLia.Darza.Scenes;
using FensaLia.Graphics;
using Xunit;

namespace Tests
{
    [Collection(ClientStatics.Name)]
    public class DesktopStartTests
    {
        /// <summary>
        /// Needs a display (.ci/run starts Xvfb) and no sound device (ALSOFT_DRIVERS=null). Nothing
        /// listens at the setting's address here, so the start goes on offline, as the code does
        /// when the server can't be reached.
        /// </summary>
        [Fact]
        public void StartRunsFramesUntilTheMainMenu()
        {
            Assert.False(string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY")), "No display: run under Xvfb, as .ci/run does.");
            ServerSetting.Apply();

            using var game = new DesktopGame();
            var clock = Stopwatch.StartNew();
            while (!(DarzaWindow.CurrentScene is MainMenuScene) && clock.Elapsed < TimeSpan.FromSeconds(60))
                game.RunOneFrame();

            Assert.IsType<MainMenuScene>(DarzaWindow.CurrentScene);
        }
    }
}
