/*
 * Holds the persisted game settings and the full-screen menu that edits them. Settings wraps
 * GameSettings keys in static properties, each with its own default, and the pages call these
 * setters from their callbacks. SettingsMenu lays out a dimmed backdrop, then a row of page titles
 * plus a Close label. It shows one page at a time through setPage, and Close flushes GameSettings
 * before removing and disposing the menu.
 */
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine;
using FensaLia.Data;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Main.Src.GameScenes;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Main.Src.Menus.Settings
{
    public class Settings 
    {
        /// <summary>
        /// Unlike the properties below, this is a plain static field and is not written to
        /// GameSettings.
        /// </summary>
        public static bool PerformanceMode;

        public static bool draw_ally_projectiles
        {
            get { return GameSettings.getBool("draw_ally_projectiles", true); }
            set { GameSettings.setBool("draw_ally_projectiles", value); }
        }

        public static bool draw_blend
        {
            get { return GameSettings.getBool("draw_blend", true); }
            set { GameSettings.setBool("draw_blend", value); }
        }

        public static bool draw_shadows
        {
            get { return GameSettings.getBool("draw_shadows", true); }
            set { GameSettings.setBool("draw_shadows", value); }
        }

        public static bool draw_chat_boxes
        {
            get { return GameSettings.getBool("draw_chat_boxes", true); }
            set { GameSettings.setBool("draw_chat_boxes", value); }
        }

        public static bool draw_world_chat
        {
            get { return GameSettings.getBool("draw_world_chat", true); }
            set { GameSettings.setBool("draw_world_chat", value); }
        }

        public static bool draw_joysticks
        {
            get { return GameSettings.getBool("draw_joysticks", true); }
            set { GameSettings.setBool("draw_joysticks", value); }
        }

        /// <summary>
        /// Kept as a whole percentage: the getter divides by 100, and the setter multiplies by 100
        /// and truncates. The default 20 reads as 0.2, and setting 0.257 stores 25.
        /// </summary>
        public static float ui_size
        {
            get { return (float)GameSettings.getInt("ui_size", 20)/100; }
            set { GameSettings.setInt("ui_size", (int)(value*100)); }
        }

        public static float map_scale
        {
            get { return (float)GameSettings.getInt("map_scale", 50) / 100; }
            set { GameSettings.setInt("map_scale", (int)(value * 100)); }
        }

        public static bool draw_trade_request
        {
            get { return GameSettings.getBool("draw_trade_request", true); }
            set { GameSettings.setBool("draw_trade_request", value); }
        }

        /// <summary>
        /// Defaults to false, unlike every other boolean here, which defaults to true.
        /// </summary>
        public static bool close_menus_on_damage
        {
            get { return GameSettings.getBool("close_menus_on_damage", false); }
            set { GameSettings.setBool("close_menus_on_damage", value); }
        }

        public static bool nexus_notif
        {
            get { return GameSettings.getBool("nexus_notif", true); }
            set { GameSettings.setBool("nexus_notif", value); }
        }

        /// <summary>
        /// Quick-chat defaults for slots 1 to 4; ChatPage overwrites them with any non-blank text
        /// the user types.
        /// </summary>
        public static string custom_chat_1
        {
            get { return GameSettings.getString("custom_chat_1", "/g "); }
            set { GameSettings.setString("custom_chat_1", value); }
        }

        public static string custom_chat_2
        {
            get { return GameSettings.getString("custom_chat_2", "/tp "); }
            set { GameSettings.setString("custom_chat_2", value); }
        }

        public static string custom_chat_3
        {
            get { return GameSettings.getString("custom_chat_3", "Heal please"); }
            set { GameSettings.setString("custom_chat_3", value); }
        }

        public static string custom_chat_4
        {
            get { return GameSettings.getString("custom_chat_4", "Thanks"); }
            set { GameSettings.setString("custom_chat_4", value); }
        }

        public static int app_lauch_count{
            get { return GameSettings.getInt("app_lauch_count", 0); }
            set { GameSettings.setInt("app_lauch_count", value); }
        }

        private const string uuid_key = "uuid";
        public static string uuid
        {
            get { return GameSettings.getString(uuid_key, ""); }
            set { GameSettings.setString(uuid_key, value); }
        }

        private const string auth_key = "auth";
        public static string auth
        {
            get { return GameSettings.getString(auth_key, ""); }
            set { GameSettings.setString(auth_key, value); }
        }



    }
    public class SettingsMenu: Node
    {
        public Vector2 size;
        /// <summary>
        /// Index into pages and titles of the page now shown. It starts at 0, so the first setPage
        /// call has a valid previous entry to reset.
        /// </summary>
        int currentPage = 0;

        public SettingsMenu(Vector2 size)
        {
            this.size = size;

            // Made 10% larger than the menu and centred on it, in black at 70% opacity.
            SquareNode bg = new SquareNode(size * 1.1f);
            bg.color = Color.Black;
            bg.alpha = 0.7f;
            bg.touchable = true;
            bg.position = size / 2;
            addChild(bg);


            // One column per page plus one for Close. pages already holds its three slots here
            // because field initializers run before the constructor body. For a width of 800 each
            // column is 200, which centres the titles at 100, 300 and 500 and Close at 700.
            float widths = size.X / (pages.Length + 1);
            float th = size.Y*0.09f;
            float hh = size.Y*0.08f;

            // Every page gets the same size, 90% by 80% of the menu, and the same position. Only
            // the page setPage attaches is a child of the menu.
            Vector2 psize = new Vector2(size.X * 0.9f, size.Y*0.8f);
            Vector2 ppos = new Vector2(size.X / 2, size.Y * 0.2f);

            GraphicsPage graphics = new GraphicsPage(psize);
            graphics.position = ppos;
            pages[0] = graphics;

            ChatPage chat = new ChatPage(psize);
            chat.position = ppos;
            pages[1] = chat;

            MiscPage misc = new MiscPage(psize);
            misc.position = ppos;
            pages[2] = misc;

            for (int x = 0; x < pages.Length; x++)
            {
                LabelNode pageBtn = new LabelNode();
                pageBtn.bold = true;
                pageBtn.text = pages[x].title;
                pageBtn.textSize = th;
                pageBtn.position = new Vector2(widths*x+widths/2, hh);
                pageBtn.color = Color.Gray;
                pageBtn.touchColor = Color.LightGray;
                pageBtn.touchable = true;
                // Copied on each pass so each title's delegate opens its own page rather than the
                // loop's final x.
                int index = x;
                pageBtn.onTouchEnd = delegate (Node n, TouchLocation t, bool c)
                {
                    setPage(index);
                };
                addChild(pageBtn);

                titles[x] = pageBtn;
            }

            LabelNode closeBtn = new LabelNode();
            closeBtn.bold = true;
            closeBtn.text = "Close";
            closeBtn.textSize = th;
            closeBtn.position = new Vector2(widths*pages.Length + widths/2, hh);
            closeBtn.touchable = true;
            closeBtn.onTouchEnd = delegate (Node n, TouchLocation t, bool c)
            {
                GameSettings.Flush(); // save settings w/ gameSettings
                
                removeFromParent();
                dispose();
            };
            addChild(closeBtn);
            setPage(0);
        }

        /// <summary>
        /// Both arrays are sized for exactly three pages. Adding a page means growing both and
        /// filling the new slot in the constructor before setPage(0) runs.
        /// </summary>
        LabelNode[] titles = new LabelNode[3];
        SettingsPage[] pages = new SettingsPage[3];
        /// <summary>
        /// Restores the old title to a tappable grey, detaches the old page and attaches the new
        /// one. The new title then turns white and untouchable, so the open page cannot be picked
        /// again. On the first call both indexes are 0, so the removal and the addition both target
        /// pages[0].
        /// </summary>
        void setPage(int pageIndex)
        {

            titles[currentPage].touchable = true;
            titles[currentPage].color = Color.Gray;
            pages[currentPage].removeFromParent();
            addChild(pages[pageIndex]);

            currentPage = pageIndex;
            titles[currentPage].touchable = false;
            titles[currentPage].color = Color.White;
        }
    }
}
