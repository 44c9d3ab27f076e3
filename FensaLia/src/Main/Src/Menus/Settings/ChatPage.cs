/*
 * Builds the chat settings page: two switches for chat drawing, then four buttons holding the
 * quick-chat texts. Tapping a button posts show_keyboard through Linker and listens for
 * result_keyboard. A non-blank reply goes to three places: the matching persisted custom_chat
 * setting, ChatButton.shortcuts at the same slot, and the button's label.
 */
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Engine;
using FensaLia.Main.Src.CustomNodes;

namespace FensaLia.Main.Src.Menus.Settings
{
    public class ChatPage: SettingsPage
    {
        public override string title { get { return "Chat"; } }

        public ChatPage(Vector2 size) : base(size)
        {
            AddSetting("Draw Chat Boxes", Src.Menus.Settings.Settings.draw_chat_boxes ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.draw_chat_boxes = v > 0; });
            AddSetting("Draw World Chat", Src.Menus.Settings.Settings.draw_world_chat ? 1 : 0, SettingsPage.SettingType.Switch, delegate (float v, bool m) { Src.Menus.Settings.Settings.draw_world_chat = v > 0; });

            // Slots run 1 to 4, and the same number picks both the custom_chat setting and the
            // ChatButton.shortcuts entry.
            AddCustomChat(1);
            AddCustomChat(2);
            AddCustomChat(3);
            AddCustomChat(4);

        }

        void AddCustomChat(int index)
        {
            float h = getYPosition();

           // Declared as null first so the tap delegate can capture btn and relabel it, because C#
           // rejects a local used inside its own initializer.
           Button btn = null;

           btn = new Button(ChatButton.shortcuts[index], getElementHeight(), delegate
            {
                Linker.post("show_keyboard", new KeyboardInfo { title = "Quick Chat", message = "Set a custom quick chat option" });
                Linker.listen("result_keyboard", new Notification(delegate (object o)
                {
                    if (o != null)
                    {
                        string s = (string)o;

                        // Null, empty or whitespace-only input is ignored, so the old text stays.
                        if (!string.IsNullOrWhiteSpace(s))
                        {

                            switch (index)
                            {
                                case 1:
                                    Src.Menus.Settings.Settings.custom_chat_1 = s;
                                    break;
                                case 2:
                                    Src.Menus.Settings.Settings.custom_chat_2 = s;
                                    break;
                                case 3:
                                    Src.Menus.Settings.Settings.custom_chat_3 = s;
                                    break;
                                case 4:
                                    Src.Menus.Settings.Settings.custom_chat_4 = s;
                                    break;
                            }

                            ChatButton.shortcuts[index] = s;
                            btn.text = s;
                        }
                    }
                    return true;
                }));
            });
            // Anchor (0, 0.5) puts the button's left edge 48% of the page width left of the page
            // origin, centred vertically on the row height read at the start.
            btn.position = new Vector2(-size.X * 0.48f, h);
            btn.anchorPoint = new Vector2(0, 0.5f);
            addChild(btn);

        }

    }
}
