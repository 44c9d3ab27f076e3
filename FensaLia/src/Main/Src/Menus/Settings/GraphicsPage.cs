/*
 * Builds the graphics settings page: four switches backed by persisted booleans, plus two Custom
 * settings. Each Custom callback stores the new value and then pushes it straight into the current
 * GameScene, so the change shows at once.
 */
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine;
using FensaLia.Main.Src.GameScenes;

namespace FensaLia.Main.Src.Menus.Settings
{
    public class GraphicsPage: SettingsPage
    {
        public override string title { get { return "Graphics"; } }

        public GraphicsPage(Vector2 size) : base(size)
        {
            AddSetting("Draw Ally Bullets", Src.Menus.Settings.Settings.draw_ally_projectiles ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.draw_ally_projectiles = v > 0; });
            AddSetting("Draw Tile Blend", Src.Menus.Settings.Settings.draw_blend ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.draw_blend = v > 0; });
            AddSetting("Draw Shadows", Src.Menus.Settings.Settings.draw_shadows ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.draw_shadows = v > 0; });
            AddSetting("Draw Joysticks", Src.Menus.Settings.Settings.draw_joysticks ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.draw_joysticks = v > 0; });

            // The callback needs the page to sit in a GameScene. The stored size maps to a button
            // scale of 0.15 + v / 5, so the default 0.2 gives 0.19 and 1.0 gives 0.35.
            AddSetting("Button Size", Src.Menus.Settings.Settings.ui_size, SettingsPage.SettingType.Custom, delegate (float v, bool m)
            {
                Src.Menus.Settings.Settings.ui_size = v;
                (scene as GameScene).updateButtons(0.15f + v / 5);
            });
            AddSetting("Map Scale", Src.Menus.Settings.Settings.map_scale, SettingsPage.SettingType.Custom, delegate (float v, bool m)
            {
                // Stored in hundredths, so 0.755 is kept as 75 and reads back as 0.75.
                Src.Menus.Settings.Settings.map_scale = v;
                (scene as GameScene).updateMapScale();
            });
        }
    }
}
