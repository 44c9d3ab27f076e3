/*
 * Loads every texture and 3D model the client draws, keeps them in static tables, and turns
 * indices or names into Sprite source rectangles. Init must run first: it loads the bundled UI,
 * logo, main-menu and package textures through the ContentManager with ids counted up from zero,
 * then fonts, then models. LoadGameTextures runs later against DataManager and FileVersions data;
 * it builds the per-asset sheet map, loads the tile atlas and its pixel colors, and pushes
 * textures and preference values into shader parameters. The Get methods then compute rectangles
 * either on the game sheets via AssetInfo or on the UI texture at fixed coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Attainments;
using JalbeVia.Data.Entities;
using JalbeVia.Data.Items;
using JalbeVia.Data.Map;
using JalbeVia.Structures;
using JalbeVia.Tools;
using WelleMex.Packets;
using WelleMex.Structures;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Data
{
    /// <summary>
    /// All state is static and shared by the whole process, and no member here locks. The lookup
    /// tables are filled only by Init, LoadModels and LoadGameTextures, so the getters assume those
    /// have already run; before that, most of them find empty tables or null textures.
    /// </summary>
    public static class TextureManager
    {
        /// <summary>
        /// Maps an asset name to its AssetInfo (sheet placement plus the page texture). It is
        /// filled by LoadGameTextures, so GetSprite, GetSpriteWithCoords, GetTextureInfo and
        /// GetAsset return null for a name until then, and for any asset that had no sheet entry.
        /// </summary>
        private static readonly Dictionary<string, AssetInfo> _textures = new Dictionary<string, AssetInfo>();
        /// <summary>
        /// Maps a model name to its loaded GameModel. LoadModel adds to it and GetModel reads it; a
        /// name that failed to load is simply absent here.
        /// </summary>
        private static readonly Dictionary<string, GameModel> _models = new Dictionary<string, GameModel>();

        /// <summary>
        /// Color per tile type, kept for other code to fill and read. StoreTileColor overwrites any
        /// earlier value for the same type, and TryGetTileColor returns false for a type never
        /// stored.
        /// </summary>
        private static readonly Dictionary<short, Color> Tile_Colors = new Dictionary<short, Color>();
        public static bool TryGetTileColor(short type, out Color color) => Tile_Colors.TryGetValue(type, out color);
        public static void StoreTileColor(short type, Color color) => Tile_Colors[type] = color;

        /// <summary>
        /// Same store-and-overwrite cache as Tile_Colors, kept separately for wall types so the two
        /// kinds of short ids never collide.
        /// </summary>
        private static readonly Dictionary<short, Color> Wall_Colors = new Dictionary<short, Color>();
        public static bool TryGetWallColor(short type, out Color color) => Wall_Colors.TryGetValue(type, out color);
        public static void StoreWallColor(short type, Color color) => Wall_Colors[type] = color;

        /// <summary>
        /// Tile atlas loaded by LoadGameTextures with id 200. GetTile and the tiles branch of
        /// GetSprite and GetSpriteWithCoords draw from it, so it must be loaded before any of them
        /// run.
        /// </summary>
        public static GameTexture Tiles;

        /// <summary>
        /// Pixels of the Tiles texture as one flat row-major array, taken through GetColors when
        /// the atlas loads. GetTile reads pixel (x, y) at index width * y + x, where width is the
        /// width of Tiles.Point.
        /// </summary>
        public static Color[] TileColors;

        /// <summary>
        /// Mask texture loaded by LoadGameTextures and bound to the "mask" parameter of
        /// TileBlendShader.
        /// </summary>
        public static Texture2D TileMasks;

        /// <summary>
        /// Texture loaded by LoadGameTextures and handed to the game-object shader's "textiles"
        /// parameter when the shader has one.
        /// </summary>
        public static Texture2D Textiles;

        /// <summary>
        /// Cache from tile index to the opaque pixel colors inside that tile, filled lazily by
        /// GetTile. LoadGameTextures replaces it with an empty dictionary, so entries are always
        /// computed against the current TileColors.
        /// </summary>
        public static Dictionary<int, Color[]> ColorsOfTile;

        #region UI Textures

        /// <summary>
        /// Maps a package key such as "Ancient" or "InfestedCellar" to its texture. It is rebuilt
        /// by each call to LoadPackagesTextures, and its keys differ from the GameTexture names
        /// given at load time.
        /// </summary>
        public static Dictionary<string, GameTexture> Packages;

        /// <summary>
        /// Fixed source rectangles on the UI texture, plus small factories that pair them with
        /// LocalTextures.UI. Every factory here reads LocalTextures.UI at call time, so they only
        /// produce usable sprites after Init has loaded it.
        /// </summary>
        public static class LocalSprites
        {
            public static Rectangle CheckBoxEmpty = new Rectangle(805 , 189, 27, 27);
            public static Rectangle CheckBoxFilled = new Rectangle(838 , 189, 27, 27);

            public static Rectangle SlotWithNone = new Rectangle(1910, 250, 62, 62);
            public static Rectangle Slot = new Rectangle(1981, 250, 62, 62);

            public static Rectangle Ground_Shadow = new Rectangle(90, 406, 80, 80);
            public static Rectangle Chat_Background = new Rectangle(890, 23, 37, 37);
            public static Rectangle Chat_Arrow = new Rectangle(1839, 2025, 45, 23);

            public static Rectangle Player_Arrow = new Rectangle(1956, 651, 39, 66);
            public static Rectangle Frame = new Rectangle(2, 0, 48, 48);
            public static Rectangle TextField = new Rectangle(942, 23, 37, 37);
            public static Rectangle Glow = new Rectangle(0, 398, 80, 80);
            public static Rectangle Chat_Box = new Rectangle(101, 2, 4, 4);
            public static Rectangle Fade_Linear = new Rectangle(107, 3, 20, 1);
            public static Rectangle Fade_Equips = new Rectangle(100, 9, 42, 11);
            public static Rectangle Joystick = new Rectangle(93, 1035, 64, 64);
            public static Rectangle Arrow = new Rectangle(0, 1125, 73, 77);
            public static Rectangle Lock = new Rectangle(188, 1, 41, 46);
            public static Rectangle Button = new Rectangle(0, 824, 200, 200);
            public static Rectangle Square = new Rectangle(0, 0, 2, 2);
            public static Rectangle Aim_Assist = new Rectangle(0, 1030, 72, 72);
            public static Rectangle Quest_Arrow = new Rectangle(2002, 658, 40, 52);
            public static Rectangle Quest_Background = new Rectangle(1965, 719, 77, 77);
            public static Rectangle Death_Info = new Rectangle(1069, 1, 687, 306);
            public static Rectangle Trade_Window = new Rectangle(449, 394, 633, 194);
            public static Rectangle Trade_Right_Accept = new Rectangle(508, 327, 50, 26);
            public static Rectangle Trade_Right_Confirm = new Rectangle(508, 359, 50, 26);
            public static Rectangle Trade_Left_Accept = new Rectangle(449, 327, 50, 26);
            public static Rectangle Trade_Left_Confirm = new Rectangle(449, 359, 50, 26);
            public static Rectangle PlusButton = new Rectangle(1091, 324, 61, 61);
            public static Rectangle PlusButton_Highlighted = new Rectangle(1161, 324, 61, 61);
            public static Rectangle PlatinumButton = new Rectangle(1091, 394, 91, 41);
            public static Rectangle PlatinumButton_Highlighted = new Rectangle(1091, 444, 91, 41);
            public static Rectangle Gold_Button = new Rectangle(890, 62, 37, 37);
            public static Rectangle Platinum_Button = new Rectangle(942, 62, 37, 37);
            public static Rectangle Inventory_Slot = new Rectangle(1976, 245, 72, 72);
            public static Rectangle Instance_Gauge_Empty = new Rectangle(1677, 1356, 62, 18);
            public static Rectangle Instance_Gauge_Full = new Rectangle(1739, 1356, 62, 18);
            public static Rectangle PromoteMember = new Rectangle(183, 1058, 25, 22);
            public static Rectangle DemoteMember = new Rectangle(209, 1058, 25, 22);
            public static Rectangle KickMember = new Rectangle(235, 1056, 22, 27);
            public static Rectangle Invisible = new Rectangle(4, 4, 1, 1);
            public static Rectangle Gold_Plus = new Rectangle(1025, 326, 57, 57);
            public static Rectangle Small_Health_Bar_White = new Rectangle(1939, 578, 38, 13);
            public static Rectangle Small_Health_Bar_Green_Background = new Rectangle(1810, 578, 38, 13);
            public static Rectangle Small_Health_Bar_Green = new Rectangle(1853, 578, 38, 13);
            public static Rectangle Small_Health_Bar_Green_Hit = new Rectangle(1896, 578, 38, 13);
            public static Rectangle Small_Health_Bar_Orange_Background = new Rectangle(1810, 596, 38, 13);
            public static Rectangle Small_Health_Bar_Orange = new Rectangle(1853, 596, 38, 13);
            public static Rectangle Small_Health_Bar_Orange_Hit = new Rectangle(1896, 596, 38, 13);
            public static Rectangle Small_Health_Bar_Red_Background = new Rectangle(1810, 614, 38, 13);
            public static Rectangle Small_Health_Bar_Red = new Rectangle(1853, 614, 38, 13);
            public static Rectangle Small_Health_Bar_Red_Hit = new Rectangle(1896, 614, 38, 13);
            public static Rectangle Small_Health_Bar_Blue_Background = new Rectangle(1810, 632, 38, 13);
            public static Rectangle Small_Health_Bar_Blue = new Rectangle(1853, 632, 38, 13);
            public static Rectangle Small_Health_Bar_Blue_Hit = new Rectangle(1896, 632, 38, 13);
            public static Rectangle Boss_Icon_Box = new Rectangle(1207, 1338, 73, 73);
            public static Rectangle Boss_Health_Bar_White = new Rectangle(883, 1327, 318, 43);
            public static Rectangle Boss_Health_Bar_Background = new Rectangle(556, 1327, 318, 43);
            public static Rectangle Boss_Health_Bar = new Rectangle(556, 1379, 318, 43);
            public static Rectangle Boss_Health_Bar_Hit = new Rectangle(556, 1431, 318, 43);
            public static Rectangle Boss_Health_Bar_Frame = new Rectangle(883, 1379, 318, 43);
            public static Rectangle Boss_Health_Bar_Background_Blue = new Rectangle(556, 1483, 318, 43);
            public static Rectangle Boss_Health_Bar_Blue = new Rectangle(556, 1535, 318, 43);
            public static Rectangle Boss_Health_Bar_Hit_Blue = new Rectangle(556, 1587, 318, 43);
            public static Rectangle Boss_Health_Bar_Frame_Blue = new Rectangle(883, 1535, 318, 43);
            public static Rectangle Boss_Timer_Background = new Rectangle(556, 1639, 318, 24);
            public static Rectangle Boss_Timer_Bar = new Rectangle(556, 1663, 318, 24);
            public static Rectangle Boss_Timer_Invisible = new Rectangle(556, 1687, 318, 24);
            public static Rectangle Mobile_Health_Bar_White = new Rectangle(1155, 1115, 191, 34);
            public static Rectangle Mobile_Health_Bar_Green_Background = new Rectangle(555, 1115, 191, 34);
            public static Rectangle Mobile_Health_Bar_Green = new Rectangle(756, 1115, 191, 34);
            public static Rectangle Mobile_Health_Bar_Green_Hit = new Rectangle(956, 1115, 191, 34);
            public static Rectangle Mobile_Health_Bar_Orange_Background = new Rectangle(555, 1158, 191, 34);
            public static Rectangle Mobile_Health_Bar_Orange = new Rectangle(756, 1158, 191, 34);
            public static Rectangle Mobile_Health_Bar_Orange_Hit = new Rectangle(955, 1158, 191, 34);
            public static Rectangle Mobile_Health_Bar_Red_Background = new Rectangle(555, 1201, 191, 34);
            public static Rectangle Mobile_Health_Bar_Red = new Rectangle(756, 1201, 191, 34);
            public static Rectangle Mobile_Health_Bar_Red_Hit = new Rectangle(956, 1201, 191, 34);
            public static Rectangle Mobile_Health_Bar_Blue_Background = new Rectangle(555, 1244, 191, 34);
            public static Rectangle Mobile_Health_Bar_Blue = new Rectangle(756, 1244, 191, 34);
            public static Rectangle Mobile_Health_Bar_Blue_Hit = new Rectangle(956, 1244, 191, 34);
            public static Rectangle Mobile_Shield_Bar = new Rectangle(756, 1284, 191, 34);
            public static Rectangle Mobile_Shield_Bar_Background = new Rectangle(556, 1284, 191, 34);
            public static Rectangle Mobile_Shield_Bar_Hit = new Rectangle(956, 1284, 191, 34);
            public static Rectangle Info_Button = new Rectangle(0, 1273, 10, 10);
            public static Rectangle Info_Button_Pressed = new Rectangle(0, 1283, 10, 10);
            public static Rectangle Dungeon_Cleared = new Rectangle(567, 813, 500, 200);
            public static Rectangle Run = new Rectangle(1070, 813, 250, 100);
            public static Rectangle Dynamic_Blast_Outline = new Rectangle(22, 660, 156, 156);

            public static Rectangle Attainment_Bar_Score = new Rectangle(1360, 1120, 294, 48);
            public static Rectangle Attainment_Bar_ScoreInfinite = new Rectangle(1360, 1170, 294, 48);
            public static Rectangle Attainment_Bar_Stellar = new Rectangle(1360, 1220, 294, 48);
            public static Rectangle Attainment_Bar_Divine = new Rectangle(1357, 1320, 297, 57);
            public static Rectangle Attainment_Bar_Quest = new Rectangle(1360, 1379, 294, 48);

            public static Rectangle Attainment_Background = new Rectangle(1332, 730, 345, 96);
            public static Rectangle Attainment_Background_Drawer = new Rectangle(1332, 631, 345, 96);
            public static Rectangle Attainment_Background_Stellar = new Rectangle(1332, 829, 345, 105);
            public static Rectangle Attainment_Background_Divine = new Rectangle(1332, 937, 345, 96);
            public static Rectangle Attainment_Background_Quest = new Rectangle(1360, 1429, 345, 96);
            
            public static Rectangle Attainment_Progress_Backround_5 = new Rectangle(1680, 943, 294, 21);
            public static Rectangle Attainment_Progress_Backround_4 = new Rectangle(1680, 967, 294, 21);
            public static Rectangle Attainment_Progress_Backround_3 = new Rectangle(1680, 991, 294, 21);
            public static Rectangle Attainment_Progress_Backround_2 = new Rectangle(1680, 1015, 294, 21);
            public static Rectangle Attainment_Progress_Backround_1 = new Rectangle(1680, 1039, 294, 21);

            public static Rectangle Attainment_Progress_1 = new Rectangle(1680, 1159, 294, 21);
            public static Rectangle Attainment_Progress_2 = new Rectangle(1680, 1135, 294, 21);
            public static Rectangle Attainment_Progress_3 = new Rectangle(1680, 1111, 294, 21);
            public static Rectangle Attainment_Progress_4 = new Rectangle(1680, 1087, 294, 21);
            public static Rectangle Attainment_Progress_5 = new Rectangle(1680, 1063, 294, 21);

            /// <summary>
            /// Validates first, so the switch always hits one of its five cases and the zero
            /// rectangle assigned above it is never returned. For example, 3 picks
            /// Attainment_Progress_3, and 0 or 6 throw before any sprite is built.
            /// </summary>
            public static Sprite GetStagesBarProgress(int stagesCount)
            {
                if (stagesCount <= 0 || stagesCount > 5)
                    throw new Exception($"Invalid stages count: {stagesCount}");

                var rect = new Rectangle(0, 0, 0, 0);
                switch (stagesCount)
                {
                    case 1:
                        rect = Attainment_Progress_1;
                        break;
                    case 2:
                        rect = Attainment_Progress_2;
                        break;
                    case 3:
                        rect = Attainment_Progress_3;
                        break;
                    case 4:
                        rect = Attainment_Progress_4;
                        break;
                    case 5:
                        rect = Attainment_Progress_5;
                        break;
                }

                return new Sprite(rect, LocalTextures.UI);
            }
            
            /// <summary>
            /// Only 4 and 5 are accepted, because only those two narrow reward rectangles exist;
            /// any other count throws before the switch runs.
            /// </summary>
            public static Sprite GetStageRewardBarSmol(int stagesCount)
            {
                if (stagesCount != 5 && stagesCount != 4)
                    throw new Exception($"Invalid stages count for smol: {stagesCount}");

                var rect = new Rectangle(0, 0, 0, 0);
                switch (stagesCount)
                {
                    case 4:
                        rect = Attainment_Stage_Reward_Smol_4;
                        break;
                    case 5:
                        rect = Attainment_Stage_Reward_Smol_5;
                        break;
                }

                return new Sprite(rect, LocalTextures.UI);
            }
            
            /// <summary>
            /// Maps a stage count to its reward rectangle, whose width drops as the count grows: 1
            /// gives the full 294-pixel bar, 2 gives 147, and 5 gives 57. Counts outside 1 to 5
            /// throw.
            /// </summary>
            public static Sprite GetStageRewardBar(int stagesCount)
            {
                if (stagesCount <= 0 || stagesCount > 5)
                    throw new Exception($"Invalid stages count: {stagesCount}");

                var rect = new Rectangle(0, 0, 0, 0);
                switch (stagesCount)
                {
                    case 1:
                        rect = Attainment_Stage_Reward_1;
                        break;
                    case 2:
                        rect = Attainment_Stage_Reward_2;
                        break;
                    case 3:
                        rect = Attainment_Stage_Reward_3;
                        break;
                    case 4:
                        rect = Attainment_Stage_Reward_4;
                        break;
                    case 5:
                        rect = Attainment_Stage_Reward_5;
                        break;
                }

                return new Sprite(rect, LocalTextures.UI);
            }
            
            /// <summary>
            /// Same range check and one-to-one switch as GetStagesBarProgress, but it picks the
            /// background strip for the count, so a progress bar and its background line up when
            /// both get the same count.
            /// </summary>
            public static Sprite GetStagesBarBackground(int stagesCount)
            {
                if (stagesCount <= 0 || stagesCount > 5)
                    throw new Exception($"Invalid stages count: {stagesCount}");

                var rect = new Rectangle(0, 0, 0, 0);
                switch (stagesCount)
                {
                    case 1:
                        rect = Attainment_Progress_Backround_1;
                        break;
                    case 2:
                        rect = Attainment_Progress_Backround_2;
                        break;
                    case 3:
                        rect = Attainment_Progress_Backround_3;
                        break;
                    case 4:
                        rect = Attainment_Progress_Backround_4;
                        break;
                    case 5:
                        rect = Attainment_Progress_Backround_5;
                        break;
                }

                return new Sprite(rect, LocalTextures.UI);
            }
            
            /// <summary>
            /// Reward strips for one to five stages; all share x 1680 and height 21, stacked 24
            /// pixels apart going up as the stage count rises.
            /// </summary>
            public static Rectangle Attainment_Stage_Reward_5 = new Rectangle(1680, 1183, 57, 21);
            public static Rectangle Attainment_Stage_Reward_4 = new Rectangle(1680, 1207, 72, 21);
            public static Rectangle Attainment_Stage_Reward_3 = new Rectangle(1680, 1231, 96, 21);
            public static Rectangle Attainment_Stage_Reward_2 = new Rectangle(1680, 1255, 147, 21);
            public static Rectangle Attainment_Stage_Reward_1 = new Rectangle(1680, 1279, 294, 21);
            
            /// <summary>
            /// Narrow variants used only by GetStageRewardBarSmol, for four and five stages.
            /// </summary>
            public static Rectangle Attainment_Stage_Reward_Smol_5 = new Rectangle(1740, 1183, 54, 21);
            public static Rectangle Attainment_Stage_Reward_Smol_4 = new Rectangle(1755, 1207, 69, 21);

            public static Rectangle Attainment_Check_Green = new Rectangle(233, 1399, 21, 21);
            public static Rectangle Attainment_Check_Orange = new Rectangle(233, 1423, 21, 21);
            public static Rectangle Attainment_Check_Purple = new Rectangle(233, 1447, 21, 21);
            public static Rectangle Attainment_Check_Background = new Rectangle(201, 1768, 27, 27);

            public static Rectangle Attainment_Check_Bar_Green = new Rectangle(257, 1399, 156, 21);
            public static Rectangle Attainment_Check_Bar_Orange = new Rectangle(257, 1423, 156, 21);
            public static Rectangle Attainment_Check_Bar_Purple = new Rectangle(257, 1448, 156, 21);
            public static Rectangle Attainment_Check_Bar_Background = new Rectangle(237, 1768, 162, 27);

            public static Rectangle Desktop_Slots = new Rectangle(1231, 324, 761, 142);
            public static Rectangle Desktop_Resources = new Rectangle(557, 970, 218, 53);
            public static Rectangle Desktop_Resources_Shield = new Rectangle(780, 968, 204, 19);
            public static Rectangle Desktop_Exp_Bar = new Rectangle(1021, 865, 1, 20);
            public static Rectangle Desktop_Hp_Bar = new Rectangle(1019, 865, 1, 16);
            public static Rectangle Desktop_Mp_Bar = new Rectangle(1017, 865, 1, 12);
            public static Rectangle Desktop_Inventory_Thin = new Rectangle(567, 1022, 761, 77);
            public static Rectangle Desktop_Minimap_Outline = new Rectangle(1813, 3, 232, 232);
            public static Rectangle Desktop_Tooltip = new Rectangle(800, 0, 75, 75);
            public static Rectangle Desktop_Tooltip_Insets = new Rectangle(25, 25, 25, 25);
            public static Rectangle Desktop_Health_Bar_Background = new Rectangle(1101, 516, 233, 31);
            public static Rectangle Desktop_Health_Bar = new Rectangle(1337, 516, 233, 31);
            public static Rectangle Desktop_Health_Bar_Hit = new Rectangle(1573, 516, 233, 31);
            public static Rectangle Desktop_Health_Bar_White = new Rectangle(1809, 516, 233, 31);
            public static Rectangle Desktop_Health_Bar_Frame = new Rectangle(1102, 632, 233, 31);
            public static Rectangle Desktop_Mana_Bar_Background = new Rectangle(1101, 550, 233, 24);
            public static Rectangle Desktop_Mana_Bar = new Rectangle(1337, 550, 233, 24);
            public static Rectangle Desktop_Mana_Bar_Hit = new Rectangle(1573, 550, 233, 24);
            public static Rectangle Desktop_Mana_Bar_White = new Rectangle(1809, 550, 233, 24);
            public static Rectangle Desktop_Mana_Bar_Frame = new Rectangle(1340, 639, 233, 24);
            public static Rectangle Desktop_Xp_Bar_Background = new Rectangle(1101, 577, 233, 24);
            public static Rectangle Desktop_Xp_Bar = new Rectangle(1337, 577, 233, 24);
            public static Rectangle Desktop_Xp_Bar_Hit = new Rectangle(1573, 577, 233, 24);
            public static Rectangle Desktop_Xp_Bar_White = new Rectangle(1809, 550, 233, 24);
            public static Rectangle Desktop_Xp_Bar_Frame = new Rectangle(1340, 639, 233, 24);
            public static Rectangle Desktop_Glory_Bar_Background = new Rectangle(1101, 604, 233, 24);
            public static Rectangle Desktop_Glory_Bar = new Rectangle(1337, 604, 233, 24);
            public static Rectangle Desktop_Glory_Bar_Hit = new Rectangle(1573, 604, 233, 24);
            public static Rectangle Desktop_Glory_Bar_White = new Rectangle(1809, 550, 233, 24);
            public static Rectangle Desktop_Glory_Bar_Frame = new Rectangle(1340, 639, 233, 24);
            public static Rectangle Desktop_Shield_Bar_Background = new Rectangle(1101, 488, 233, 24);
            public static Rectangle Desktop_Shield_Bar = new Rectangle(1337, 488, 233, 24);
            public static Rectangle Desktop_Shield_Bar_Hit = new Rectangle(1573, 488, 233, 24);
            public static Rectangle Desktop_Shield_White = new Rectangle(1809, 550, 233, 24);
            public static Rectangle Mobile_Resource_Container = new Rectangle(350, 964, 200, 30);
            public static Rectangle Mobile_Resource_Fill = new Rectangle(350, 994, 196, 30);
            public static Rectangle Mobile_Quick_Chat = new Rectangle(800, 79, 75, 75);
            public static Rectangle Mobile_Quick_Chat_Insets = new Rectangle(25, 25, 25, 25);
            public static Rectangle Options_Main = new Rectangle(1355, 906, 687, 372);
            public static Rectangle Options_Background = new Rectangle(1423, 1287, 589, 209);
            public static Rectangle Option_Background = new Rectangle(1477, 1505, 281, 31);
            public static Rectangle Option_Background_Wide = new Rectangle(1477, 1545, 565, 31);
            public static Rectangle Option_Background_Highlighted = new Rectangle(1477, 1585, 281, 31);
            public static Rectangle Option_Background_Wide_Highlighted = new Rectangle(1477, 1625, 281, 31);
            public static Rectangle Option_Category = new Rectangle(1477, 1665, 81, 31);
            public static Rectangle Option_Category_Highlighted = new Rectangle(1567, 1665, 81, 31);
            public static Rectangle Option_Category_Touched = new Rectangle(1657, 1665, 81, 31);
            public static Rectangle Purple_Option_Category = new Rectangle(1747, 1665, 81, 31);
            public static Rectangle Purple_Option_Category_Highlighted = new Rectangle(1837, 1665, 81, 31);
            public static Rectangle Purple_Option_Category_Touched = new Rectangle(1927, 1665, 81, 31);
            public static Rectangle Yellow_Option_Category = new Rectangle(1283, 1698, 81, 31);
            public static Rectangle Yellow_Option_Category_Highlighted= new Rectangle(1373, 1698, 81, 31);
            public static Rectangle Yellow_Option_Category_Touched= new Rectangle(1463, 1698, 81, 31);
            public static Rectangle Red_Option_Category= new Rectangle(1283, 1658, 81, 31);
            public static Rectangle Red_Option_Category_Highlighted= new Rectangle(1373, 1658, 81, 31);
            public static Rectangle Red_Option_Category_Touched= new Rectangle(1463, 1658, 81, 31);
            public static Rectangle Blue_Option_Category= new Rectangle(1283, 1619, 81, 31);
            public static Rectangle Blue_Option_Category_Highlighted= new Rectangle(1373, 1619, 81, 31);
            public static Rectangle Blue_Option_Category_Touched= new Rectangle(1463, 1619, 81, 31);
            public static Rectangle Scroll_Bar_Background = new Rectangle(2021, 1287, 21, 209);
            public static Rectangle Scroll_Bar = new Rectangle(1947, 1506, 27, 27);
            public static Rectangle Scroll_Bar_Highlighted = new Rectangle(1983, 1506, 27, 27);

            /// <summary>
            /// Returns a node, not a Sprite, built from the 2x2 Square rectangle;
            /// CreateSquareSprite gives the same region as a Sprite.
            /// </summary>
            public static SpriteNode CreateSquare()
            {
                return new SpriteNode(LocalTextures.UI, Square);
            }

            public static Sprite CreateSquareSprite()
            {
                return new Sprite(Square, LocalTextures.UI);
            }

            /// <summary>
            /// Builds a nine-slice node over Chat_Background, passing the same (16, 16, 5, 5) slice
            /// rectangle that CreateTextField uses.
            /// </summary>
            public static Sprite9SliceNode CreateFrame()
            {
                return new Sprite9SliceNode(LocalTextures.UI, Chat_Background, new Rectangle(16, 16, 5, 5));
            }

            /// <summary>
            /// Text field over the small Chat_Box region with a one-pixel (1, 1, 1, 1) slice
            /// rectangle, and no multiline flag, unlike CreateTextField.
            /// </summary>
            public static TextFieldNode CreateChatBox(Vector2 size, float lineHeight)
            {
                return new TextFieldNode(LocalTextures.UI, Chat_Box, new Rectangle(1, 1, 1, 1), size, lineHeight);
            }

            /// <summary>
            /// Text field over the TextField region; multiline is off unless the caller asks for
            /// it.
            /// </summary>
            public static TextFieldNode CreateTextField(Vector2 size, float lineHeight, bool multiline = false)
            {
                return new TextFieldNode(LocalTextures.UI, TextField, new Rectangle(16, 16, 5, 5), size, lineHeight, multiline);
            }
        }

        /// <summary>
        /// Textures bundled with the client and loaded by Init. They stay null until Init runs, and
        /// nearly every UI sprite in this class points at UI.
        /// </summary>
        public static class LocalTextures
        {
            public static GameTexture UI;
            public static GameTexture Logo;
            public static GameTexture Fade;
            public static GameTexture Cursor;
            /// <summary>
            /// Eight textures loaded by Init from logo_1 to logo_8, stored at indices 0 to 7.
            /// </summary>
            public static GameTexture[] LogoTextures;
        }
        
        /// <summary>
        /// Main menu textures, all loaded by Init, with a normal and a hover texture for each
        /// button.
        /// </summary>
        public static class MainMenuTextures
        {
            public static GameTexture DarzaLogo;
            public static GameTexture MainMenu;
            public static GameTexture Separator;
            
            public static GameTexture PlayButton;
            public static GameTexture PlayButtonHover;
            
            public static GameTexture ServersButton;
            public static GameTexture ServersButtonHover;
            
            public static GameTexture MapEditorButton;
            public static GameTexture MapEditorButtonHover;

            public static GameTexture WikiButton;
            public static GameTexture WikiButtonHover;

            public static GameTexture ExitButton;
            public static GameTexture ExitButtonHover;

            public static GameTexture DiscordButton;
            public static GameTexture DiscordButtonHover;
            
            public static GameTexture SettingsButton;
            public static GameTexture SettingsButtonHover;
        }

        /// <summary>
        /// Package textures loaded by LoadPackagesTextures. Most package textures are also
        /// reachable by key through Packages; the buttons, support graphic and the four banners are
        /// only available here.
        /// </summary>
        public static class PackagesTextures
        {
            public static GameTexture BuyButton;
            public static GameTexture PurchaseText;
            public static GameTexture SupportPackage;
            
            public static GameTexture AncientPackage;
            public static GameTexture InfestedCellarPackage;
            public static GameTexture RampantPackage;
            public static GameTexture SpookyPackage;
            public static GameTexture GeraldineFrankPackage;
            public static GameTexture ColossusPackage;
            public static GameTexture HunterPackage;
            public static GameTexture OutbackPackage;
            public static GameTexture RichManPackage;
            public static GameTexture ValentinesPackage;
            public static GameTexture EasterPackage;
            
            public static GameTexture AncientBanner;
            public static GameTexture InfestedBanner;
            public static GameTexture RampantBanner;
            public static GameTexture SpookyBanner;
        }

        #endregion UI Textures
        
        /// <summary>
        /// Loads all bundled textures in a fixed order, then fonts, then models. It must run before
        /// any UI sprite is requested, because those sprites capture LocalTextures.UI when they are
        /// built.
        /// </summary>
        public static void Init(ContentManager content, GraphicsDevice graphics)
        {
            // Running texture id, incremented once per texture. It starts at zero and continues
            // into LoadPackagesTextures by ref, so these ids stay unique among themselves;
            // LoadGameTextures uses 200 and 1000 upward for its own textures.
            var textureid = 0;

            #region UI Textures

            {
                LocalTextures.UI = new GameTexture("UI", textureid++, content.Load<Texture2D>("Textures/ui"), graphics, true);
                LocalTextures.Logo = new GameTexture("Logo", textureid++, content.Load<Texture2D>("Textures/logo"), graphics, true);
                LocalTextures.Fade = new GameTexture("Fade", textureid++, content.Load<Texture2D>("Textures/Fade"), graphics, true);
                LocalTextures.Cursor = new GameTexture("Cursor", textureid++, content.Load<Texture2D>("Textures/Cursors/default_light"), graphics, true);
                // Display names and file names are one-based: slot 0 gets "Logo_1" from
                // Textures/logo_1, and slot 7 gets "Logo_8" from Textures/logo_8.
                LocalTextures.LogoTextures = new GameTexture[8];
                for (var i = 0; i < LocalTextures.LogoTextures.Length; i++)
                {
                    LocalTextures.LogoTextures[i] = new GameTexture($"Logo_{i + 1}", textureid++, content.Load<Texture2D>($"Textures/logo_{i + 1}"), graphics, true);
                }
            }
            
            {
                MainMenuTextures.MainMenu = new GameTexture("Main Menu", textureid++, content.Load<Texture2D>("Textures/MainMenu/menu"), graphics, true);
                
                MainMenuTextures.PlayButton = new GameTexture("Play", textureid++, content.Load<Texture2D>("Textures/MainMenu/play"), graphics, true);
                MainMenuTextures.PlayButtonHover = new GameTexture("Play Highlighted", textureid++, content.Load<Texture2D>("Textures/MainMenu/play-hover"), graphics, true);

                MainMenuTextures.ServersButton = new GameTexture("Servers", textureid++, content.Load<Texture2D>("Textures/MainMenu/servers"), graphics, true);
                MainMenuTextures.ServersButtonHover = new GameTexture("Servers Highlighted", textureid++, content.Load<Texture2D>("Textures/MainMenu/servers-hover"), graphics, true);
                
                MainMenuTextures.MapEditorButton = new GameTexture("MapEditor", textureid++, content.Load<Texture2D>("Textures/MainMenu/map-editor"), graphics, true);
                MainMenuTextures.MapEditorButtonHover = new GameTexture("Map Editor Highlighted", textureid++, content.Load<Texture2D>("Textures/MainMenu/map-editor-hover"), graphics, true);

                MainMenuTextures.Separator = new GameTexture("Separator", textureid++, content.Load<Texture2D>("Textures/MainMenu/separator"), graphics, true);
                MainMenuTextures.DarzaLogo = new GameTexture("DarzaLogo", textureid++, content.Load<Texture2D>("Textures/MainMenu/darza"), graphics, true);
                
                MainMenuTextures.WikiButton = new GameTexture("Wiki", textureid++, content.Load<Texture2D>("Textures/MainMenu/wiki"), graphics, true);
                MainMenuTextures.WikiButtonHover = new GameTexture("Wiki Highlighted", textureid++, content.Load<Texture2D>("Textures/MainMenu/wiki-hover"), graphics, true);

                MainMenuTextures.ExitButton = new GameTexture("Exit", textureid++, content.Load<Texture2D>("Textures/MainMenu/exit"), graphics, true);
                MainMenuTextures.ExitButtonHover = new GameTexture("Exit Highlighted", textureid++, content.Load<Texture2D>("Textures/MainMenu/exit-hover"), graphics, true);
                
                MainMenuTextures.DiscordButton = new GameTexture("Discord", textureid++, content.Load<Texture2D>("Textures/MainMenu/discord"), graphics, true);
                MainMenuTextures.DiscordButtonHover = new GameTexture("Discord Highlighted", textureid++, content.Load<Texture2D>("Textures/MainMenu/discord-hover"), graphics, true);
                
                MainMenuTextures.SettingsButton = new GameTexture("Settings", textureid++, content.Load<Texture2D>("Textures/MainMenu/settings"), graphics, true);
                MainMenuTextures.SettingsButtonHover = new GameTexture("Settings Highlighted", textureid++, content.Load<Texture2D>("Textures/MainMenu/settings-hover"), graphics, true);
            }
            
            // Fonts load after the menu textures and before the package textures, using the same
            // ContentManager.
            GameFont.Init(content);
            
            // Passed by ref so the package textures continue the id sequence; with 12 UI and logo
            // textures and 17 menu textures, the first package texture gets id 29.
            LoadPackagesTextures(content, graphics, ref textureid);
            #endregion UI Textures

            // Models load last; a model that fails is logged by LoadModel and does not stop Init.
            LoadModels(content);
        }
        
        /// <summary>
        /// Loads the package artwork, assigning ids from the caller's counter, then builds the
        /// Packages lookup. The Easter entry maps to EasterPackage, which is loaded from
        /// easter_banner and named "EasterBanner".
        /// </summary>
        private static void LoadPackagesTextures(ContentManager content, GraphicsDevice graphics, ref int id)
        {
            {
                PackagesTextures.BuyButton = new GameTexture("BuyButton", id++, content.Load<Texture2D>("Textures/Package/button_outlined"), graphics, true);
                PackagesTextures.PurchaseText = new GameTexture("PurchaseText", id++, content.Load<Texture2D>("Textures/Package/purchase_outlined"), graphics, true);
                PackagesTextures.SupportPackage = new GameTexture("SupportPackage", id++, content.Load<Texture2D>("Textures/Package/package_support_graphic"), graphics, true);
            }
            
            {
                // Standard packages
                PackagesTextures.AncientPackage = new GameTexture("AncientPackage", id++, content.Load<Texture2D>("Textures/GamePackages/ancient_package"), graphics, true);
                PackagesTextures.InfestedCellarPackage = new GameTexture("InfestedCellarPackage", id++, content.Load<Texture2D>("Textures/GamePackages/infested_package"), graphics, true);
                PackagesTextures.RampantPackage = new GameTexture("RampantPackage", id++, content.Load<Texture2D>("Textures/GamePackages/rampant_package"), graphics, true);
                PackagesTextures.SpookyPackage = new GameTexture("SpookyPackage", id++, content.Load<Texture2D>("Textures/GamePackages/spooky_package"), graphics, true);
                PackagesTextures.GeraldineFrankPackage = new GameTexture("GeraldineFrank", id++, content.Load<Texture2D>("Textures/GamePackages/geraldine_frank_package"), graphics, true);
                PackagesTextures.RichManPackage = new GameTexture("RichMan", id++, content.Load<Texture2D>("Textures/GamePackages/rich_man_package"), graphics, true);
                PackagesTextures.OutbackPackage = new GameTexture("Outback", id++, content.Load<Texture2D>("Textures/GamePackages/outback_package"), graphics, true);
                PackagesTextures.HunterPackage = new GameTexture("Hunter", id++, content.Load<Texture2D>("Textures/GamePackages/hunter_package"), graphics, true);
                PackagesTextures.ColossusPackage = new GameTexture("Colossus", id++, content.Load<Texture2D>("Textures/GamePackages/colossus_package"), graphics, true);
                // Events
                PackagesTextures.ValentinesPackage = new GameTexture("Valentines", id++, content.Load<Texture2D>("Textures/GamePackages/valentines_day_package"), graphics, true);

                
                PackagesTextures.AncientBanner = new GameTexture("AncientBanner", id++, content.Load<Texture2D>("Textures/GamePackages/ancient_banner"), graphics, true);
                PackagesTextures.InfestedBanner = new GameTexture("InfestedBanner", id++, content.Load<Texture2D>("Textures/GamePackages/infested_banner"), graphics, true);
                PackagesTextures.RampantBanner = new GameTexture("RampantBanner", id++, content.Load<Texture2D>("Textures/GamePackages/rampant_banner"), graphics, true);
                PackagesTextures.SpookyBanner = new GameTexture("SpookyBanner", id++, content.Load<Texture2D>("Textures/GamePackages/spooky_banner"), graphics, true);
                // Events
                PackagesTextures.EasterPackage =  new GameTexture("EasterBanner", id++, content.Load<Texture2D>("Textures/GamePackages/easter_banner"), graphics, true);
            }
            
            // id => texture
            Packages = new Dictionary<string, GameTexture>
            {
                { "Ancient", PackagesTextures.AncientPackage },
                { "InfestedCellar", PackagesTextures.InfestedCellarPackage },
                { "Rampant", PackagesTextures.RampantPackage },
                { "Spooky", PackagesTextures.SpookyPackage },
                { "GeraldineFrank", PackagesTextures.GeraldineFrankPackage },
                { "RichMan", PackagesTextures.RichManPackage },
                { "Outback", PackagesTextures.OutbackPackage },
                { "Colossus", PackagesTextures.ColossusPackage },
                { "Hunter", PackagesTextures.HunterPackage },
                { "Valentines", PackagesTextures.ValentinesPackage },
                { "Easter", PackagesTextures.EasterPackage }
            };
        }

        /// <summary>
        /// Loads each named model from the Models folder. It is public and Init also calls it;
        /// calling it a second time makes every Add fail on the duplicate key, and each failure is
        /// logged while the first copy of each model stays.
        /// </summary>
        public static void LoadModels(ContentManager content)
        {
            LoadModel(content, "Cube");
            LoadModel(content, "HalfCube");
            LoadModel(content, "Pillar");
            LoadModel(content, "Table");
            LoadModel(content, "Banner");
            LoadModel(content, "Shelf");
            LoadModel(content, "Podium1");
            LoadModel(content, "Podium2");
            LoadModel(content, "Podium3");
            LoadModel(content, "TestTable");
            LoadModel(content, "TallCube");
            LoadModel(content, "Colosseum");
            LoadModel(content, "TallCubeRoof");
            LoadModel(content, "ColossusGrass");
            LoadModel(content, "OneFiveCube");
            LoadModel(content, "TwoCube");
            LoadModel(content, "TwoFiveCube");
            LoadModel(content, "BigBanner");
            LoadModel(content, "BottomWallpaper");
            LoadModel(content, "Tarp");
            LoadModel(content, "TwoCubeEast");
            LoadModel(content, "TwoCubeSouth");
            LoadModel(content, "TwoCubeWest");
            LoadModel(content, "CubeEast");
            LoadModel(content, "CubeSouth");
            LoadModel(content, "CubeWest");
            LoadModel(content, "TallPillar");
        }

        /// <summary>
        /// Wraps the load and the insert in one try, so a missing asset or a duplicate name is
        /// logged with the exception text and skipped instead of stopping the load loop.
        /// </summary>
        private static void LoadModel(ContentManager content, string name)
        {
            var filename = name;

            try
            {
                _models.Add(name,
                    new GameModel(content.Load<Model>("Models/" + filename)));
            } catch (Exception e)
            {
                Logger.Log("Texture Manager", $"Failed to load model: {name} {e}");
            }
        }

        /// <summary>
        /// Loads the game sprite sheets, the tile atlas and related textures from FileVersions,
        /// then wires them and the current preferences into the shaders. It reads DataManager.Data
        /// and the shader fields on DarzaWindow, so both must be ready before it runs. Calling it
        /// again overwrites entries in _textures and resets the tile color cache.
        /// </summary>
        public static void LoadGameTextures(GraphicsDevice graphics)
        {
            var data = DataManager.Data;

            var sheets = FileVersions.LoadGameSheets(out var isOriginalAlloc);
            
            // Ids for the sheet textures start at 1000, above the range used by Init, and increase
            // in order: sheet page 0 gets 1000, the mask 1001 and the bloom sheet 1002.
            var textureid = 1000;
            // Only one sheet page is loaded, so the page number read from each sheet below selects
            // from this one-element array.
            var textures = new[] { LoadGameTexture("DesktopSheets-0", textureid++, graphics) };
            var characterMask = LoadGameTexture("DesktopSheets-mask", textureid++, graphics);
            // The ?. skips the call when the shader has no such parameter, so a shader without
            // "characterMask" or "bloom" still loads.
            DarzaWindow.GameObjectShader.Parameters["characterMask"]?.SetValue(characterMask.Point);
            var bloom = LoadGameTexture("DesktopSheets-bloom", textureid++, graphics);
            DarzaWindow.GameObjectShader.Parameters["bloom"]?.SetValue(bloom.Point);

            // An asset with no entry in the loaded sheets is skipped. It never reaches _textures,
            // so sprite lookups for it return null.
            foreach (var asset in data.Assets.Values)
            {
                if (!sheets.Sheets.TryGetValue(asset.Name, out var sheet))
                {
                    continue;
                }

                var page = sheet.Page;
                var texture = textures[page];
                _textures[asset.Name] = new AssetInfo(asset, sheet, texture);
            }

            var bloomTiles = LoadTexture("Tiles_8x8_Bloom", graphics);

            TileMasks = LoadTexture("TileMasks", graphics);
            // Loading the tile atlas also yields its pixel colors. They are stored in TileColors
            // only at the end of this method, together with a fresh ColorsOfTile cache.
            Tiles = LoadGameTexture("Tiles_8x8", 200, graphics, out var tileColors);

            Textiles = LoadTexture("Textiles_10x10", graphics);
            
            DarzaWindow.GameObjectShader.Parameters["textiles"]?.SetValue(Textiles);
            
            // Unlike the parameters above, this one and the glow parameters are read without ?.,
            // so the game-object shader must define them or the call throws.
            DarzaWindow.GameObjectShader.Parameters["RenderOutlines"].SetValue(Prefs.show_outline);

            // Glow parameters are only set when fast graphics is off; otherwise the shader keeps
            // whatever values it already had.
            if (!GameRenderer.Fast_Graphics)
            {
                DarzaWindow.GameObjectShader.Parameters["RenderGlow"].SetValue(Prefs.show_glow);
                // Clamps the saved glow strength to the range 0.2 to 1.2 and writes it back to
                // Prefs, so 1.5 becomes 1.2 and 0.1 becomes 0.2 before the opacity is computed as
                // strength times multiplier.
                Prefs.glow_strength = Math.Max(Math.Min(Prefs.glow_strength, 1.2f), 0.2f);
                DarzaWindow.GameObjectShader.Parameters["GlowDistInverse"].SetValue (5.0f / 420.0f);
                DarzaWindow.GameObjectShader.Parameters["GlowOpacity"].SetValue(Prefs.glow_strength * Prefs.glow_multiplier);
            }

            // The tile bloom texture goes to both tile shaders. TileShader's parameter is
            // required, while TileBlendShader's bloom uses ?. and is optional.
            DarzaWindow.TileShader.Parameters["bloom"].SetValue(bloomTiles);
            DarzaWindow.TileBlendShader.Parameters["mask"].SetValue(TileMasks);
            DarzaWindow.TileBlendShader.Parameters["bloom"]?.SetValue(bloomTiles);
            Logger.Log("Game Object Shader", $"Render Outlines: {Prefs.show_outline}");
            Logger.Log("Game Object Shader", $"Render Glow: {Prefs.show_glow}");
            Logger.Log("Game Object Shader", $"Glow Strength: {Prefs.glow_strength}");
            Logger.Log("Game Object Shader", $"Glow Opacity: {1}");

            TileColors = tileColors;
            // Starting with an empty cache makes GetTile recompute per-tile colors against the
            // newly loaded TileColors instead of keeping stale ones.
            ColorsOfTile = new Dictionary<int, Color[]>();
        }
        
        /// <summary>
        /// Decodes a file from FileVersions straight into a Texture2D. The memory stream is
        /// disposed when the method returns, after the texture has been created from it.
        /// </summary>
        private static Texture2D LoadTexture(string name, GraphicsDevice graphics)
        {
            using var ms = new System.IO.MemoryStream(FileVersions.LoadFile(name, out var _));
            return Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(graphics, ms);
        }
        
        /// <summary>
        /// Same decode as LoadTexture, but wraps the result in a GameTexture with the given id and
        /// false as the last argument, where Init passes true.
        /// </summary>
        private static GameTexture LoadGameTexture(string name, int id, GraphicsDevice graphics)
        {
            using var ms = new System.IO.MemoryStream(FileVersions.LoadFile(name, out var _));
            var texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(graphics, ms);
            return new GameTexture(name, id, texture, graphics, false);
        }

        /// <summary>
        /// Also returns the texture's pixels through GetColors, which LoadGameTextures keeps as
        /// TileColors for the per-pixel lookups in GetTile.
        /// </summary>
        private static GameTexture LoadGameTexture(string name, int id, GraphicsDevice graphics, out Color[] data)
        {
            using var ms = new System.IO.MemoryStream(FileVersions.LoadFile(name, out var _));
            var texture = Microsoft.Xna.Framework.Graphics.Texture2D.FromStream(graphics, ms);
            var result = new GameTexture(name, id, texture, graphics, false);
            data = result.GetColors();
            return result;
        }

        /// <summary>
        /// Returns null for a name that was never loaded, so callers can test for absence; GetAsset
        /// returns the same result.
        /// </summary>
        public static AssetInfo? GetTextureInfo(string name)
        {
            if (!_textures.TryGetValue(name, out var assetInfo))
            {
                return null;
            }

            return assetInfo;
        }

        /// <summary>
        /// Tiles sit in 10-pixel cells, 51 per row, and the 8x8 tile starts one pixel into its
        /// cell. Index 53 gives column 2 and row 1, so the rectangle is (21, 11, 8, 8). The first
        /// request for an index also caches that tile's non-transparent pixels in ColorsOfTile;
        /// pixels with alpha 0 are left out, so a fully transparent tile caches an empty array.
        /// </summary>
        public static Rectangle GetTile(int index)
        {
            var tile = new Rectangle(index % 51 * 10 + 1, index / 51 * 10 + 1, 8, 8);
            if (!ColorsOfTile.ContainsKey(index))
            {
                var temp = new List<Color>();
                var width = Tiles.Point.Width;
                for (var y = tile.Y; y < tile.Y + tile.Height; y++)
                {
                    for (var x = tile.X; x < tile.X + tile.Width; x++)
                    {
                        var point = TileColors[width * y + x];
                        if (point.A != 0)
                        {
                            temp.Add(point);
                        }
                    }
                }

                ColorsOfTile[index] = temp.ToArray();
            }
            return tile;
        }

        /// <summary>
        /// Packs the given values into a rectangle unchanged. Unlike GetTile, it does no grid math
        /// and fills no color cache.
        /// </summary>
        public static Rectangle GetTileWidthCoords(int x, int y, int width, int height)
        {
            var tile = new Rectangle(x, y, width, height);
            return tile;
        }

        /// <summary>
        /// Turns a frame index into a rectangle inside the asset's area of its sheet. The column is
        /// index % LengthX and the row is index / LengthX: with LengthX 16 and cells of 8x8, index
        /// 18 lands at (16, 8) relative to the sheet origin. When Combine is positive and (index +
        /// 2) is a multiple of it, the frame is drawn double width; with Combine 4, index 2
        /// qualifies. Offset then trims that many pixels from every side. Returns null if the file
        /// was never loaded.
        /// </summary>
        public static Sprite GetSprite(string file, int index, bool tiles = false)
        {
            if (tiles)
            {
                // In tile mode the file name is ignored and the index is resolved on the tile
                // atlas through GetTile, which also fills the color cache for that index.
                return new Sprite(GetTile(index), Tiles);
            }

            if (!_textures.TryGetValue(file, out var assetInfo))
            {
                return null;
            }
            var combine = false;
            if (assetInfo.Combine > 0)
            {
                combine = (index + 2) % assetInfo.Combine == 0;
            }

            var x = index % assetInfo.LengthX * assetInfo.Width;
            var y = index / assetInfo.LengthX * assetInfo.Height;
            var sheetX = assetInfo.Sheet.X;
            var sheetY = assetInfo.Sheet.Y;

            var width = assetInfo.Width + (combine ? assetInfo.Width : 0);
            // A double-width frame that would run past the sheet's right edge is cut down to the
            // space left. It then loses its combine flag, since it no longer holds two full cells.
            var maxWidth = assetInfo.Sheet.MaxX - (x + sheetX);
            if (width > maxWidth)
            {
                width = maxWidth;
                combine = false;
            }
            
            var height = assetInfo.Height;
            // Example with sheet origin (100, 200), Offset 1, index 18 as above and no combine:
            // the rectangle is (117, 209, 6, 6).
            return new Sprite(new Rectangle(sheetX + x + assetInfo.Offset, sheetY + y + assetInfo.Offset, width - assetInfo.Offset * 2, height - assetInfo.Offset * 2), assetInfo.Texture, combine);
        }

        /// <summary>
        /// Coordinates are taken relative to the asset's sheet origin, so with origin (100, 200)
        /// the values (4, 8, 16, 16) give (104, 208, 16, 16). In tile mode they are used as
        /// absolute coordinates on the tile atlas. Returns null for an unloaded file.
        /// </summary>
        public static Sprite GetSpriteWithCoords(string file, int x, int y, int width, int height, bool tiles = false)
        {
            if (tiles)
            {
                return new Sprite(GetTileWidthCoords(x, y, width, height), Tiles);
            }

            if (!_textures.TryGetValue(file, out var assetInfo))
            {
                return null;
            }

            var sheetX = assetInfo.Sheet.X;
            var sheetY = assetInfo.Sheet.Y;
            
            return new Sprite(new Rectangle(sheetX + x, sheetY + y, width, height), assetInfo.Texture);
        }

        /// <summary>
        /// Character frames sit on a grid 18 cells wide. Each character owns a block 6 columns wide
        /// and 3 rows high, with three blocks per block row, and the first 5 columns of each row
        /// are read. Index 4 has its block at column 6, row 3, so it reads frames 60 to 64, 78 to
        /// 82 and 96 to 100, in row order. An entry is null when GetSprite cannot find the file.
        /// </summary>
        public static Sprite[] GetCharacterSprites(string file, int index)
        {
            var area = new Point(index % 3 * 6, index / 3 * 3);
            var sprites = new Sprite[5 * 3];
            var n = 0;
            for (var i = area.Y; i < area.Y + 3; i++)
            {
                for (var j = area.X; j < area.X + 5; j++)
                {
                    sprites[n] = GetSprite(file, i * 18 + j);
                    n++;
                }
            }

            return sprites;
        }

        /// <summary>
        /// Walks the same 15 frames in the same order as GetCharacterSprites but builds only the
        /// one at position sprite; 0 to 4 is the first row and 5 to 9 the second. A position
        /// outside 0 to 14 returns null.
        /// </summary>
        public static Sprite GetCharacterSprite(string file, int index, int sprite = 0)
        {
            var area = new Point(index % 3 * 6, index / 3 * 3);
            var n = 0;
            for (var i = area.Y; i < area.Y + 3; i++)
            {
                for (var j = area.X; j < area.X + 5; j++)
                {
                    if (n++ == sprite)
                    {
                        return GetSprite(file, i * 18 + j);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// An unknown name falls back to the first model the dictionary enumerates instead of
        /// returning null. If no model loaded at all, First throws.
        /// </summary>
        public static GameModel GetModel(string name)
        {
            if (!_models.TryGetValue(name, out var model))
            {
                model = _models.Values.First();
            }
            return model;
        }

        /// <summary>
        /// Builds one sprite per model face. One random base index is drawn per call and shared by
        /// all faces, so faces without explicit coordinates use consecutive frames base +
        /// face.Index. Texture entries are grouped by Id, and when several share a face's id, one
        /// of them is chosen at random for that face.
        /// </summary>
        public static Sprite[] GetObject3DSprites(Object3dData data, GameModel model)
        {
            var sprites = new Sprite[model.Faces.Count];
            var random = data.RandomIndex[JalbeVia.Tools.dRandom.Next(data.RandomIndex.Length)];

            var map = new Dictionary<int, List<TextureDesc>>();
            foreach (var o in data.Textures)
            {
                if (!map.TryGetValue(o.Id, out var list))
                {
                    list = new List<TextureDesc>();
                }

                list.Add(o);
                map[o.Id] = list;
            }

            for (var i = 0; i < sprites.Length; i++)
            {
                var face = model.Faces[i];
                // Explicit coordinates are only considered when the texture array is longer than
                // the face index, and that index is then used as an Id key into the grouped map.
                if (data.Textures.Length > face.Index)
                {
                    var list = map[face.Index];
                    var info = list[dRandom.Next(list.Count)];

                    // A descriptor whose X, Y, Width and Height are all -1 carries no coordinates,
                    // so the face falls through to the indexed frame below.
                    if (!Utils.AllEquals(-1, info.X, info.Y, info.Width, info.Height))
                    {
                        sprites[i] = GetSpriteWithCoords(data.File, info.X, info.Y, info.Width, info.Height);
                        continue; 
                    }
                }

                sprites[i] = GetSprite(data.File, random + face.Index);
            }

            return sprites;
        }

        /// <summary>
        /// One sprite per frame index listed in the descriptor's Move array, in the same order; a
        /// missing file gives null entries.
        /// </summary>
        public static Sprite[] GetMoveSprites(string file, TextureDesc desc)
        {
            var sprites = new Sprite[desc.Move.Length];
            for (var i = 0; i < sprites.Length; i++)
            {
                sprites[i] = GetSprite(file, desc.Move[i]);
            }

            return sprites;
        }

        /// <summary>
        /// Same per-frame mapping over the Attack array; this is the only one of the three frame
        /// builders that can resolve frames on the tile atlas.
        /// </summary>
        public static Sprite[] GetAttackSprites(string file, TextureDesc desc, bool tiles = false)
        {
            var sprites = new Sprite[desc.Attack.Length];
            for (var i = 0; i < sprites.Length; i++)
            {
                sprites[i] = GetSprite(file, desc.Attack[i], tiles);
            }

            return sprites;
        }

        /// <summary>
        /// Same per-frame mapping over the Still array, always against the named sheet.
        /// </summary>
        public static Sprite[] GetStillSprites(string file, TextureDesc desc)
        {
            var sprites = new Sprite[desc.Still.Length];
            for (var i = 0; i < sprites.Length; i++)
            {
                sprites[i] = GetSprite(file, desc.Still[i]);
            }

            return sprites;
        }

        /// <summary>
        /// Each listed SlotType maps to the SlotTypeSprites member of the matching name; any other
        /// value falls through to the Generic icon, so this method never throws for an unmapped
        /// slot type.
        /// </summary>
        public static Sprite GetSlotTypeSprite(SlotType type)
        {
            switch (type)
            {
                case SlotType.ACCESSORY:
                    return GetSlotType(SlotTypeSprites.Accessory);

                case SlotType.TALISMAN:
                    return GetSlotType(SlotTypeSprites.Talisman);

                case SlotType.HEAVY:
                    return GetSlotType(SlotTypeSprites.Heavy);

                case SlotType.AXE:
                    return GetSlotType(SlotTypeSprites.Axe);

                case SlotType.BOW:
                    return GetSlotType(SlotTypeSprites.Bow);

                case SlotType.CAPE:
                    return GetSlotType(SlotTypeSprites.Cape);

                case SlotType.DAGGER:
                    return GetSlotType(SlotTypeSprites.Dagger);

                case SlotType.LIGHT:
                    return GetSlotType(SlotTypeSprites.Light);

                case SlotType.QUIVER:
                    return GetSlotType(SlotTypeSprites.Quiver);

                case SlotType.ROBE:
                    return GetSlotType(SlotTypeSprites.Robe);

                case SlotType.ELEMENT:
                    return GetSlotType(SlotTypeSprites.Element);

                case SlotType.STAFF:
                    return GetSlotType(SlotTypeSprites.Staff);

                case SlotType.WHIP:
                    return GetSlotType(SlotTypeSprites.Whip);

                case SlotType.MASK:
                    return GetSlotType(SlotTypeSprites.Mask);

                case SlotType.MORTAR:
                    return GetSlotType(SlotTypeSprites.Mortar);

                case SlotType.CROSIER:
                    return GetSlotType(SlotTypeSprites.Crosier);

                case SlotType.REFORGE_SCROLL:
                    return GetSlotType(SlotTypeSprites.ReforgeScroll);

                case SlotType.HELMET:
                    return GetSlotType(SlotTypeSprites.Helmet);

                case SlotType.PLAYER_TOGGLE:
                    return GetSlotType(SlotTypeSprites.PlayerToggle);

                case SlotType.CAMERA_OFFSET:
                    return GetSlotType(SlotTypeSprites.CameraOffset);

                case SlotType.AUTOFIRE:
                    return GetSlotType(SlotTypeSprites.Autofire);

                case SlotType.SHOW_BAG_CONTENTS:
                    return GetSlotType(SlotTypeSprites.ShowBagContents);

                    
                default:
                    return GetSlotType(SlotTypeSprites.Generic);
            }
        }
        
        /// <summary>
        /// Uses the enum's numeric value as the frame index on the "SlotTypes_8x8" sheet, so
        /// reordering SlotTypeSprites changes which icon each value draws. Returns null until that
        /// sheet is loaded.
        /// </summary>
        public static Sprite GetSlotType(SlotTypeSprites slotType)
        {
            return GetSprite("SlotTypes_8x8", (int)slotType, false);
        }

        /// <summary>
        /// Tool icons are 80-pixel squares, 10 per row, starting at (216, 684). Index 13 is column
        /// 3, row 1, giving (456, 764, 80, 80).
        /// </summary>
        public static Sprite GetMapEditorTool(int index)
        {
            return new Sprite(new Rectangle(216 + index % 10 * 80, 684 + index / 10 * 80, 80, 80), LocalTextures.UI);
        }

        /// <summary>
        /// The particle enum's numeric value is the frame index on the "Particles_8x8" sheet.
        /// </summary>
        public static Sprite GetParticle(Particle p)
        {
            return GetSprite("Particles_8x8", (int)p, false);
        }

        /// <summary>
        /// Only Healing has its own particle; every other area effect is drawn with the square
        /// particle.
        /// </summary>
        public static Sprite GetAoeParticle(AoeParticles aoeParticles)
        {
            if (aoeParticles == AoeParticles.Healing)
            {
                return GetParticle(Particle.Healing);
            }

            return GetParticle(Particle.Square);
        }

        /// <summary>
        /// Gold products are 64-pixel squares in one row at y 256, so tier 2 starts at x 128.
        /// Platinum products below are 86 pixels wide and start at x 448.
        /// </summary>
        public static Sprite GetGoldProduct(int tier)
        {
            return new Sprite(new Rectangle(tier * 64, 256, 64, 64), LocalTextures.UI);
        }

        public static Sprite GetPlatinumProduct(int tier)
        {
            return new Sprite(new Rectangle(448 + tier * 86, 234, 86, 86), LocalTextures.UI);
        }

        /// <summary>
        /// Top-left corners of 32x32 icons on the UI texture. GetUI reads this with an indexer, so
        /// a UI value with no entry throws.
        /// </summary>
        private static readonly Dictionary<UI, Vector2> UIPositions = new Dictionary<UI, Vector2>
        {
            { UI.Gold, new Vector2(0, 64) },
            { UI.Glory, new Vector2(32, 64) },
            { UI.Platinum, new Vector2(64, 64) },
            { UI.Character, new Vector2(0, 96) },
            { UI.Inventory, new Vector2(32, 96) },
            { UI.Map, new Vector2(64, 96) },
            { UI.Stats, new Vector2(96, 96) },
            { UI.Challenges, new Vector2(0, 128) },
            { UI.NoAudio, new Vector2(32, 128) },
            { UI.Audio, new Vector2(64, 128) },
            { UI.Settings, new Vector2(96, 128) },
            { UI.Chat, new Vector2(128, 128) },
            { UI.PackageBag, new Vector2(160, 128) },
            { UI.Discord, new Vector2(96, 64) },
            { UI.Wiki, new Vector2(128, 64) },
            { UI.You, new Vector2(130, 96) },
            { UI.TP, new Vector2(192, 160) },
            { UI.PingEmpty, new Vector2(0, 160) },
            { UI.PingRed, new Vector2(32, 160) },
            { UI.PingYellow, new Vector2(64, 160) },
            { UI.PingGreen, new Vector2(96, 160) }
        };

        /// <summary>
        /// Names resolved through GetSprite(string) to draw a category icon. Shield and GoldEgg are
        /// handled before this lookup, and any other category missing here throws.
        /// </summary>
        private static Dictionary<AttainmentCategory,string> AttainmentCategorySprites = new Dictionary<AttainmentCategory, string>
        {
            { AttainmentCategory.None, "None" },
            { AttainmentCategory.Mage, "Mage" },
            { AttainmentCategory.NormalBag, "Normal Bag" },
            { AttainmentCategory.DexterityGem, "Dexterity Gem" },
            { AttainmentCategory.ApexDarza, "Apex Darza" },
            { AttainmentCategory.UTBag, "UT Bag" },
            { AttainmentCategory.RelicBag, "Relic Bag" },
            { AttainmentCategory.FrostCavern, "Frost Cavern Portal" },
            { AttainmentCategory.Glory, "Glory" },
            { AttainmentCategory.WeaponCrate, "Weapon Crate" }
        };

        /// <summary>
        /// Picks a bar by name; "Gold" maps to the quest bar, and any other string not listed
        /// throws instead of returning null.
        /// </summary>
        public static Sprite GetAttainmentBar(string color)
        {
            return color switch
            {
                "Score" => new Sprite(LocalSprites.Attainment_Bar_Score, LocalTextures.UI),
                "ScoreInfinite" => new Sprite(LocalSprites.Attainment_Bar_ScoreInfinite, LocalTextures.UI),
                "Stellar" => new Sprite(LocalSprites.Attainment_Bar_Stellar, LocalTextures.UI),
                "Divine" => new Sprite(LocalSprites.Attainment_Bar_Divine, LocalTextures.UI),
                "Gold" => new Sprite(LocalSprites.Attainment_Bar_Quest, LocalTextures.UI),
                _ => throw new Exception("Attainment Bar Color not found!")
            };
        }
        
        public static Sprite GetAttainmentCategory(AttainmentCategory category)
        {
            // SHOW SHIELD TIER FOR SHIELD CATEGORY
            if (category == AttainmentCategory.Shield)
                return GetShieldTier(Darza.Game.World.Shared.Player.ShieldTier);

            // GOLD EGG FOR HIDDEN ONES
            if (category == AttainmentCategory.GoldEgg)
                return GetSprite("Gold Egg");
            
            return GetSprite(AttainmentCategorySprites[category]);
        }

        /// <summary>
        /// Looks the id up among both objects and items; when both hold it, the item wins. An id in
        /// neither throws. Characters and skins show the first of their 15 character frames, and
        /// everything else shows its single frame from its sheet.
        /// </summary>
        public static Sprite GetSprite(string id)
        {
            JalbeVia.Data.GameData.Shared.ObjectsId.TryGetValue(id, out var obj);
            JalbeVia.Data.GameData.Shared.ItemsId.TryGetValue(id, out var item);

            if (item != null)
                obj = item;

            if (obj == null)
                throw new Exception("Object not found: " + id);

            string file = obj.File;
            int index = obj.Index;

            if (obj is CharacterData || obj is SkinData)
                return GetCharacterSprites(file, index)[0];

            return GetSprite(file, index);
        }
        
        /// <summary>
        /// Each currency maps to a named object resolved by GetSprite(string). Bone uses "Opened
        /// Chest", and any unlisted currency falls back to the gold icon.
        /// </summary>
        public static Sprite GetSprite(Currency currency)
        {
            switch (currency)
            {
                case Currency.Gold:
                    return GetSprite("Buy Gold");
                case Currency.Platinum:
                    return GetSprite("Buy Platinum");
                case Currency.Glory:
                    return GetSprite("Glory");
                case Currency.Spirit:
                    return GetSprite("Spirit");
                case Currency.Bone:
                    return GetSprite("Opened Chest");
                default:
                    return GetSprite("Buy Gold");
            }
        }

        /// <summary>
        /// Same resolution as the string overload but keyed by numeric type; the error shows the
        /// type as four hex digits, so 161 appears as 00A1.
        /// </summary>
        public static Sprite GetSprite(short type)
        {
            JalbeVia.Data.GameData.Shared.Objects.TryGetValue(type, out var obj);
            JalbeVia.Data.GameData.Shared.Items.TryGetValue(type, out var item);

            if (item != null)
                obj = item;

            if (obj == null)
                throw new Exception("Object not found: " + type.ToString("X4"));

            string file = obj.File;
            int index = obj.Index;

            if (obj is CharacterData || obj is SkinData)
                return GetCharacterSprites(file, index)[0];

            return GetSprite(file, index);
        }

        /// <summary>
        /// Five copies of the same 10x10 region; the array only has the same length as the rain
        /// set.
        /// </summary>
        public static Sprite[] GetSnowParticles()
        {
            var result = new Sprite[5];
            for (var i = 0; i < 5; i++)
            {
                result[i] = new Sprite(new Rectangle(20, 1756, 10, 10), LocalTextures.UI);
            }

            return result;
        }

        /// <summary>
        /// Five 10x10 frames side by side at y 1766, at x 0, 10, 20, 30 and 40.
        /// </summary>
        public static Sprite[] GetRainParticles()
        {
            var result = new Sprite[5];
            for (var i = 0; i < 5; i++)
            {
                result[i] = new Sprite(new Rectangle(10 * i, 1766, 10, 10), LocalTextures.UI);
            }

            return result;
        }

        

        /// <summary>
        /// Position of frame 0 for each mark color. GetMark steps right from it, and a color
        /// missing here throws there.
        /// </summary>
        public static Dictionary<MarkColor, Vector2> MarkFrame1 = new Dictionary<MarkColor, Vector2>
        {
            { MarkColor.Red, new Vector2(874, 1645) },
            { MarkColor.Blue, new Vector2(1018, 1645) },
            { MarkColor.Orange, new Vector2(874, 1687) },
            { MarkColor.Green, new Vector2(1018, 1687) },
            { MarkColor.Purple, new Vector2(874, 1729) }
        };

        /// <summary>
        /// Each frame is 48 pixels to the right of the previous one, so Blue frame 2 is (1114,
        /// 1645, 48, 42). The frame number is not bounded here.
        /// </summary>
        public static Sprite GetMark(MarkColor color, int frame)
        {
            var diff = new Vector2(48 * frame, 0);
            var pos = MarkFrame1[color] + diff;
            return new Sprite(new Rectangle((int)pos.X, (int)pos.Y, 48, 42), LocalTextures.UI);
        }

        

        /// <summary>
        /// Maps each listed effect to a fixed icon slot from 0 to 29; unlisted effects fall back to
        /// slot 0, which is also Armored's icon.
        /// </summary>
        public static Sprite GetStatusEffect(StatusEffect effect)
        {
            switch (effect)
            {
                case StatusEffect.Armored:
                    return GetStatusEffect(0);

                case StatusEffect.Berserk:
                    return GetStatusEffect(1);

                case StatusEffect.Blind:
                    return GetStatusEffect(2);

                case StatusEffect.Bleeding:
                    return GetStatusEffect(3);

                case StatusEffect.Confused:
                    return GetStatusEffect(4);

                case StatusEffect.CurseI:
                    return GetStatusEffect(5);

                case StatusEffect.CurseII:
                    return GetStatusEffect(6);

                case StatusEffect.Exposed:
                    return GetStatusEffect(7);

                case StatusEffect.Healing:
                    return GetStatusEffect(8);

                case StatusEffect.Invisible:
                    return GetStatusEffect(9);

                case StatusEffect.Petrified:
                    return GetStatusEffect(10);

                case StatusEffect.PoisonI:
                    return GetStatusEffect(11);

                case StatusEffect.PoisonII:
                    return GetStatusEffect(12);

                case StatusEffect.Quiet:
                    return GetStatusEffect(13);

                case StatusEffect.Shield:
                    return GetStatusEffect(14);

                case StatusEffect.Sick:
                    return GetStatusEffect(15);

                case StatusEffect.Silence:
                    return GetStatusEffect(16);

                case StatusEffect.Slow:
                    return GetStatusEffect(17);

                case StatusEffect.SpeedBoost:
                    return GetStatusEffect(18);

                case StatusEffect.ArmorReduced:
                    return GetStatusEffect(19);

                case StatusEffect.Weak:
                    return GetStatusEffect(20);

                case StatusEffect.ArmorBroken:
                    return GetStatusEffect(21);

                case StatusEffect.Empowered:
                    return GetStatusEffect(22);

                case StatusEffect.Hallucinating:
                    return GetStatusEffect(23);

                case StatusEffect.Paralyzed:
                    return GetStatusEffect(24);

                case StatusEffect.ArmorBreakImmunity:
                    return GetStatusEffect(25);

                case StatusEffect.Erupting:
                    return GetStatusEffect(26);

                case StatusEffect.Unstable:
                    return GetStatusEffect(27);

                case StatusEffect.Darkness:
                    return GetStatusEffect(28);

                case StatusEffect.Targeted:
                    return GetStatusEffect(29);

                default:
                    return GetStatusEffect(0);
            }
        }

        /// <summary>
        /// Icons are 23-pixel squares, five per row, starting at x 391, y 0. Slot 12 is column 2,
        /// row 2, giving (437, 46, 23, 23).
        /// </summary>
        public static Sprite GetStatusEffect(int index)
        {
            return new Sprite(new Rectangle(391 + index % 5 * 23, index / 5 * 23, 23, 23), LocalTextures.UI);
        }

        /// <summary>
        /// Scales progress to a tier from 0 to 6, truncating. With 30 challenges, level 16 gives
        /// 3.2, which becomes 3, and level 30 gives 6.
        /// </summary>
        public static int GetShieldTierFromChallenge(int challengeLevel) => (int)(((double)challengeLevel / DataManager.Data.ChallengeCount) * 6);
        
        /// <summary>
        /// Computes the same tier as GetShieldTierFromChallenge and passes it to GetShieldTier,
        /// which also clamps it.
        /// </summary>
        public static Sprite GetShieldFromChallenge(int challengeLevel) => GetShieldTier((int)(((double)challengeLevel / DataManager.Data.ChallengeCount) * 6));

        /// <summary>
        /// Title icons are 12-pixel cells, five per row, from (1, 1273); index 7 gives (25, 1285,
        /// 12, 12).
        /// </summary>
        public static Sprite GetTitleIcon(int index)
        {
            return new Sprite(new Rectangle(1 + index % 5 * 12, 1273 + index / 5 * 12, 12, 12), LocalTextures.UI);
        }

        /// <summary>
        /// Tier is clamped to 0 through 8. Tiers 0 to 6 are 10x10 icons at x tier * 10; tiers 7 and
        /// 8 are 12x11 and continue right after at x 70 and 82. A tier of 12 is treated as 8.
        /// </summary>
        public static Sprite GetShieldTier(int tier)
        {
            tier = Math.Max(0, Math.Min(tier, 8));
            var w = 10;
            var h = 10;
            var pos = tier * w;
            if (tier >= 7)
            {
                pos = 70 + (tier - 7) * 12;
                w = 12;
                h = 11;
            }

            return new Sprite(new Rectangle(pos, 1716, w, h), LocalTextures.UI);
        }

        /// <summary>
        /// Rank icons are 10-pixel squares in the row at y 1706, starting at x 20; the rank is not
        /// clamped.
        /// </summary>
        public static Sprite GetGuildRank(int rank)
        {
            return new Sprite(new Rectangle(20 + rank * 10, 1706, 10, 10), LocalTextures.UI);
        }

        public static Sprite GetUI(UI index)
        {
            var pos = UIPositions[index];
            return new Sprite(new Rectangle((int)pos.X, (int)pos.Y, 32, 32),
                LocalTextures.UI);
        }

        /// <summary>
        /// The pressed state uses the row at y 1736 and the normal state y 1726. The two arrow
        /// getters below use the same rows at x 20 and 30.
        /// </summary>
        public static Sprite GetInfo(bool pressed = false)
        {
            var pos = pressed ? 1736 : 1726;
            return new Sprite(new Rectangle(10, pos, 10, 10),
                LocalTextures.UI);
        }

        public static Sprite GuildFoundedIcon()
        {
            return new Sprite(new Rectangle(70, 1706, 10, 10), LocalTextures.UI);
        }

        public static Sprite GuildMembersIcon()
        {
            return new Sprite(new Rectangle(80, 1706, 10, 10), LocalTextures.UI);
        }

        public static Sprite GetRightArrow(bool pressed)
        {
            var pos = pressed ? 1736 : 1726;
            return new Sprite(new Rectangle(20, pos, 10, 10),
                LocalTextures.UI);
        }

        public static Sprite GetLeftArrow(bool pressed)
        {
            var pos = pressed ? 1736 : 1726;
            return new Sprite(new Rectangle(30, pos, 10, 10),
                LocalTextures.UI);
        }

        public static Sprite GetScore()
        {
            return new Sprite(new Rectangle(0, 1727, 9, 9), LocalTextures.UI);
        }

        /// <summary>
        /// Android and iOS get the mobile icon; every other platform gets the PC icon.
        /// </summary>
        public static Sprite GetPlatformSprite(GamePlatform platform)
        {
            if (platform == GamePlatform.Android || platform == GamePlatform.IOS)
            {
                return GetMobileSprite();
            }

            return GetPcSprite();
        }

        public static Sprite GetPcSprite()
        {
            return new Sprite(new Rectangle(243, 19, 10, 10), LocalTextures.UI);
        }

        public static Sprite GetMobileSprite()
        {
            return new Sprite(new Rectangle(260, 19, 10, 10), LocalTextures.UI);
        }

        /// <summary>
        /// An essence type of -1 has no frame on the essence sheet and shows the Essence slot icon
        /// instead; other values index "Essences_8x8" directly.
        /// </summary>
        public static Sprite GetEssence(EssenceType essenceType)
        {
            if ((int) essenceType == -1)
                return GetSlotType(SlotTypeSprites.Essence);

            return GetSprite("Essences_8x8", (int)essenceType);
        }

        /// <summary>
        /// Same result as GetTextureInfo; returns null when the name was never loaded.
        /// </summary>
        public static AssetInfo? GetAsset(string name)
        {
            if (_textures.ContainsKey(name))
                return _textures[name];
            return null;
        }

        /// <summary>
        /// Wraps any rectangle on the UI texture as a sprite, so a LocalSprites field can be drawn
        /// without a dedicated getter.
        /// </summary>
        public static Sprite GetUIElement(Rectangle rectangle)
        {
            return new Sprite(rectangle, LocalTextures.UI);
        }
    }
}
