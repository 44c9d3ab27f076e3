/*
 * Builds the desktop gameplay page as a list of switches for trade requests, chat boxes and
 * filtering, per-channel chat visibility and ally overhead text, plus a chat scale slider. Every
 * row is seeded from Prefs.LoadOption.
 */
using FensaLia.Data;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    public class DesktopGameplay : OptionPage
    {
        public override string Title => "Gameplay";

        public DesktopGameplay(Vector2 viewSize) : base(viewSize)
        {
            AddSwitch("Show Trade Requests", Prefs.LoadOption(Options.ShowTradeRequests));
            
            AddSwitch("Draw Chat Boxes", Prefs.LoadOption(Options.DrawChatBoxes));
            AddSwitch("Censor Chat", Prefs.LoadOption(Options.CensorChat));
            AddSwitch("Show Public Chat", Prefs.LoadOption(Options.DrawPublicChat));
            AddSwitch("Show Guild Chat", Prefs.LoadOption(Options.DrawGuildChat));
            AddSwitch("Show Private Chat", Prefs.LoadOption(Options.DrawPrivateChat));
            
            AddSwitch("Show Above Ally Head Damage", Prefs.LoadOption(Options.ShowAllyDamage));
            AddSwitch("Show Above Ally Head Statuses", Prefs.LoadOption(Options.ShowAllyTexts));
            // Unlike the switches, this slider is given explicit bounds, 0.25 to 2, ahead of the
            // stored value.
            AddSlider("Chat Scale", 0.25f, 2f, Prefs.LoadOption(Options.ChatScale));
        }
    }
}
