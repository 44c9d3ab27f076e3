/*
 * Fills the mobile Graphics options page with one row per stored graphics option, in the order
 * listed. Each call reads the Option from Prefs and passes it to an OptionPage helper, which
 * stacks the new row below the previous one.
 */
using FensaLia.Darza.Game.UI.Menus.OptionMenu.Components;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    public class MobileGraphicsPage : OptionPage
    {
        public override string Title => "Graphics";
        public MobileGraphicsPage(Vector2 viewSize) : base(viewSize)
        {            
            // Labels are plain text; the Needs Restart note is not acted on here.
            AddSwitch("Fast Graphics (Needs Restart)",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.FastGraphics));
            // Slider bounds are given as min then max, here 0.25 to 1.
            AddSlider("Render Resolution",0.25f,1f,FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.RenderResolution));
            // The frame-rate choices are boxed floats, so the saved value must also be a float to
            // be found. Tapping cycles 60, 45, 30, 15, 120, 90 and back to 60, while mouse button
            // 1 walks the list the other way.
            AddEnumerable("Max Fps",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.FixedFPS),
                new EnumerableOption.EnumerableOptionValue("60",60f),
                new EnumerableOption.EnumerableOptionValue("45",45f),
                new EnumerableOption.EnumerableOptionValue("30",30f),
                new EnumerableOption.EnumerableOptionValue("15",15f),
                new EnumerableOption.EnumerableOptionValue("120",120f),
                new EnumerableOption.EnumerableOptionValue("90",90f));
            AddSwitch("Draw Hit Effects",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.ShowHitEffect));
            AddSwitch("Draw Splash Effects",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.ShowSplashEffect));
            AddSwitch("Draw Weather",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.ShowWeather));
            AddSwitch("Draw Shadows",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.DrawShadows));
            AddSwitch("Draw Tile Blend",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.DrawTileBlend));
            AddSwitch("Draw Quest Arrow",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.DrawQuestArrow));
            AddSlider("Quest Arrow Scale", 0.25f, 2f,FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.QuestArrowScale));
            AddSwitch("Draw Joysticks",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.DrawJoysticks));
            AddSwitch("Draw Guidance Arrows",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.DrawGuidance));
            // This overload passes no bounds, so the range is whatever SliderOption sets without
            // them.
            AddSlider("Button Size",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.ButtonSize));
            // World Scale and both UI offsets pass false for includeDecimals. World Scale spans 66
            // to 133.
            AddSlider("World Scale", 66f,133f,FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.WorldScale),false);
            AddSlider("Joystick Scale", 0.5f, 2f,FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.JoystickScale));
            AddSwitch("Auto Scale World",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.AutoScaleWorld));
            AddSwitch("Hide Players",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.HidePlayers));
            // Hidden Opacity and Ally Projectile Opacity both have a lower bound of 0.1.
            AddSlider("Hidden Opacity", 0.1f,1f,FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.HiddenOpacity));
            AddSwitch("Draw Ally Projectiles",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.DrawAllyBullets));
            AddSlider("Ally Projectile Opacity", 0.1f, 1f,FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.AllyProjectileOpacity));
            AddSwitch("Smooth Popin",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.SmoothPopin));
            AddSwitch("Outline on Sprites",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.Outline));
            AddSwitch("Glow Filter on Sprites",FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.Glow));
            // The UI offsets range from -20 to 150, so negative values are allowed.
            AddSlider("UI Offset Right",-20f,150f,FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.UIOffsetRight),false);
            AddSlider("UI Offset Left",-20f,150f,FensaLia.Data.Prefs.LoadOption(FensaLia.Data.Options.UIOffsetLeft),false);
        }
    }
}
