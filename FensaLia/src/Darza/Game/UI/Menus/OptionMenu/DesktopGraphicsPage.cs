/*
 * Builds the graphics options page from Prefs-backed rows, in order: display mode and frame-rate
 * controls, cursor choice, world and minimap scaling, then rendering toggles and strength sliders.
 * The last row is a cache-clear button. After a typed CLEAR confirmation it resets stored file
 * data and exits the game. The sliders pass their own minimum and maximum before the loaded value.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using FensaLia.Darza.Game.UI.Alerts;
using static FensaLia.Darza.Game.UI.Menus.OptionMenu.Components.EnumerableOption;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    public class DesktopGraphicsPage : OptionPage
    {
        public override string Title => "Graphics";

        public DesktopGraphicsPage(Vector2 viewSize) : base(viewSize)
        {
            // Each EnumerableOptionValue pairs the shown text with a stored value; the entry shown
            // as "Borderless" carries "Windowed" as its value.
            AddEnumerable("Fullscreen", Prefs.LoadOption(Options.FullScreenType), new []
            {
                new EnumerableOptionValue("Borderless", "Windowed"),
                new EnumerableOptionValue("Off", "Off")
            });
            AddSlider("Render Resolution", 0.25f, 1.0f, Prefs.LoadOption(Options.RenderResolution));
            // Both FPS sliders share the 200 upper bound but start at different minimums, 30 and
            // 15, and pass false as a final argument.
            AddSlider("Max FPS", 30, 200, Prefs.LoadOption(Options.FixedFPS), false);
            AddSlider("Inactive FPS", 15, 200, Prefs.LoadOption(Options.BackgroundFPS), false);
            AddSwitch("Cap FPS", Prefs.LoadOption(Options.CapFPS));
            AddSwitch("VSync", Prefs.LoadOption(Options.VSync));
            Skip(1);
            Skip(1);
            // Cursor values are integers from -1 to 11, with -1 on the "None" entry and 0 on
            // "Default".
            AddEnumerable("Mouse Cursor", Prefs.LoadOption(Options.MouseCursor), new[]
            {
                new EnumerableOptionValue("None", -1),
                new EnumerableOptionValue("Default", 0),
                new EnumerableOptionValue("Dark", 1),
                new EnumerableOptionValue("Blaze", 2),
                new EnumerableOptionValue("Colorful", 3),
                new EnumerableOptionValue("Colorful 2", 4),
                new EnumerableOptionValue("Colorful 3", 5),
                new EnumerableOptionValue("Harb", 6),
                new EnumerableOptionValue("Neptune", 7),
				new EnumerableOptionValue("Shroomy", 8),
				new EnumerableOptionValue("Titan", 9),
				new EnumerableOptionValue("Uranus", 10),
				new EnumerableOptionValue("Void", 11)
            });
            Skip(6);
            AddSlider("World Scale", 50, 150, Prefs.LoadOption(Options.WorldScale), false);
            // The minimap slider is the only scale slider here that can go down to 0.
            AddSlider("Minimap Scale", 0, 1.5f, Prefs.LoadOption(Options.MiniMapScale));
            AddSwitch("Auto Scale World", Prefs.LoadOption(Options.AutoScaleWorld));
            Skip(6);
            AddSwitch("Hide Players", Prefs.LoadOption(Options.HidePlayers));
            AddSlider("Hidden Opacity", 0.1f, 1f, Prefs.LoadOption(Options.HiddenOpacity));
            AddSwitch("Draw Hit Effects", Prefs.LoadOption(Options.ShowHitEffect));
            AddSwitch("Draw Splash Effects", Prefs.LoadOption(Options.ShowSplashEffect));
            AddSwitch("Draw Weather", Prefs.LoadOption(Options.ShowWeather));
            AddSwitch("Draw Shadows", Prefs.LoadOption(Options.DrawShadows));
            AddSwitch("Draw Tile Blend", Prefs.LoadOption(Options.DrawTileBlend));
            AddSwitch("Draw Ally Projectiles", Prefs.LoadOption(Options.DrawAllyBullets));
            AddSlider("Ally Projectile Opacity", 0.1f, 1f, Prefs.LoadOption(Options.AllyProjectileOpacity));
            AddSwitch("Draw Quest Arrow", Prefs.LoadOption(Options.DrawQuestArrow));
            AddSlider("Quest Arrow Scale", 0.25f, 2f, Prefs.LoadOption(Options.QuestArrowScale));
            AddSwitch("Smooth Popin", Prefs.LoadOption(Options.SmoothPopin));
            AddSwitch("Outline", Prefs.LoadOption(Options.Outline));
            AddSwitch("Glow Filter", Prefs.LoadOption(Options.Glow));
            AddSwitch("Outline Corners", Prefs.LoadOption(Options.OutlineCorners));
			AddSwitch("Display Debug Data", Prefs.LoadOption(Options.DisplayDebugData));
            AddSlider("Glow Filter Strength", 0.2f, 1.2f, Prefs.LoadOption(Options.GlowStrength));
            AddSlider("Vignette Strength", 0f, 2.5f, Prefs.LoadOption(Options.VignetteStrength));
			// The label itself says a restart is needed for this switch.
			AddSwitch("Fast Graphics (Needs Restart)", Prefs.LoadOption(Options.FastGraphics));
            // Unlike the other rows, this one stores nothing; it only runs the callback.
            AddClickable("<c#ff0000>Clear All Game Cache<c/>", "Clear", () =>
            {
                Alert.PresentWithTypeConfirm(Scene, "Clear Cache Confirmation", "Are you sure you want to clear the game cache? This will delete all game data and close the game.\n\nType <c#e8e881>'CLEAR'<c/> to confirm.", "CLEAR",
                    i =>
                    {
                        // Only choice 0 ("Yes") clears the data.
                        if (i == 0)
                        {
                            // Data is reset before Exit is called, so the game closes only after
                            // the reset call returns.
                            FileVersions.ResetData();
                            DarzaWindow.Game.Exit();
                        }
                    },
                    "Yes", "No");
            });
        }
    }
}
