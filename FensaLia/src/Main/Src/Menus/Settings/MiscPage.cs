/*
 * Builds the misc settings page of three switches. Each reads its persisted boolean as 1 or 0 for
 * the start state and stores true whenever the returned value is above zero.
 */
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine;

namespace FensaLia.Main.Src.Menus.Settings
{
    public class MiscPage: SettingsPage
    {
        public override string title { get { return "Misc"; } }

        public MiscPage(Vector2 size) : base(size)
        {
            AddSetting("Nexus on Interruption", Src.Menus.Settings.Settings.nexus_notif ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.nexus_notif = v > 0; });
            AddSetting("Show Requests out of Nexus", Src.Menus.Settings.Settings.draw_trade_request ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.draw_trade_request = v > 0; });
            // This one starts off when never set; the other two start on.
            AddSetting("Close Menus on Damage", Src.Menus.Settings.Settings.close_menus_on_damage ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.close_menus_on_damage = v > 0; });
        }
    }
}
