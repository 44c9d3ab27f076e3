/*
 * Builds the mobile chat page: a chat scale slider bounded 0.25 to 2, switches for chat boxes,
 * per-channel chat visibility and ally overhead text, and four quick chat text fields. Each row is
 * seeded from its stored option.
 */
using FensaLia.Data;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    public class MobileChatPage : OptionPage
    {
        public override string Title => "Chat";
        
        public MobileChatPage(Vector2 viewSize) : base(viewSize)
        {
            AddSlider("Chat Scale", 0.25f, 2f, Prefs.LoadOption(Options.ChatScale));
            
            AddSwitch("Draw Chat Boxes", Prefs.LoadOption(Options.DrawChatBoxes));
            AddSwitch("Show Public Chat", Prefs.LoadOption(Options.DrawPublicChat));
            AddSwitch("Show Guild Chat", Prefs.LoadOption(Options.DrawGuildChat));
            AddSwitch("Show Private Chat", Prefs.LoadOption(Options.DrawPrivateChat));
            
            AddSwitch("Show Above Ally Head Damage", Prefs.LoadOption(Options.ShowAllyDamage));
            AddSwitch("Show Above Ally Head Statuses", Prefs.LoadOption(Options.ShowAllyTexts));
            
            // The four quick chat fields each load their own option, QuickMessage1 through
            // QuickMessage4, in order.
            AddTextField("Quick Chat 1", Prefs.LoadOption(Options.QuickMessage1));
            AddTextField("Quick Chat 2", Prefs.LoadOption(Options.QuickMessage2));
            AddTextField("Quick Chat 3", Prefs.LoadOption(Options.QuickMessage3));
            AddTextField("Quick Chat 4", Prefs.LoadOption(Options.QuickMessage4));
        }

    }
}
