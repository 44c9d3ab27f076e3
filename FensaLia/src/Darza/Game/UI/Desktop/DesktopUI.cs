/*
 * Builds and runs the desktop in-game HUD. Anchored region nodes hold the inventory panels, the
 * item slots, chat, the minimap, counters, buttons, the quest arrow, a boss health bar and a
 * full-screen black fade overlay. The constructor first creates the regions and loads input and
 * display options. SetupUI and MakeResources then fill the regions, and UpdateScale sizes them
 * from the screen height, so that order must hold. Each frame, Update handles chat entry, history
 * recall and hotkeys, and clears references to menus that have left the tree; LateUpdate refreshes
 * the clock and the slot alpha. Game code pushes state in through the overridden Update, Set and
 * Hidden methods. Static fields share chat history and backpack state across instances.
 */
using System;
using System.Collections.Generic;
using WelleMex.Packets.Game.GameServer;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Game.UI.Attainments;
using FensaLia.Darza.Game.UI.Menus;
using FensaLia.Darza.Game.UI.Menus.Emotes;
using FensaLia.Darza.Game.UI.Menus.Requests;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using JalbeVia.Data;
using JalbeVia.Data.Attainments;
using JalbeVia.Structures;
using FensaLia.Darza.Game.UI.IxvatecPages;

namespace FensaLia.Darza.Game.UI.Desktop {
    public class DesktopUI : GameUI {
        /// <summary>
        /// Cap on remembered sent messages. Once the list holds 100 entries, the entry at the end
        /// is removed before a new one is inserted at the front.
        /// </summary>
        public const byte ChatHistorySize = 100;

        /// <summary>
        /// Logic time at which Enter last closed the chat box, taken from time.LogicTotal in
        /// Update. Nothing in this class reads it back.
        /// </summary>
        public static float ChatClosedTime;

        /// <summary>
        /// Static copy of the backpack view state. ToggleBackpack and SetHasBackpack keep it in
        /// step with _showingBackpack, and CheckHiddenUI reads this copy to choose which group of
        /// eight slots to show.
        /// </summary>
        public static bool ShowingBackpack;

        /// <summary>
        /// Slot layout offsets. Neighbours are 59 units apart, with a 65-unit step on each side of
        /// the equip group. Inventory 1 to 4 sit at X 50, 109, 168 and 227, equips at 292, 351, 410
        /// and 469, and inventory 5 to 8 at 534, 593, 652 and 711. All share Y 92, which
        /// GetPosition turns into -92.
        /// </summary>
        private static readonly Vector3 Slot1Position = new Vector3(50, 92, 0);

        private static readonly Vector3 Slot2Position = new Vector3(Slot1Position.X + 59, Slot1Position.Y, 0);

        private static readonly Vector3 Slot3Position = new Vector3(Slot2Position.X + 59, Slot1Position.Y, 0);

        private static readonly Vector3 Slot4Position = new Vector3(Slot3Position.X + 59, Slot1Position.Y, 0);

        private static readonly Vector3 Equip1Position = new Vector3(Slot4Position.X + 65, Slot1Position.Y, 0);

        private static readonly Vector3 Equip2Position = new Vector3(Equip1Position.X + 59, Equip1Position.Y, 0);

        private static readonly Vector3 Equip3Position = new Vector3(Equip2Position.X + 59, Equip1Position.Y, 0);

        private static readonly Vector3 Equip4Position = new Vector3(Equip3Position.X + 59, Equip1Position.Y, 0);

        /// <summary>
        /// Slot5 is placed after Equip4 with the same 65-unit step used before Equip1, so the equip
        /// group has equal gaps on both sides.
        /// </summary>
        private static readonly Vector3 Slot5Position = new Vector3(Equip4Position.X + 65, Slot1Position.Y, 0);

        private static readonly Vector3 Slot6Position = new Vector3(Slot5Position.X + 59, Slot1Position.Y, 0);

        private static readonly Vector3 Slot7Position = new Vector3(Slot6Position.X + 59, Slot1Position.Y, 0);

        private static readonly Vector3 Slot8Position = new Vector3(Slot7Position.X + 59, Slot1Position.Y, 0);

        /// <summary>
        /// Sent-message history with the newest entry at index 0. It is static, so it outlives any
        /// one HUD instance.
        /// </summary>
        private static List<string> _lastChats = new List<string>(ChatHistorySize);
        /// <summary>
        /// Ratio of screen height to 800; a 1080-high screen gives 1.35. It is set by UpdateScale
        /// and again at the end of the constructor.
        /// </summary>
        public static float UIScale = 1;

        public SpriteNode SlotsFull;
        public SpriteNode SlotsHidden;

        /// <summary>
        /// True while the full inventory panel is the one shown. ToggleInventory flips it to decide
        /// which panel animates in. It starts true because SetupUI hides the alternate panel.
        /// </summary>
        public bool ShowingInventory = true;

        /// <summary>
        /// Set by SetHidden. While false, CheckHiddenUI hides the center region and the slots even
        /// outside a cutscene. The field defaults to false.
        /// </summary>
        public bool ShowUI;

        private readonly GameObjectLayer _bossHpBarLayer;

        private readonly Option _chatScale;

        private readonly Node _bottomLeftRegion;
        private readonly Node _bottomRightRegion;
        private readonly Node _centerRegion;

        private readonly ItemDrawLayer _items;

        private readonly Node _middleRegion;
        private readonly Node _middleLeftRegion;

        private readonly Option _minimapScale;
        private readonly InputOption _openOptions;
        private readonly Option _showDebug;

        private readonly InputOption _startChat;

        private readonly InputOption _startCommand;

        private readonly InputOption _startReply;

        private readonly InputOption _startGuild;

        private readonly InputOption _toggleBackpack;
        private readonly InputOption _toggleHidePlayers;
        private readonly Node _top2RightRegion;

        private readonly Node _topLeftRegion;

        private readonly Node _topRightRegion;
        private Slot[] _backpack;
        private BossHealthBar _bossHealthBar;
        /// <summary>
        /// True from the start of a boss bar fade-out until its completion callback. While it is
        /// set, SetQuest only replaces _pendingQuest and does not start a second fade.
        /// </summary>
        private bool _bossHealthBarFading;
        private SpriteNode _challengesButton;
        private ChallengeMenu _challengesMenu;
        private LabelNode _characterUnlocksLabel;
        private ItemObject _characterUnlocksSprite;
        private CroppedObjectLayer _cropped;

        private SpriteNode _discordButton;
        private Slot[] _equips;

        private GameObjectLayer _gol;

        private GoldDisplay _goldDisplay;

        private GuildDisplay _guild;

        private Slot[] _inventory;

        /// <summary>
        /// Index into _lastChats shown by Up/Down recall. A send resets it to -1, so the next Up
        /// lands on the newest entry at 0.
        /// </summary>
        private static short _lastChatIndex;
        private LootBoostDisplay _lootBoostDisplay;

        private MinimapContainer _minimapContainer;
        /// <summary>
        /// Flipped by the M key in Update; nothing else in this class reads it.
        /// </summary>
        private bool _minimapOpened;
        private SpriteNode _optionsDisplay;

        private OptionsMenu _optionsMenu;

        private AttainmentsMenu _attainmentsMenu;

        private SpriteNode _packagesButton;
        /// <summary>
        /// Quest waiting for the current boss bar to finish fading out. The fade callback builds
        /// its bar and then clears this field.
        /// </summary>
        private GameObject _pendingQuest;

        private SpriteNode _testButton;
        private IxvatecAccountCustomizationMenu _accountCustomizationMenu;
        private PlatinosStoreMenu _platinoStoreMenu;
        private EssencesMenu _essencesMenu;
        private AttainmentsMainMenu _attainmentsMainMenu;

        private PingDisplay _pingDisplay;
        private Node _questIndicatorParent;
        private QuestIndicator _questIndicator;

        private LabelNode _serverName;
        private LabelNode _gameTime;

        /// <summary>
        /// Instance backpack flag; the static ShowingBackpack mirrors it.
        /// </summary>
        private bool _showingBackpack;

        /// <summary>
        /// All 20 slots in index order: 0 to 3 equips, 4 to 11 inventory, 12 to 19 backpack. The
        /// backpack slots reuse the inventory positions and are shown in place of those slots, not
        /// beside them.
        /// </summary>
        private Slot[] _slots;

        private LabelNode _vaultUnlocksLabel;

        private ItemObject _vaultUnlocksSprite;
        private DesktopInventory _desktopInventory;
        private DesktopInventoryHidden _desktopInventoryHidden;
        /// <summary>
        /// The five tracker icons, in the order RepositionIconInfos stacks them.
        /// </summary>
        private IconInfo[] _iconInfos;
        private IconInfo _stopwatch;
        private IconInfo _dpsMeter;
        private IconInfo _hpRegenTracker;
        private IconInfo _mpRegenTracker;
        private IconInfo _tpsTracker;
        private Option _drawPublicChat, _drawPrivateChat, _drawGuildChat;
        private EmoteWheel _wheel;

        public DesktopUI(Scene scene) {
            // Publishes this instance through the static GameUI.UI before anything else, replacing
            // any previously stored HUD.
            GameUI.UI = this;
            Size = scene.Size;
            ParentAnchor = new Vector2(0, 0);
            Origin = new Vector2(0, 0);
            // Anchors are fractions of the HUD size, so (0.5, 0.5) is its middle. The middle
            // regions get a high Layer value of 1000.
            this._middleRegion = new Node();
            this._middleRegion.ParentAnchor = new Vector2(0.5f, 0.5f);
            this._middleRegion.Layer = 1000;
            this.AddChild(this._middleRegion);

            this._middleLeftRegion = new Node();
            this._middleLeftRegion.ParentAnchor = new Vector2(0, 0.75f);
            this._middleLeftRegion.Layer = 1000;
            this.AddChild(this._middleLeftRegion);

            this._centerRegion = new Node();
            this._centerRegion.ParentAnchor = new Vector2(0.5f, 0);
            this.AddChild(this._centerRegion);

            this._topRightRegion = new Node();
            this._topRightRegion.ParentAnchor = new Vector2(1, 1);
            this.AddChild(this._topRightRegion);

            // Shares its anchor with _topRightRegion but scales differently. UpdateScale and
            // MiniMapScaleChanged multiply its screen scale by the minimap option, so everything
            // placed here (minimap, guild, ping, server name, clock, counters) resizes with that
            // option.
            this._top2RightRegion = new Node();
            this._top2RightRegion.ParentAnchor = new Vector2(1, 1);
            this.AddChild(this._top2RightRegion);

            // Item draw layer returned by ItemLayer. It is passed to both inventory panels and
            // filled with all 20 slots in SetupUI.
            this._items = new ItemDrawLayer();
            this.AddChild(this._items);

            this._bottomLeftRegion = new Node();
            this._bottomLeftRegion.ParentAnchor = new Vector2(0, 0);
            this.AddChild(this._bottomLeftRegion);

            this._bottomRightRegion = new Node();
            this._bottomRightRegion.ParentAnchor = new Vector2(1, 0);
            this.AddChild(this._bottomRightRegion);

            this._topLeftRegion = new Node();
            this._topLeftRegion.ParentAnchor = new Vector2(0, 1);
            this.AddChild(this._topLeftRegion);

            // Boss health bars are added to this layer inside the top-left region, so they take
            // that region's scale.
            this._bossHpBarLayer = new GameObjectLayer();
            this._topLeftRegion.AddChild(this._bossHpBarLayer);

            // User options

            this._openOptions = Prefs.LoadInputOption(InputOptions.ShowOptions);
            // Key bindings are loaded once from preferences and polled every frame by Update and
            // ChatStart.
            this._toggleBackpack = Prefs.LoadInputOption(InputOptions.ToggleBackpack);
            this._toggleHidePlayers = Prefs.LoadInputOption(InputOptions.ToggleHidePlayers);
            this._startChat = Prefs.LoadInputOption(InputOptions.StartChat);
            this._startCommand = Prefs.LoadInputOption(InputOptions.StartCommand);
            this._startReply = Prefs.LoadInputOption(InputOptions.StartReply);
            this._startGuild = Prefs.LoadInputOption(InputOptions.StartGuild);
            this._minimapScale = Prefs.LoadOption(Options.MiniMapScale);
            // A change to the minimap scale option rescales _top2RightRegion at once through
            // MiniMapScaleChanged.
            this._minimapScale.OnValueChanged += MiniMapScaleChanged;

            this._showDebug = Prefs.LoadOption(Options.DisplayDebugData);
            this._showDebug.OnValueChanged += ShowDebugChanged;


            // The three chat visibility handlers only store the new value in Prefs and flush
            // settings; none of them touches the chat node.
            this._drawPublicChat = Prefs.LoadOption(Options.DrawPublicChat);
            this._drawPublicChat.OnValueChanged += DrawPublicChatChanged;

            this._drawPrivateChat = Prefs.LoadOption(Options.DrawPrivateChat);
            this._drawPrivateChat.OnValueChanged += DrawPrivateChatChanged;
            this._drawGuildChat = Prefs.LoadOption(Options.DrawGuildChat);
            this._drawGuildChat.OnValueChanged += DrawGuildChatChanged;
            this._chatScale = Prefs.LoadOption(Options.ChatScale);
            this._chatScale.OnValueChanged += ChatScaleChanged;

            // Full-size black square kept at alpha 0. FadeIn, FadeOut and FadeInOut animate its
            // alpha to cover or reveal the screen.
            this.BlackScreen = TextureManager.LocalSprites.CreateSquare();
            this.BlackScreen.Color = Color.Black;
            this.BlackScreen.Size = this.Size;
            this.BlackScreen.Alpha = 0;
            this._middleRegion.AddChild(this.BlackScreen);

            // SetupUI must run before UpdateScale, which resizes Chat and ChatBox created there.
            // UpdateScale also reads _minimapScale, which is loaded above.
            this.SetupUI(scene.Size);
            this.UpdateScale();

            GameObjectLayer tempLayer = new GameObjectLayer();
            this.AddChild(tempLayer);

            UIScale = scene.Size.Y / 800;
        }

        /// <summary>
        /// Despite its name, this returns the middle region (anchor 0.5, 0.5), which holds the
        /// black screen and the quest arrow, not _centerRegion.
        /// </summary>
        public Node CenterRegion => this._middleRegion;

        public override ItemDrawLayer ItemLayer => this._items;

        /// <summary>
        /// Detaches the minimap scale and debug handlers so those option objects stop calling into
        /// a removed HUD.
        /// </summary>
        protected override void OnRemoveFromScene(Scene scene) {
            base.OnRemoveFromScene(scene);
            this._minimapScale.OnValueChanged -= MiniMapScaleChanged;
            this._showDebug.OnValueChanged -= ShowDebugChanged;
        }

        public override void SetQuestArrowHidden(bool hidden) {
            this._questIndicatorParent.Hidden = hidden;
        }

        /// <summary>
        /// Stores the option factor on the indicator and sets Scale to its ScaleCache times that
        /// factor. For example, a cache of 2 and an option of 0.5 give 1.
        /// </summary>
        public override void SetQuestArrowScale(float scale) {
            this._questIndicator.ScaleFromOption = scale;
            this._questIndicator.Scale = this._questIndicator.ScaleCache * scale;
        }

        /// <summary>
        /// Writes the value to Prefs.glow_strength and passes it to the game object shader's
        /// "RandomNumber" parameter. The boxed value must be a float, or the cast throws.
        /// </summary>
        private void GlowDistanceChanges(object obj) {
            var value = (float)obj;
            Prefs.glow_strength = value;
            DarzaWindow.GameObjectShader.Parameters["RandomNumber"].SetValue(value);
        }

        /// <summary>
        /// Recomputes the screen scale from Size rather than reading UIScale, then multiplies it by
        /// the option. A 900-high screen (1.125) with an option of 0.8 gives 0.9.
        /// </summary>
        private void MiniMapScaleChanged(object obj) {
            float uiScale = this.Size.Y / 800;
            this._top2RightRegion.Scale = new Vector3(uiScale) * (float)obj;
        }

        /// <summary>
        /// Keeps Prefs.show_debug and the scene's debug label in step; the label is hidden when the
        /// option is off.
        /// </summary>
        private void ShowDebugChanged(object obj) {
            Prefs.show_debug = (bool)obj;
            this.Scene.DebugLabel.Hidden = !Prefs.show_debug;
        }

        /// <summary>
        /// Each chat filter handler writes its Prefs flag and flushes GameSettings immediately, so
        /// the choice is saved without waiting for the options menu to close.
        /// </summary>
        private void DrawPublicChatChanged(object obj) {
            Prefs.draw_public_chat = (bool)obj;
            GameSettings.Flush();
        }

        private void DrawPrivateChatChanged(object obj) {
            Prefs.draw_private_chat = (bool)obj;
            GameSettings.Flush();
        }

        private void DrawGuildChatChanged(object obj) {
            Prefs.draw_guild_chat = (bool)obj;
            GameSettings.Flush();
        }

        /// <summary>
        /// Applies the new value as a uniform scale on the chat node. Unlike the filter handlers,
        /// it does not flush settings.
        /// </summary>
        private void ChatScaleChanged(object obj) {
            Prefs.chat_scale = (float)obj;
            Chat.Scale = new Vector3(Prefs.chat_scale);
        }

        /// <summary>
        /// Records the request and defers to CheckHiddenUI, which also folds in cutscene state.
        /// Calling SetHidden(false) during a cutscene therefore still leaves the HUD regions
        /// hidden.
        /// </summary>
        public override void SetHidden(bool hidden) {
            this.ShowUI = !hidden;
            CheckHiddenUI();
        }

        /// <summary>
        /// Hides this whole node directly, bypassing ShowUI and CheckHiddenUI.
        /// </summary>
        public void Hide(bool hidden) {
            this.Hidden = hidden;
        }

        /// <summary>
        /// Both panels are built on the center region. The alternate panel starts hidden,
        /// transparent and offset to Y -15, against 3 for the full panel. Slots are created as
        /// children of the full panel, so they move with it.
        /// </summary>
        private void SetupUI(Vector2 sceneSize) {
            this._desktopInventory = new DesktopInventory(this._centerRegion, this._items);
            this._desktopInventoryHidden = new DesktopInventoryHidden(this._centerRegion, this._items);
            this._desktopInventory.Position.Y = 3;
            this._desktopInventoryHidden.Position.Y = -15;
            this.MakeResources();
            this.MakeSlots(_desktopInventory);
            this._desktopInventoryHidden.Alpha = 0;

            this._desktopInventoryHidden.Hidden = true;

            this._centerRegion.AddChild(_desktopInventory);
            this._centerRegion.AddChild(_desktopInventoryHidden);

            // All 20 slots are registered with the item draw layer, including the backpack slots
            // that start hidden.
            this._items.AddSlots(this._slots);

            // Chat width is half the screen width minus a fixed 129, and its height is 40% of the
            // screen; a 1600-wide screen gives 671. UpdateScale later resizes it with a scaled
            // margin.
            this.Chat = new SideChat(new Vector2(Size.X / 2 - 109 - 20, Size.Y * 0.4f));
            this.Chat.Scale = new Vector3(Prefs.chat_scale);
            this._bottomLeftRegion.AddChild(this.Chat);

            // A full-width box 28 units high, hidden until ChatStart opens it. Input is limited to
            // 100 characters, with formatting tags turned off.
            Vector2 chatBoxSize = new Vector2(Size.X, 28);
            this.ChatBox = TextureManager.LocalSprites.CreateChatBox(chatBoxSize, chatBoxSize.Y - 3f);
            this.ChatBox.MaxLength = 100;
            this.ChatBox.SampleState = SampleStates.Point;
            this.ChatBox.Origin = new Vector2(0, 0);
            this.ChatBox.TextColor = Color.White;
            this.ChatBox.CaretColor = Color.White;
            this.ChatBox.Hidden = true;
            this.ChatBox.AllowFormatting = false;
            this.ChatBox.Position = new Vector3(0, 1, 0);
            this._bottomLeftRegion.AddChild(this.ChatBox);

            this._questIndicatorParent = new Node();
            this._middleRegion.AddChild(this._questIndicatorParent);
            this._questIndicator = new QuestIndicator(sceneSize);
            this._questIndicatorParent.AddChild(this._questIndicator);
            // Starts with no quest; SetQuest supplies one later.
            this._questIndicator.RemoveQuest();

            // Added directly to this node at the same anchor as the middle-left region, so
            // UpdateScale does not rescale it.
            this.RequestsManager = new GameRequestsManager();
            this.RequestsManager.ParentAnchor = new Vector2(0, 0.75f);
            this.AddChild(this.RequestsManager);

            // Gauges live in the middle-left region, which UpdateScale does scale, offset 20 units
            // in from the edge.
            this.GaugesManager = new InstanceGaugesManager();
            this.GaugesManager.Position = new Vector3(20, 0, 0);
            this._middleLeftRegion.AddChild(this.GaugesManager);
        }

        /// <summary>
        /// Creates 20 slots. Each is stored in _slots at its own index and in one group array at
        /// that index minus the group start (0, 4 or 12). Equip slot 1 is flagged Ability. Backpack
        /// slots use the backpack background sprite, pass true as the last constructor argument,
        /// start hidden and take the inventory positions. At the end, only the equip and inventory
        /// groups are added to Slot's static set; ToggleBackpack swaps the backpack group in.
        /// </summary>
        private void MakeSlots(Node parent) {
            this._slots = new Slot[20];
            this._equips = new Slot[4];
            this._inventory = new Slot[8];
            this._backpack = new Slot[8];

            Slot slot = new Slot(0, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Equip1Position);
            parent.AddChild(slot);
            this._slots[0] = slot;
            this._equips[0] = slot;
            slot = new Slot(1, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Equip2Position);
            slot.Ability = true;
            parent.AddChild(slot);
            this._slots[1] = slot;
            this._equips[1] = slot;
            slot = new Slot(2, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Equip3Position);
            parent.AddChild(slot);
            this._slots[2] = slot;
            this._equips[2] = slot;
            slot = new Slot(3, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Equip4Position);
            parent.AddChild(slot);
            this._slots[3] = slot;
            this._equips[3] = slot;
            // ind starts at 3, so each ++ind yields 4 to 11 for the inventory and then 12 to 19
            // for the backpack. For example, the fifth inventory slot gets index 8 and is stored
            // at _inventory[4].
            int ind = 3;

            slot = new Slot(++ind, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Slot1Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._inventory[ind - 4] = slot;
            slot = new Slot(++ind, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Slot2Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._inventory[ind - 4] = slot;
            slot = new Slot(++ind, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Slot3Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._inventory[ind - 4] = slot;
            slot = new Slot(++ind, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Slot4Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._inventory[ind - 4] = slot;
            slot = new Slot(++ind, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Slot5Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._inventory[ind - 4] = slot;
            slot = new Slot(++ind, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Slot6Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._inventory[ind - 4] = slot;
            slot = new Slot(++ind, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Slot7Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._inventory[ind - 4] = slot;
            slot = new Slot(++ind, 50f, SlotType.SLOT, null, false);
            slot.Position = GetPosition(Slot8Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._inventory[ind - 4] = slot;

            // The backpack group is placed at Slot1 to Slot8 positions, exactly over the inventory
            // slots, with the background sprite marking the view.
            Sprite backpackBg = TextureManager.GetSlotType(SlotTypeSprites.Backpack);
            slot = new Slot(++ind, 50, SlotType.SLOT, backpackBg, true);
            slot.Hidden = true;
            slot.Position = GetPosition(Slot1Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._backpack[ind - 12] = slot;
            slot = new Slot(++ind, 50, SlotType.SLOT, backpackBg, true);
            slot.Hidden = true;
            slot.Position = GetPosition(Slot2Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._backpack[ind - 12] = slot;
            slot = new Slot(++ind, 50, SlotType.SLOT, backpackBg, true);
            slot.Hidden = true;
            slot.Position = GetPosition(Slot3Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._backpack[ind - 12] = slot;
            slot = new Slot(++ind, 50, SlotType.SLOT, backpackBg, true);
            slot.Hidden = true;
            slot.Position = GetPosition(Slot4Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._backpack[ind - 12] = slot;
            slot = new Slot(++ind, 50, SlotType.SLOT, backpackBg, true);
            slot.Hidden = true;
            slot.Position = GetPosition(Slot5Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._backpack[ind - 12] = slot;
            slot = new Slot(++ind, 50, SlotType.SLOT, backpackBg, true);
            slot.Hidden = true;
            slot.Position = GetPosition(Slot6Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._backpack[ind - 12] = slot;
            slot = new Slot(++ind, 50, SlotType.SLOT, backpackBg, true);
            slot.Hidden = true;
            slot.Position = GetPosition(Slot7Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._backpack[ind - 12] = slot;
            slot = new Slot(++ind, 50, SlotType.SLOT, backpackBg, true);
            slot.Hidden = true;
            slot.Position = GetPosition(Slot8Position);
            parent.AddChild(slot);
            this._slots[ind] = slot;
            this._backpack[ind - 12] = slot;

            // Player.Slots receives this same array, so slot indices there match the layout above.
            Player.Slots = this._slots;

            Slot.AddSlots(this._equips);
            Slot.AddSlots(this._inventory);
        }

        /// <summary>
        /// Routes every HUD button tap by comparing the sender node; nothing happens when c is
        /// false. The link button first shows a two-choice alert and opens the URL only for answer
        /// 0, the "Okay" choice.
        /// </summary>
        private void OnButtonPressed(Node n, TouchLocation t, bool c) {
            if (!c) return;
            if (n == this._optionsDisplay) {this.ToggleOptions();} else if (n == this._challengesButton) {this.ToggleAttainments();} else if (n == this._packagesButton) {this.TogglePackages();} else if (n == this._testButton) {this.ToggleTest();} else if (n == this._discordButton) {
                Alert.Present(this.Scene, "Opening URL", $"Attempting to open page in Web Browser. Are you sure you want to open <c#ffff77>{PlatformBroker.Discord_URL}<c/>", i => {
                    if (i == 0) {DarzaWindow.Broker.OpenURL(PlatformBroker.Discord_URL);}
                }, new string[] {"Okay", "Cancel"});
            }
        }

        /// <summary>
        /// Always returns to the inventory view: inventory slots are shown and backpack slots
        /// hidden. When the backpack is lost, its eight slots are also set to Item.Blank. Group
        /// registration in Slot is swapped back only if the backpack view was active, because
        /// otherwise the inventory group is already registered. The panel is told about the change
        /// before the _slots null check, so it is updated even before any slots exist.
        /// </summary>
        public override void SetHasBackpack(bool value) {
            bool prev = this._showingBackpack;
            this._desktopInventory.SetHasBackpack(value);
            if (this._slots == null) return;
            for (int i = 4; i < 12; ++i) this._slots[i].Hidden = false;

            for (int i = 12; i < 20; ++i) {
                if (!value) this._slots[i].SetItem(Item.Blank);

                this._slots[i].Hidden = true;
            }

            this._showingBackpack = false;

            if (prev) {
                if (this._inventory != null) Slot.AddSlots(this._inventory);

                if (this._backpack != null) Slot.RemoveSlots(this._backpack);

                ShowingBackpack = false;
            }
        }

        /// <summary>
        /// Swaps between the full and the alternate inventory panel with overlapping animations.
        /// Any dragged item is released, and running actions on both panels are removed first, so a
        /// quick second toggle starts from reset positions instead of stacking moves.
        /// </summary>
        public void ToggleInventory() {
            if (Slot.Dragging != null)
            {
                Slot.Dragging.RemoveDragging();
            }
            this._desktopInventory.RemoveAllActions();
            this._desktopInventoryHidden.RemoveAllActions();

            // Full to alternate: the alternate panel starts at -15 and, after a 0.3 s wait, fades
            // in over 0.25 s and moves to 0 over 0.3 s. The full panel starts fading out and
            // moving from 3 to -12 at once, and is hidden when its fade ends.
            if (this.ShowingInventory)
            {
                this._desktopInventoryHidden.Position.Y = -15;
                this._desktopInventory.Position.Y = 3;

                this.ShowingInventory = false;
                this._desktopInventory.Hide();
                this._desktopInventoryHidden.Hidden = false;

                this._desktopInventoryHidden
                    .RunAction(NodeAction.Sequence(NodeAction.Wait(0.3f),
                        NodeAction.FadeIn(0.25f, StepModifier.EaseOutCubic, 1)
                        ));

                // MoveYTo targets are computed now from the positions just reset above, so -15 +
                // 15 gives 0.
                this._desktopInventoryHidden
                    .RunAction(NodeAction.Sequence(NodeAction.Wait(0.3f),
                        NodeAction.MoveYTo(this._desktopInventoryHidden.Position.Y + 15, StepModifier.EaseOutCubic, 0.3f)));

                this._desktopInventory
                    .RunAction(NodeAction.Sequence(NodeAction.Wait(0),
                        NodeAction.FadeOut(0.25f, StepModifier.EaseOutQuad, 1),
                        NodeAction.RunAction(() => this._desktopInventory.Hidden = true)));
                this._desktopInventory
                    .RunAction(NodeAction.MoveYTo(this._desktopInventory.Position.Y - 15, StepModifier.EaseOutQuad, 0.3f));
            } else
            {
                // Alternate to full, mirrored: the full panel restarts at -12 and moves to 3 after
                // the wait, while the alternate panel goes from 0 to -15 as it fades out and is
                // then hidden.
                this.ShowingInventory = true;
                this._desktopInventoryHidden.Hide();
                this._desktopInventoryHidden.Position.Y = 0;
                this._desktopInventory.Position.Y = -12;

                this._desktopInventory.Hidden = false;

                this._desktopInventory
                    .RunAction(NodeAction.Sequence(NodeAction.Wait(0.3f),
                        NodeAction.FadeIn(0.25f, StepModifier.EaseOutCubic, 1)));

                this._desktopInventory
                    .RunAction(NodeAction.Sequence(NodeAction.Wait(0.3f),
                        NodeAction.MoveYTo(this._desktopInventory.Position.Y + 15, StepModifier.EaseOutCubic, 0.3f)));

                this._desktopInventoryHidden
                    .RunAction(NodeAction.Sequence(NodeAction.Wait(0),
                        NodeAction.FadeOut(0.25f, StepModifier.EaseOutQuad, 1),
                        NodeAction.RunAction(() => this._desktopInventoryHidden.Hidden = true)));
                this._desktopInventoryHidden
                    .RunAction(NodeAction.MoveYTo(this._desktopInventoryHidden.Position.Y - 15, StepModifier.EaseOutQuad, 0.3f));
            }
        }

        /// <summary>
        /// Does nothing without a world, a player or a backpack. Otherwise it flips the view, hides
        /// one group of eight slots and shows the other, and swaps which group is registered in
        /// Slot's static set, so only the shown group is registered. The panel button text names
        /// the view the player can switch to.
        /// </summary>
        public void ToggleBackpack(bool fromMouse) {
            if (World.Shared == null) return;

            if (World.Shared.Player == null || !World.Shared.Player.HasBackpack) return;

            this._showingBackpack = !this._showingBackpack;

            for (int i = 4; i < 12; ++i) this._slots[i].Hidden = this._showingBackpack;

            for (int i = 12; i < 20; ++i) this._slots[i].Hidden = !this._showingBackpack;

            if (this._showingBackpack) {
                Slot.RemoveSlots(this._inventory);
                Slot.AddSlots(this._backpack);
                this._desktopInventory?.SetBackpackText("Inventory");
            } else {
                Slot.RemoveSlots(this._backpack);
                Slot.AddSlots(this._inventory);
                this._desktopInventory?.SetBackpackText("Backpack");
            }

            ShowingBackpack = this._showingBackpack;
        }

        /// <summary>
        /// Creates the non-slot HUD pieces. Most top-right items go into _top2RightRegion so the
        /// minimap scale option resizes them together. _gol collects the tracker icons and unlock
        /// counters and is itself added to that region.
        /// </summary>
        private void MakeResources() {
            // iconScale is the base height for icons. xpSize is 30 × 0.928 = 27.84 and sizes the
            // counter labels.
            float iconScale = 30f;
            float xpSize = iconScale * 0.928f;

            this._gol = new GameObjectLayer();

            this._minimapContainer = new MinimapContainer(200);
            this._minimapContainer.Position = new Vector3(-125, -140, 0);
            this._top2RightRegion.AddChild(this._minimapContainer);

            float barsScale = 23.2f;

            // All five trackers start at the same spot. RepositionIconInfos then stacks the
            // visible ones by Y and keeps X at -400.
            this._iconInfos = new IconInfo[5];
            this._stopwatch = new IconInfo("Stopwatch", iconScale);
            this._stopwatch.Origin = new Vector2(0f, 1f);
            this._stopwatch.Position = new Vector3(-400, -40, 0);
            this._gol.AddChild(this._stopwatch);
            this._dpsMeter = new IconInfo("Damage Analyser", iconScale);
            this._dpsMeter.Origin = new Vector2(0f, 1f);
            this._dpsMeter.Position = new Vector3(-400, -40, 0);
            this._gol.AddChild(this._dpsMeter);
            this._hpRegenTracker = new IconInfo("Lifeforce Pendant", iconScale);
            this._hpRegenTracker.Origin = new Vector2(0f, 1f);
            this._hpRegenTracker.Position = new Vector3(-400, -40, 0);
            this._gol.AddChild(this._hpRegenTracker);
            this._mpRegenTracker = new IconInfo("Manaflow Pendant", iconScale);
            this._mpRegenTracker.Origin = new Vector2(0f, 1f);
            this._mpRegenTracker.Position = new Vector3(-400, -40, 0);
            this._gol.AddChild(this._mpRegenTracker);
            this._tpsTracker = new IconInfo("Velocity Module", iconScale);
            this._tpsTracker.Origin = new Vector2(0f, 1f);
            this._tpsTracker.Position = new Vector3(-400, -40, 0);
            this._gol.AddChild(this._tpsTracker);
            this._iconInfos[0] = this._stopwatch;
            this._iconInfos[1] = this._dpsMeter;
            this._iconInfos[2] = this._hpRegenTracker;
            this._iconInfos[3] = this._mpRegenTracker;
            this._iconInfos[4] = this._tpsTracker;
            this.RepositionIconInfos();

            this._guild = new GuildDisplay(barsScale, "", 0, 1);
            this._guild.MyGuildDisplay = true;
            this._guild.ParentAnchor = new Vector2(1, 1);
            this._guild.Origin = new Vector2(1f, 1f);
            this._guild.Position = new Vector3(-23f, -260, 0f);
            this._top2RightRegion.AddChild(this._guild);
            // The guild display stays hidden until UpdateGuild receives a non-blank name.
            this._guild.Hidden = true;

            this._pingDisplay = new PingDisplay(iconScale * 0.6f);
            this._pingDisplay.Origin = new Vector2(1f, 1f);
            this._pingDisplay.Position = new Vector3(-20, -7, 0);
            this._pingDisplay.SampleState = SampleStates.Point;
            this._pingDisplay.OnTouchEnd = this.OnButtonPressed;
            this._top2RightRegion.AddChild(this._pingDisplay);

            this._serverName = new LabelNode();
            this._serverName.Font = GameFont.Jaunt32;
            this._serverName.ScaleAspectHeight(0.6f);
            this._serverName.Origin = new Vector2(1, 1);
            this._serverName.Text = Prefs.preferred_server_name;
            // Right-aligns the server name to the left edge of the ping display and bottom-aligns
            // it with it: X = ping X minus ping width, Y = ping Y plus (ping height minus label
            // height).
            this._serverName.Position = new Vector3(this._pingDisplay.Position.X - this._pingDisplay.ScaledSize.X,
                this._pingDisplay.Position.Y + (this._pingDisplay.ScaledSize.Y - this._serverName.ScaledSize.Y), 0);
            this._serverName.SampleState = SampleStates.Point;
            this._serverName.ForceGameObjectDraw = true;
            this._top2RightRegion.AddChild(this._serverName);

            this._gol.AddDrawOnly(this._serverName);

            // UpdateGameTime rewrites this label's text, visibility and position every frame from
            // LateUpdate.
            this._gameTime = new LabelNode();
            this._gameTime.Font = GameFont.Jaunt32;
            this._gameTime.ScaleAspectHeight(0.6f);
            this._gameTime.Origin = new Vector2(1, 1);
            this._gameTime.Text = "12:00 AM";
            this._gameTime.Position = new Vector3(this._serverName.Position.X - this._serverName.ScaledSize.X,
                this._serverName.Position.Y + (this._serverName.ScaledSize.Y - this._serverName.ScaledSize.Y), 0);
            this._gameTime.SampleState = SampleStates.Point;
            this._gameTime.ForceGameObjectDraw = true;
            this._top2RightRegion.AddChild(this._gameTime);
            this._gol.AddDrawOnly(this._gameTime);

            // The bottom-right buttons share height iconScale and a right-edge origin and are laid
            // out leftward: options at X -10, attainments at -50, packages at -90. NewWorld places
            // the customization button at -90 or -130.
            this._optionsDisplay = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Settings));
            this._optionsDisplay.ScaleAspectHeight(iconScale * 1f);
            this._optionsDisplay.Touchable = true;
            this._optionsDisplay.TouchColorShift = true;
            this._optionsDisplay.Origin = new Vector2(1, 0);
            this._optionsDisplay.Position = new Vector3(-10, 10, 0);
            this._optionsDisplay.SampleState = SampleStates.Point;
            this._optionsDisplay.OnTouchEnd = this.OnButtonPressed;
            this._optionsDisplay.HoverText = "Options";
            this._optionsDisplay.UseHoverCursor = true;
            this._bottomRightRegion.AddChild(this._optionsDisplay);

            this._challengesButton = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Challenges));
            this._challengesButton.ScaleAspectHeight(iconScale * 1f);
            this._challengesButton.Touchable = true;
            this._challengesButton.TouchColorShift = true;
            this._challengesButton.Origin = new Vector2(1, 0);
            this._challengesButton.Position = new Vector3(-50, 10, 0);
            this._challengesButton.SampleState = SampleStates.Point;
            this._challengesButton.OnTouchEnd = this.OnButtonPressed;
            this._challengesButton.HoverText = "Attainments";
            this._challengesButton.UseHoverCursor = true;
            this._bottomRightRegion.AddChild(this._challengesButton);

            this._discordButton = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Discord));
            this._discordButton.ScaleAspectHeight(iconScale * 1f);
            this._discordButton.Touchable = true;
            this._discordButton.TouchColorShift = true;
            this._challengesButton.Origin = new Vector2(1, 0);
            this._challengesButton.Position = new Vector3(-50, 10, 0);
            this._discordButton.OnTouchEnd = this.OnButtonPressed;
            this._discordButton.SampleState = SampleStates.Point;
            this._discordButton.HoverText = "Discord";
            this._discordButton.UseHoverCursor = true;

            this._packagesButton = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.PackageBag));
            this._packagesButton.ScaleAspectHeight(iconScale * 1f);
            this._packagesButton.Touchable = true;
            this._packagesButton.TouchColorShift = true;
            this._packagesButton.Origin = new Vector2(1, 0);
            this._packagesButton.Position = new Vector3(-90, 10, 0);
            this._packagesButton.OnTouchEnd = this.OnButtonPressed;
            this._packagesButton.SampleState = SampleStates.Point;
            // Visible only when the player owns at least one package; NewWorld re-evaluates this
            // on every map change.
            this._packagesButton.Hidden = Player.Packages.Length == 0;
            this._packagesButton.HoverText = "Support Packages";
            this._packagesButton.UseHoverCursor = true;
            this._bottomRightRegion.AddChild(this._packagesButton);

            // No position is set here; NewWorld sets it once the map is known.
            this._testButton = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.You));
            this._testButton.ScaleAspectHeight(iconScale * 1f);
            this._testButton.Touchable = true;
            this._testButton.TouchColorShift = true;
            this._testButton.OnTouchEnd = this.OnButtonPressed;
            this._testButton.SampleState = SampleStates.Point;
            this._testButton.HoverText = "Account Customization";
            this._testButton.UseHoverCursor = true;
            this._bottomRightRegion.AddChild(this._testButton);

            this._top2RightRegion.AddChild(this._gol);

            this._characterUnlocksLabel = new LabelNode();
            this._characterUnlocksLabel.Font = GameFont.Jaunt32;
            this._characterUnlocksLabel.ScaleTo(xpSize);
            this._characterUnlocksLabel.Origin = new Vector2(1, 1);
            this._characterUnlocksLabel.Position =
                new Vector3(-20, -290, 0); // Just edit the -290 to move it up and down
            this._characterUnlocksLabel.ParentAnchor = new Vector2(1, 1);
            this._characterUnlocksLabel.Text = "0";
            this._characterUnlocksLabel.Touchable = true;
            this._characterUnlocksLabel.HoverText = "Character Unlocks";
            this._gol.AddChild(this._characterUnlocksLabel);

            // The icon is placed to the left of its label by the label's width and shifted in Y by
            // 6 times the label's Y scale. UpdateCharacterUnlocks repeats this whenever new digits
            // change the width.
            this._characterUnlocksSprite = new ItemObject(TextureManager.GetSprite("Items", 1007, false));
            this._characterUnlocksSprite.Position = this._characterUnlocksLabel.Position -
                                                     new Vector3(this._characterUnlocksLabel.Size.X, -6 * this._characterUnlocksLabel.Scale.Y, 0);
            this._characterUnlocksSprite.Origin = new Vector2(1f, 1f);
            this._characterUnlocksSprite.SampleState = SampleStates.Point;
            this._characterUnlocksSprite.ScaleAspectHeight(iconScale);
            this._characterUnlocksSprite.Touchable = true;
            this._characterUnlocksSprite.HoverText = "Character Unlocks";
            this._gol.AddChild(this._characterUnlocksSprite);

            this._goldDisplay = new GoldDisplay(xpSize, this._gol);
            this._goldDisplay.Origin = new Vector2(1, 1);
            this._goldDisplay.ParentAnchor = new Vector2(1, 1);
            // Gold sits below the character unlocks row, at -285 minus the unlock sprite's scaled
            // height.
            this._goldDisplay.Position = new Vector3(-20, -285 + -this._characterUnlocksSprite.ScaledSize.Y, 0);
            this._top2RightRegion.AddChild(this._goldDisplay);

            this._vaultUnlocksLabel = new LabelNode();
            this._vaultUnlocksLabel.Font = GameFont.Jaunt32;
            this._vaultUnlocksLabel.ScaleTo(xpSize);
            this._vaultUnlocksLabel.Origin = new Vector2(1, 1);
            this._vaultUnlocksLabel.Position =
                new Vector3(-20, -290, 0); // Just edit the -290 to move it up and down
            this._vaultUnlocksLabel.ParentAnchor = new Vector2(1, 1);
            this._vaultUnlocksLabel.Text = "0";
            this._vaultUnlocksLabel.Touchable = true;
            this._vaultUnlocksLabel.HoverText = "0";
            this._gol.AddChild(this._vaultUnlocksLabel);

            // The initial position is taken from the character unlocks label, which starts at the
            // same spot and with the same text as the vault label. UpdateVaultUnlocks recomputes
            // it from the vault label.
            this._vaultUnlocksSprite = new ItemObject(TextureManager.GetSprite("Environment_8x8", 36, false));
            this._vaultUnlocksSprite.Position = this._characterUnlocksLabel.Position - new Vector3(this._characterUnlocksLabel.Size.X,
                -6 * this._characterUnlocksLabel.Scale.Y, 0);
            this._vaultUnlocksSprite.Origin = new Vector2(1f, 1f);
            this._vaultUnlocksSprite.SampleState = SampleStates.Point;
            this._vaultUnlocksSprite.ScaleAspectHeight(iconScale);
            this._vaultUnlocksSprite.Touchable = true;
            this._vaultUnlocksSprite.HoverText = "Vault Unlocks";
            this._gol.AddChild(this._vaultUnlocksSprite);

            // Placed in the top-left region and hidden. Its X reuses the ping display's X and its
            // Y reuses the options button's Y.
            this._lootBoostDisplay = new LootBoostDisplay(iconScale);
            this._lootBoostDisplay.Origin = new Vector2(-0.75f, 1.5f);
            this._lootBoostDisplay.Position = new Vector3(this._pingDisplay.Position.X, this._optionsDisplay.Position.Y, 0);
            this._lootBoostDisplay.Hidden = true;
            this._lootBoostDisplay.Touchable = true;
            this._topLeftRegion.AddChild(this._lootBoostDisplay);
        }

        /// <summary>
        /// Keeps X, negates Y and drops Z, so (50, 92) becomes (50, -92, 0).
        /// </summary>
        private Vector3 GetPosition(Vector3 original) {
            return new Vector3(original.X, -original.Y, 0);
        }

        public override void Update(ClientTime time) {
            base.Update(time);

            // Chat can open only while nothing has focus, so another focused text field blocks the
            // chat keys. The prefix chosen by ChatStart is written into the box before it takes
            // focus.
            if (!this.Scene.Focused && this.ChatStart(out string prefix)) {
                this.ChatBox.Hidden = false;
                this.ChatBox.TextUpdated(prefix);
                this.Scene.Focus(this.ChatBox);
            } else if (this.ChatBox.Focused) {
                // Enter hides the box, clears it, releases focus and passes whatever was typed to
                // SendChat, even when it is empty.
                if (this.Scene.GetKeyDown(Keys.Enter)) {
                    ChatClosedTime = time.LogicTotal;
                    this.ChatBox.Hidden = true;
                    string text = this.ChatBox.Text;
                    this.ChatBox.Text = "";
                    this.Scene.Unfocus();

                    this.SendChat(text);

                    // Only non-blank lines enter the history. A full list first loses its last
                    // entry, which is the oldest. A line equal to the newest entry is not stored
                    // twice. The index is reset so the next Up shows the newest entry.
                    if (!String.IsNullOrWhiteSpace(text) && !String.IsNullOrEmpty(text)) {
                        if (_lastChats.Count == ChatHistorySize)
                            _lastChats.RemoveAt(ChatHistorySize- 1);

                        if (_lastChats.Count == 0 || _lastChats[0] != text)
                            _lastChats.Insert(0, text);

                        _lastChatIndex = -1;
                    }
                } else if (this.Scene.GetKeyDown(Keys.Up) && _lastChats.Count > 0)
                {
                    // Up walks toward older entries and stops at the oldest. With history
                    // ["c","b","a"] and index -1, Up shows "c", Up again shows "b", and Down then
                    // returns to "c".
                    if (_lastChatIndex < _lastChats.Count - 1)
                        _lastChatIndex++;
                    
                    var text = _lastChats[_lastChatIndex];
                    ChatBox.Text = text;
                    ChatBox.SetCaretPosition(text.Length);
                } else if (this.Scene.GetKeyDown(Keys.Down) && _lastChats.Count > 0 && _lastChatIndex > 0)
                {
                    _lastChatIndex--;
                    
                    var text = _lastChats[_lastChatIndex];
                    ChatBox.Text = text;
                    ChatBox.SetCaretPosition(text.Length);
                }
            }

            // Hotkeys are read only while nothing has focus, so typing in the chat box does not
            // open options or toggle the backpack.
            if (!this.Scene.Focused) {
                if (this._openOptions.Down(this.Scene))
                    this.ToggleOptions();

                if (this._toggleBackpack.Down(this.Scene))
                    this.ToggleBackpack(false);

                // Inverts the current Prefs.hide_players value and hands it to the world.
                if (this._toggleHidePlayers.Down(this.Scene))
                    World.Shared.HidePlayersSet(!Prefs.hide_players);

                if (this.Scene.GetKeyDown(Keys.M)) {
                    if (!this._minimapOpened) {
                        this._minimapOpened = true;
                    } else {
                        this._minimapOpened = false;
                    }
                }
            }

            // Menus can close themselves by leaving the tree. Clearing the stale field lets the
            // next toggle create a fresh menu instead of trying to remove one that is already
            // detached.
            if (this._optionsMenu != null && this._optionsMenu.Parent == null) this._optionsMenu = null;

            if (this._attainmentsMenu != null && this._attainmentsMenu.Parent == null) this._attainmentsMenu = null;

            if (this._challengesMenu != null && this._challengesMenu.Parent == null) this._challengesMenu = null;

            if (this._accountCustomizationMenu != null && this._accountCustomizationMenu.Parent == null) this._accountCustomizationMenu = null;

            if (this._platinoStoreMenu != null && this._platinoStoreMenu.Parent == null) this._platinoStoreMenu = null;

            if (this._essencesMenu != null && this._essencesMenu.Parent == null) this._essencesMenu = null;
        }

        public override void LateUpdate(ClientTime time) {
            base.LateUpdate(time);

            this.UpdateGameTime();

            // The loot boost hover text is rebuilt every frame from the display's current text.
            if (this._lootBoostDisplay != null)
                this._lootBoostDisplay.HoverText = this._lootBoostDisplay.GetText();

            // Every slot copies the full panel's alpha each frame, so the slots fade together with
            // that panel during ToggleInventory.
            foreach (var slot in _slots)
                slot.Alpha = _desktopInventory.Alpha;
        }

        public override void OptionsPressed() {
            this.ToggleOptions();
        }

        /// <summary>
        /// The options menu is added to Scene.Screens at layer 9999, and the static
        /// OptionsMenu.Opened flag tracks it. Closing through this method also flushes settings; a
        /// menu that closes itself is only forgotten by Update.
        /// </summary>
        private void ToggleOptions() {
            if (this._optionsMenu == null) {
                this._optionsMenu = new OptionsMenu(this.Scene.Size, 0) {Layer = 9999};

                this.Scene.Screens.AddChild(this._optionsMenu);

                OptionsMenu.Opened = true;
            } else
            {
                this._optionsMenu.RemoveFromParent();
                this._optionsMenu = null;
                OptionsMenu.Opened = false;
                GameSettings.Flush();
            }
        }

        /// <summary>
        /// Same open/close pattern on Scene.UI at layer 9998, opening on the Bosses category.
        /// </summary>
        private void ToggleAttainments() {
            if (this._attainmentsMenu == null) {
                this._attainmentsMenu = new AttainmentsMenu(this.Scene.Size, AttainmentCategory.Bosses) {Layer = 9998};

                this.Scene.UI.AddChild(this._attainmentsMenu);
            } else
            {
                this._attainmentsMenu.RemoveFromParent();
                this._attainmentsMenu = null;
            }
        }

        /// <summary>
        /// Same pattern at layer 50.
        /// </summary>
        private void ToggleChallenges() {
            if (this._challengesMenu == null) {
                this._challengesMenu = new ChallengeMenu(this.Scene.Size) {Layer = 50};

                this.Scene.UI.AddChild(this._challengesMenu);
            } else
            {
                this._challengesMenu.RemoveFromParent();
                this._challengesMenu = null;
            }
        }

        private void TogglePackages() {
            if (this._platinoStoreMenu == null) {
                this._platinoStoreMenu = this.CreatePlatinoMenu();

                this.Scene.UI.AddChild(this._platinoStoreMenu);
            } else
            {
                this._platinoStoreMenu.RemoveFromParent();
                this._platinoStoreMenu = null;
            }
        }

        private void ToggleTest() {
            if (this._accountCustomizationMenu == null) {
                this._accountCustomizationMenu = this.CreateAccountCustomizationMenu();

                this.Scene.UI.AddChild(this._accountCustomizationMenu);
            } else
            {
                this._accountCustomizationMenu.RemoveFromParent();
                this._accountCustomizationMenu = null;
            }
        }

        /// <summary>
        /// These factories give SceneResized the same construction settings the toggles use.
        /// </summary>
        private IxvatecAccountCustomizationMenu CreateAccountCustomizationMenu() {
            return new IxvatecAccountCustomizationMenu(this.Scene.Size) {Layer = 9998};
        }

        private PlatinosStoreMenu CreatePlatinoMenu() {
            return new PlatinosStoreMenu(this.Scene.Size) {Layer = 9998};
        }

        private EssencesMenu CreateEssencesMenu() {
            return new EssencesMenu(this.Scene.Size) {Layer = 9998};
        }
        
        private AttainmentsMainMenu CreateAttainmentsMainMenu() {
            return new AttainmentsMainMenu(this.Scene.Size) {Layer = 9998};
        }
        
        /// <summary>
        /// Decides whether a key press this frame opens chat, and with what starting text. Holding
        /// or pressing Left Shift blocks every case. Checks run in order (chat, command, reply,
        /// guild), so if two bound keys go down in the same frame, the earlier one wins. Plain chat
        /// keeps any text already in the box. Reply appends the last PM partner after "/pm " when
        /// one is known, giving "/pm X ".
        /// </summary>
        private bool ChatStart(out string prefix) {
            if (this.Scene.GetKeyHeld(Keys.LeftShift) || this.Scene.GetKeyDown(Keys.LeftShift)) {
                prefix = null;

                return false;
            }

            // The stored binding is cast to an XNA Keys value before polling.
            if (this.Scene.GetKeyDown((Keys) this._startChat.Data.Key)) {
                prefix =this.ChatBox.Text;

                return true;
            }

            if (this.Scene.GetKeyDown((Keys) this._startCommand.Data.Key)) {
                prefix = "/";

                return true;
            }

            if (this.Scene.GetKeyDown((Keys) this._startReply.Data.Key)) {
                prefix = "/pm ";

                if (this.LastPm != null) prefix += this.LastPm + " ";

                return true;
            }
            
            if (this.Scene.GetKeyDown((Keys) this._startGuild.Data.Key)) {
                prefix = "/g ";

                return true;
            }
            
            prefix = null;

            return false;
        }

        /// <summary>
        /// Every scale derives from height / 800. The center region gets 0.8 of it (1.08 at 1080
        /// high), and _top2RightRegion is also multiplied by the minimap option. The top-left,
        /// top-right, bottom-right and middle-left regions take the plain value. At 1920×1080 the
        /// chat width is 960 − 109 × 1.35 × 0.75 ≈ 849.6, and its Y offset is 135.
        /// </summary>
        private void UpdateScale() {
            float uiScale = this.Size.Y / 800;
            this._centerRegion.Scale = new Vector3(uiScale * 0.8f);
            this._topRightRegion.Scale = new Vector3(uiScale);
            this._top2RightRegion.Scale = new Vector3(uiScale) * this._minimapScale.GetValue<float>();
            this._topLeftRegion.Scale = new Vector3(uiScale);
            this._bottomRightRegion.Scale = new Vector3(uiScale);
            this._middleLeftRegion.Scale = new Vector3(uiScale);
            this.Chat.Resize(new Vector2(Size.X / 2 - 109 * uiScale * 0.75f, Size.Y * 0.4f));
            this.Chat.Position = new Vector3(10, 100 * uiScale , 0);
            this.ChatBox.Size = new Vector2(Size.X, 28);
            this.BlackScreen.Size = this.Size;
            UIScale = uiScale;
        }

        /// <summary>
        /// Menus take the screen size only at construction, so every open menu is removed and
        /// rebuilt at the new size. The options menu keeps its current page.
        /// </summary>
        public override void SceneResized(int width, int height) {
            base.SceneResized(width, height);

            this.Size = new Vector2(width, height);
            this.UpdateScale();

            if (this._optionsMenu != null) {
                int page = this._optionsMenu.CurrentPage;
                this._optionsMenu.RemoveFromParent();
                this._optionsMenu = new OptionsMenu(this.Size, page) {Layer = 9999};

                this.Scene.Screens.AddChild(this._optionsMenu);

                OptionsMenu.Opened = true;
            }

            if (this._attainmentsMenu != null) {
                this._attainmentsMenu.RemoveFromParent();
                // The right side is evaluated before the assignment, so CurrentCategory is read
                // from the old menu.
                this._attainmentsMenu = new AttainmentsMenu(this.Size, this._attainmentsMenu.CurrentCategory) {Layer = 9999};

                this.Scene.UI.AddChild(this._attainmentsMenu);
            }

            if (this._accountCustomizationMenu != null) {
                this._accountCustomizationMenu.RemoveFromParent();
                this._accountCustomizationMenu = this.CreateAccountCustomizationMenu();

                this.Scene.UI.AddChild(this._accountCustomizationMenu);
            }
            
            if (this._platinoStoreMenu != null) {
                this._platinoStoreMenu.RemoveFromParent();
                this._platinoStoreMenu = this.CreatePlatinoMenu();

                this.Scene.UI.AddChild(this._platinoStoreMenu);
            }
            
            if (this._essencesMenu != null) {
                this._essencesMenu.RemoveFromParent();
                this._essencesMenu = this.CreateEssencesMenu();

                this.Scene.UI.AddChild(this._essencesMenu);
            }
            
            if (this._attainmentsMainMenu != null) {
                this._attainmentsMainMenu.RemoveFromParent();
                this._attainmentsMainMenu = this.CreateAttainmentsMainMenu();

                this.Scene.UI.AddChild(this._attainmentsMainMenu);
            }
        }

        /// <summary>
        /// Shield, health, mana and experience updates go to both panels, so whichever panel a
        /// toggle brings in already shows current values.
        /// </summary>
        public override void UpdateShield(int value) {
            this._desktopInventory?.UpdateShield(value);
            this._desktopInventoryHidden?.UpdateShield(value);
        }

        public override void UpdateHealth(int value, int max, int addition) {
            this._desktopInventory?.UpdateHealth(value, max, addition);
            this._desktopInventoryHidden?.UpdateHealth(value, max, addition);
        }

        public override void UpdateMana(int value, int max, int addition) {
            this._desktopInventory?.UpdateMana(value, max, addition);
            this._desktopInventoryHidden?.UpdateMana(value, max, addition);
        }
        
        public override void HideMana(bool hidden) {
            this._desktopInventory?.HideMana(hidden);
            this._desktopInventoryHidden?.HideMana(hidden);
        }

        /// <summary>
        /// Experience is forwarded to the panels' UpdateGlory.
        /// </summary>
        public override void UpdateExp(int value, int max, int level) {
            this._desktopInventory?.UpdateGlory(value, max, level);
            this._desktopInventoryHidden?.UpdateGlory(value, max, level);
        }

        public override void UpdateGold(int value) {
            // The "n0" format adds group separators and no decimals; for example, 1234567 becomes
            // "1,234,567" under a culture that groups with commas.
            this._goldDisplay.UpdateGold($"{value:n0}");
        }

        public override void UpdatePlatinum(int value) {
        }
        
        public override void UpdateGlory(int value) {
        }

        public override void UpdateCharacterUnlocks(int value) {
            this._characterUnlocksLabel.Text = value.ToString();
            // The icon is repositioned because the label width changes with the number of digits.
            this._characterUnlocksSprite.Position = this._characterUnlocksLabel.Position -
                                                  new Vector3(this._characterUnlocksLabel.Size.X,
                                                      -6 * this._characterUnlocksLabel.Scale.Y, 0);
        }

        public override void UpdateVaultUnlocks(int value) {
            this._vaultUnlocksLabel.Text = value.ToString();
            this._vaultUnlocksSprite.Position = this._vaultUnlocksLabel.Position -
                                                new Vector3(this._vaultUnlocksLabel.Size.X,
                                                    -6 * this._vaultUnlocksLabel.Scale.Y, 0);
        }

        /// <summary>
        /// Visibility is chosen by map name. Character unlocks show only on "The Beyond" and vault
        /// unlocks only on "Vault"; gold shows on either; the customization button is hidden on
        /// "The Beyond". Any boss bar is removed at once without a fade, and a pending quest is
        /// dropped.
        /// </summary>
        public override void NewWorld(GmMapInfo mapInfo) {
            this._minimapContainer.SetMinimap(World.Shared.Minimap);
            bool isSpawn = mapInfo.Name == "The Beyond";
            bool isVault = mapInfo.Name == "Vault";
            this._testButton.Hidden = isSpawn;
            this._characterUnlocksLabel.Hidden = !isSpawn;
            this._characterUnlocksSprite.Hidden = !isSpawn;
            
            this._goldDisplay.Hidden = !isSpawn && !isVault;
            this._vaultUnlocksLabel.Hidden = !isVault;
            this._vaultUnlocksSprite.Hidden = !isVault;
            
            this._packagesButton.Hidden = isVault || Player.Packages.Length == 0;

            this._bossHealthBarFading = false;
            this._bossHealthBar?.RemoveFromParent();
            this._bossHealthBar = null;
            this._pendingQuest = null;
            // When the packages button is hidden (in the Vault, or with no packages), the
            // customization button moves to -90 into its place; otherwise it sits at -130, left of
            // it.
            if (mapInfo.Name == "Vault"  || Player.Packages.Length == 0)
            {
                this._testButton.Origin = new Vector2(1, 0);
                this._testButton.Position = new Vector3(-90, 10, 0);
            }
            else
            {
                this._testButton.Origin = new Vector2(1, 0);
                this._testButton.Position = new Vector3(-130, 10, 0);
            }
        }

        public override void SetCutsceneMode(bool hidden) {
            // The flag is stored in Player.InCutscene, which CheckHiddenUI reads back immediately.
            Player.InCutscene = hidden;

            CheckHiddenUI();
        }

        /// <summary>
        /// A cutscene hides the top regions outright. The center region and the active slot group
        /// are hidden during a cutscene or when ShowUI is false. Only the active group of eight is
        /// touched, so the inactive group keeps its hidden state. Entering a cutscene also closes
        /// open widgets.
        /// </summary>
        public void CheckHiddenUI() {
            bool hidden = Player.InCutscene;
            this._top2RightRegion.Hidden = hidden;
            this._topLeftRegion.Hidden = hidden;
            this._centerRegion.Hidden = hidden || !this.ShowUI;
            foreach (Slot slot in this._equips) slot.Hidden = hidden || !this.ShowUI;

            if (!ShowingBackpack)
                foreach (Slot slot in this._inventory) slot.Hidden = hidden || !this.ShowUI;
            else
                foreach (Slot slot in this._backpack) slot.Hidden = hidden || !this.ShowUI;

            if (hidden) this.CloseWidgets();
        }

        public override void CloseWidgets() {
            this._desktopInventory.CloseWidgets();
        }

        public override void SetQuest(GameObject quest) {
            if (quest == null) {
                this._questIndicator.RemoveQuest();

                // If the indicator reports an Entity quest, that entity's link to the boss bar is
                // cleared before the bar fades.
                if (this._questIndicator.Quest is Entity entity) entity.BossHealthBar = null;

                this._pendingQuest = null;
                this.FadeOutBossHealthBar();
                return;
            }

            this._questIndicator.SetQuest(quest);

            // Three cases: a shown bar that is not fading is faded out and the quest waits; during
            // a fade, only the waiting quest is replaced; with no bar, the new bar is built at
            // once.
            if (this._bossHealthBar != null && !this._bossHealthBarFading) {
                this._pendingQuest = quest;
                this.FadeOutBossHealthBar();
            } else if (this._bossHealthBarFading)
                this._pendingQuest = quest;
            else
                this.AddNewBar(quest);
        }

        public override BossHealthBar GetBoss() => this._bossHealthBar;

        /// <summary>
        /// The bar is centered on its origin. X = 3 + width × 1.05 / 2 and Y = -35 − height / 2, so
        /// a 200×20 bar lands at (108, -45). It starts hidden and transparent, and
        /// FadeInBossHealthBar reveals it.
        /// </summary>
        private void AddNewBar(GameObject quest) {
            this._bossHealthBar = new BossHealthBar(quest);
            this._bossHealthBar.Origin = new Vector2(0.5f, 0.5f);
            this._bossHealthBar.Position = new Vector3(3 + this._bossHealthBar.Size.X * 1.05f / 2,
                -35 - this._bossHealthBar.Size.Y / 2, 0);
            this._bossHealthBar.Hidden = true;
            this._bossHealthBar.Alpha = 0;
            this._bossHpBarLayer.AddChild(this._bossHealthBar);

            // An Entity quest gets a reference to the bar, which is seeded with the entity's
            // current and maximum health.
            if (quest is Entity ent) {
                ent.BossHealthBar = this._bossHealthBar;
                this._bossHealthBar?.SetValue(ent.MaxHealth, ent.Health);
            }

            this.FadeInBossHealthBar();
        }

        public void FadeInBossHealthBar() {
            this._bossHealthBar.Hidden = false;

            // Named "fade_in" so the action can be addressed by that key.
            this._bossHealthBar.RunAction(NodeAction.Sequence(NodeAction.FadeIn(0.66f, StepModifier.EaseOutCubic, 1)), "fade_in");
        }

        public void FadeOutBossHealthBar() {
            if (this._bossHealthBar == null) return;

            // A bar that is still hidden never appeared, so it is removed without an animation.
            if (this._bossHealthBar.Hidden) {
                this._bossHealthBar.RemoveFromParent();
                return;
            }

            // Captured so the completion callback acts on this bar, even if _bossHealthBar is
            // reassigned during the 0.66 s fade.
            var current_bar = this._bossHealthBar;
            this._bossHealthBarFading = true;
            this._bossHealthBar.RunAction(NodeAction.Sequence(NodeAction.FadeOut(0.66f, StepModifier.EaseOutQuad, 1),
                NodeAction.RunAction(() => {
                    current_bar.Hidden = true;
                    this._bossHealthBarFading = false;

                    // The field is cleared only if it still points at the faded bar, so a newer
                    // bar is not lost.
                    if (this._bossHealthBar == current_bar) this._bossHealthBar = null;

                    // The waiting quest gets its bar only after the old bar has finished fading,
                    // so two bars never overlap.
                    if (this._pendingQuest != null) {
                        this.AddNewBar(this._pendingQuest);

                        this._pendingQuest = null;
                    }
                }), NodeAction.RemoveFromParent()), "fade_out");
        }

        public override void UpdateGuild(string name, int rank, int level) {
            // The guild display is hidden for null, empty or whitespace names, but is still given
            // the values.
            this._guild.Hidden = string.IsNullOrWhiteSpace(name);
            this._guild.UpdateGuild(name, rank, level);
        }

        public override void UpdateLootBoost(double time) {
            // The double is narrowed to float for the display.
            this._lootBoostDisplay.SetTime((float) time);
        }

        public override void ReceivedTradeRequest(string fromPlayer) {
        }

        public override void ReceivedGuildInvite(string fromPlayer, string guild) {
        }

        public override Vector3 GetUIScale(float height) {
            // The same height / 800 rule applied to any height; 600 gives (0.75, 0.75, 0.75).
            var uiScale = height / 800;

            return Vector3.One * uiScale;
        }

        /// <summary>
        /// Only one wheel at a time. It is offset from the screen center by the mouse's distance
        /// from that center: at 1600×900 with the mouse at (900, 300), the offset is (100, -150).
        /// OnClose clears the field so the wheel can open again.
        /// </summary>
        public void ShowEmoteWheel() {
            if (this._wheel != null) return;

            Vector2 middle = this.Scene.Size / 2;
            Vector2 diff = this.Scene.GetMousePosition() - middle;
            this._wheel = new EmoteWheel(this.Scene.Size);
            this._wheel.Position = new Vector3(diff.X, diff.Y, 0);
            this._wheel.Layer = 1000;
            this._wheel.OnClose = () => this._wheel = null;
            this.AddChild(this._wheel);
        }

        public void HideEmoteWheel() {
            this._wheel?.Close();
        }

        public override void SetText(string input) {
        }

        public override void UpdateTimer(DateTime time) {
        }

        public override void UpdateTPS(float tps) {
            // The "n2" format keeps two decimals, so 3.14159 becomes "3.14 TPS". DPS below is
            // truncated to an int first, so 1234.9 shows as "1,234 DPS".
            this._tpsTracker.UpdateText(tps.ToString("n2") + " TPS");
        }

        public override void UpdateDPS(float dps) {
            this._dpsMeter.UpdateText(((int) dps).ToString("n0") + " DPS");
        }

        public override void UpdateHPS(float hps) {
            this._hpRegenTracker.UpdateText(hps.ToString("n2") + " HPS");
        }

        public override void UpdateMPS(float mps) {
            this._mpRegenTracker.UpdateText(mps.ToString("n2") + " MPS");
        }

        public override void UpdateBossDamage(int damage) {
        }

        /// <summary>
        /// Stacks visible tracker icons at multiples of (icon height + 5), using the first icon's
        /// height for all of them. With height 30, the first visible icon goes to -35 and the next
        /// to -70. Hidden icons are skipped without advancing the offset and keep their old
        /// position.
        /// </summary>
        public override void RepositionIconInfos() {
            float height = this._iconInfos[0].ScaledSize.Y;
            int totalOffset = 1;
            for (int i = 0; i < this._iconInfos.Length; i++) {
                float yOffset = -(height + 5) * totalOffset;
                IconInfo info = this._iconInfos[i];
                if (info.Hidden) continue;

                totalOffset++;
                info.Position.Y = yOffset;
            }
        }

        public override void TimerHidden(bool hidden) {
            this._stopwatch.Hidden = hidden;
        }

        public override void DPSTrackerHidden(bool hidden) {
            this._dpsMeter.Hidden = hidden;
        }

        public override void HPSTrackerHidden(bool hidden) {
            this._hpRegenTracker.Hidden = hidden;
        }

        public override void MPSTrackerHidden(bool hidden) {
            this._mpRegenTracker.Hidden = hidden;
        }

        public override void TPSTrackerHidden(bool hidden) {
            this._tpsTracker.Hidden = hidden;
        }

        /// <summary>
        /// Converts world time to a 12-hour label: hour 15 with minute 7 gives "3:07 PM", with
        /// minutes padded to two digits. The label is hidden while the time is negative and is
        /// placed 1.5 server-name widths left of that label.
        /// </summary>
        public void UpdateGameTime() {
            DarzaTime.SecondsToHoursAndMinutes(DarzaWindow.DarzaTime.Time, out float hour, out float minutes);
            string tod = hour > 12 ? "PM" : "AM";
            hour = hour > 12 ? hour - 12 : hour;
            this._gameTime.Hidden = DarzaWindow.DarzaTime.Time < 0;
            this._gameTime.Text = $"{hour}:{minutes:00} {tod}";
            this._gameTime.Position = new Vector3(this._serverName.Position.X - this._serverName.ScaledSize.X * 1.5f,
                this._serverName.Position.Y + (this._serverName.ScaledSize.Y - this._serverName.ScaledSize.Y), 0);
        }

        /// <summary>
        /// An existing key only updates its count and bounces; the name, max and sort are applied
        /// only when the gauge is first created.
        /// </summary>
        public override void SetGauge(string key, string name, byte max, byte count, int sort) {
            InstanceGaugesNode gauge;

            if (this.GaugesManager.ContainsGauge(key)) {
                gauge = this.GaugesManager.GetGauge(key);
                gauge.UpdateCount(count);
                gauge.Bounce();

                return;
            }

            gauge = new InstanceGaugesNode(name, max);
            gauge.Sort = sort;
            this.GaugesManager.TryAddGauge(key, gauge);
            gauge.UpdateCount(count);
            gauge.Bounce();
        }

        public override void RemoveGauge(string key) {
            this.GaugesManager.TryRemoveGauge(key);
        }

        public override void ClearGauges() {
            this.GaugesManager.ClearGauges();
        }
        
        /// <summary>
        /// Removing the running "Fade" action first lets a new fade replace an unfinished one
        /// instead of competing with it. Here the black square's alpha rises to 1, darkening the
        /// screen.
        /// </summary>
        public override void FadeIn(float time) {
            this.BlackScreen.RemoveAction("Fade");

            this.BlackScreen.RunAction(NodeAction.FadeIn(time, StepModifier.EaseOutCubic, 1), "Fade");
        }

        /// <summary>
        /// Lowers the black square's alpha back to 0, revealing the screen.
        /// </summary>
        public override void FadeOut(float time) {
            this.BlackScreen.RemoveAction("Fade");

            this.BlackScreen.RunAction(NodeAction.FadeOut(time, StepModifier.EaseOutQuad, 1), "Fade");
        }

        /// <summary>
        /// Darkens the screen and then reveals it; each half takes the given time, so the whole
        /// sequence lasts twice that.
        /// </summary>
        public override void FadeInOut(float time) {
            this.BlackScreen.RemoveAction("Fade");

            this.BlackScreen.RunAction(NodeAction.Sequence(NodeAction.FadeIn(time, StepModifier.EaseOutQuad, 1),
                NodeAction.FadeOut(time, StepModifier.EaseOutQuad, 1)), "Fade");
        }
    }
}
