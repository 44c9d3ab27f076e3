/*
 * Builds the desktop key-binding page. Each row reads its saved binding or slider value through
 * Prefs and passes it to a row builder from the base page. Skip calls add gaps between groups, so
 * moving a call moves its row into another group.
 */
using FensaLia.Data;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    /// <summary>
    /// Key binding page; each hotkey row starts from its saved binding.
    /// </summary>
    public class DesktopControlsPage : OptionPage
    {
        public override string Title => "Controls";

        /// <summary>
        /// The view size is passed unchanged to the base page, which sizes the rows from it.
        /// </summary>
        public DesktopControlsPage(Vector2 viewSize) : base(viewSize)
        {
            // Movement group: each label is paired with the input option for the same direction.
            AddHotKey("Up", Prefs.LoadInputOption(InputOptions.WalkUp));
            AddHotKey("Left", Prefs.LoadInputOption(InputOptions.WalkLeft));
            AddHotKey("Down", Prefs.LoadInputOption(InputOptions.WalkDown));
            AddHotKey("Right", Prefs.LoadInputOption(InputOptions.WalkRight));
            // The Skip calls only add vertical spacing that splits the bindings into groups:
            // movement, item slots, camera, then general actions.
            Skip(1);
            // This break uses two Skip(1) calls, a total of 2, while the later breaks use Skip(1)
            // then Skip(4), a total of 5. That makes this gap narrower than the others.
            Skip(1);
            // The eight slot rows map label number n to UseSlot n. Adding a slot needs both a new
            // row and a matching input option.
            AddHotKey("Use Slot 1", Prefs.LoadInputOption(InputOptions.UseSlot1));
            AddHotKey("Use Slot 2", Prefs.LoadInputOption(InputOptions.UseSlot2));
            AddHotKey("Use Slot 3", Prefs.LoadInputOption(InputOptions.UseSlot3));
            AddHotKey("Use Slot 4", Prefs.LoadInputOption(InputOptions.UseSlot4));
            AddHotKey("Use Slot 5", Prefs.LoadInputOption(InputOptions.UseSlot5));
            AddHotKey("Use Slot 6", Prefs.LoadInputOption(InputOptions.UseSlot6));
            AddHotKey("Use Slot 7", Prefs.LoadInputOption(InputOptions.UseSlot7));
            AddHotKey("Use Slot 8", Prefs.LoadInputOption(InputOptions.UseSlot8));
            Skip(1);
            Skip(4);
            AddHotKey("Offset Camera", Prefs.LoadInputOption(InputOptions.OffsetCamera));
            AddHotKey("Reset Camera Angle", Prefs.LoadInputOption(InputOptions.ResetCamera));
            AddHotKey("Rotate Left", Prefs.LoadInputOption(InputOptions.RotateLeft));
            AddHotKey("Rotate Right", Prefs.LoadInputOption(InputOptions.RotateRight));
            // Camera sensitivity ranges from 0.25 to 2.0; 1.0 falls within the range.
            AddSlider("Camera Sensitivity", 0.25f, 2.0f, Prefs.LoadOption(Options.CameraSensitivity));
            // The zoom binding comes after the sensitivity slider, so the slider sits between the
            // camera hotkeys rather than at the end of the group.
            AddHotKey("World Scale Zoom", Prefs.LoadInputOption(InputOptions.WorldScaleZoom));
            Skip(1);
            Skip(4);
            // The "Escape" row edits the Nexus binding.
            AddHotKey("Escape", Prefs.LoadInputOption(InputOptions.Nexus));
            // General actions: the row labels do not have to match the option names, so check the
            // enum value when editing a row.
            AddHotKey("Show Options", Prefs.LoadInputOption(InputOptions.ShowOptions));
            AddHotKey("Auto Fire", Prefs.LoadInputOption(InputOptions.AutoFire));
            AddHotKey("Activate Ability", Prefs.LoadInputOption(InputOptions.UseAbility));
            AddHotKey("Toggle Backpack", Prefs.LoadInputOption(InputOptions.ToggleBackpack));
			AddHotKey("Use Health Potion", Prefs.LoadInputOption(InputOptions.UseHealthPotion));
            AddHotKey("Toggle Hide Players", Prefs.LoadInputOption(InputOptions.ToggleHidePlayers));
            AddHotKey("Hide Inventory", Prefs.LoadInputOption(InputOptions.HideInventory));
            // The "Interact" row edits the Activate binding.
            AddHotKey("Interact", Prefs.LoadInputOption(InputOptions.Activate));
            AddHotKey("Open Emote Wheel", Prefs.LoadInputOption(InputOptions.EmoteWheel));
            AddHotKey("Start Chat", Prefs.LoadInputOption(InputOptions.StartChat));
            AddHotKey("Start Command", Prefs.LoadInputOption(InputOptions.StartCommand));
            AddHotKey("Start Reply", Prefs.LoadInputOption(InputOptions.StartReply));
            AddHotKey("Start Guild Chat", Prefs.LoadInputOption(InputOptions.StartGuild));
            AddHotKey("Show Loot Content", Prefs.LoadInputOption(InputOptions.ShowLootContent));
            // The last gap sets the scroll slider apart as a group of its own at the bottom of the
            // page.
            Skip(1);
            Skip(4);
            // Scroll sensitivity ranges from 0.1 to 4.
            AddSlider("Scroll Sensitivity", 0.1f, 4f, Prefs.LoadOption(Options.ScrollSensitivity));
        }
        
    }
}
