/*
 * Builds the mobile gameplay page from three switches, covering nexus on interruption, closing
 * menus on damage and trade requests, each loaded from Prefs.
 */
using FensaLia.Data;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    public class MobileGameplayPage : OptionPage
    {
        public override string Title => "Gameplay";

        public MobileGameplayPage(Vector2 viewSize) : base(viewSize)
        {
            AddSwitch("Nexus on Interruption", Prefs.LoadOption(Options.NexusOnInterruption));
            AddSwitch("Close Menus on Damage", Prefs.LoadOption(Options.CloseMenusOnDamage));
            AddSwitch("Show Trade Requests", Prefs.LoadOption(Options.ShowTradeRequests));
        }
    }
}
