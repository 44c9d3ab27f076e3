/*
 * Builds the audio options page: a mute switch, then music, SFX and weapon SFX sliders, each
 * seeded from its stored option and separated by Skip(3).
 */
using FensaLia.Data;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    public class DesktopAudioPage : OptionPage
    {
        public override string Title => "Audio";

        public DesktopAudioPage(Vector2 size) : base(size)
        {
            AddSwitch("Mute Game", Prefs.LoadOption(Options.MuteGame));
            Skip(3);

            AddSlider("Music", Prefs.LoadOption(Options.MusicVolume), true);
            Skip(3);

            AddSlider("SFX", Prefs.LoadOption(Options.SFXVolume), true);
            Skip(3);
			
			AddSlider("Weapon SFX", Prefs.LoadOption(Options.WeaponSFXVolume), true);
        }
    }
}
