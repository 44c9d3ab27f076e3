/*
 * Builds the emote screen: a title, info button, unlocked count, filter list, equip slots,
 * currencies and a scrolling grid of EmoteShopItem tiles. Picking a filter removes the old tiles
 * and rebuilds them from game data, owned emotes first, skipping admin emotes for players below
 * rank 2. Equipping takes two steps: a slot tap sets _currentEmoteSlotSelected, and then a tap on
 * an owned tile sends that emote to the slot and clears the selection. While a slot is selected,
 * SelectingEmote is true and the tiles hold back their tooltips. An UpdateEmotes handler is
 * registered when the menu enters a scene and removed when it leaves, and it refreshes ownership
 * on the main thread.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Game.UI.IxvatecPages.Titles;
using JalbeVia.Data.Items;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia;
using FensaLia.Darza.Networking;
using JalbeVia.Structures;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using JalbeVia.Networking;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Microsoft.Xna.Framework.Graphics;

namespace FensaLia.Darza.Game.UI.Menus.Emotes;

public class EmotesMenu : Node
{
    private LabelNode _title;
    private GameObjectLayer _labelsGol;
    public Action OnClick;
    private List<EmoteShopItem> _emoteShopItems = new List<EmoteShopItem>();
    private GameObjectLayer _shopItemGol;
    private EmotesUnlockedNode? _emotesUnlocked;
    private FiltersNode? _filters;
    private LabelNode _close;
    private readonly ScrollPage _scrollPage;

    /// <summary>
    /// Read by each EmoteShopItem to suppress tooltips while a slot waits for an emote.
    /// </summary>
    public bool SelectingEmote => _currentEmoteSlotSelected != -1;

    private EquipEmotes _equipEmotes;

    private GameScene _gs => (GameScene)Scene;

    /// <summary>
    /// 0-based index of the slot waiting for an emote, or -1 when none is.
    /// </summary>
    private int _currentEmoteSlotSelected = -1;
    private CurrenciesNode _currenciesNode;

    public EmotesMenu(Vector2 size)
    {
        Size = size;
        Color = Microsoft.Xna.Framework.Color.Black * 0.7f;
        _labelsGol = new GameObjectLayer();
        _labelsGol.Origin = new Vector2(0, 1);
        _labelsGol.ParentAnchor = new Vector2(0, 1);
        _labelsGol.Size = size;
        _labelsGol.Touchable = true;
        AddChild(_labelsGol);

        // Covers the lower 70% of the menu; _shopItemGol below gets the same area so the drawn
        // tiles match the scroll layout.
        _scrollPage = new ScrollPage(new Vector2(size.X, size.Y * 0.7f));
        _scrollPage.ParentAnchor = new Vector2(0, 0.7f);
        _scrollPage.Origin = new Vector2(0, 1f);
        _scrollPage.Columns = 7;
        _scrollPage.MobileColumns = 4;
        _scrollPage.XOffset = 0.12f;
        _scrollPage.ElementYSize = 0.258f;
        _scrollPage.XOffsetMobile = 0.12f;
        _scrollPage.ElementYSizeMobile = 0.258f;
        _scrollPage.ContentHeightMultiplier = GameUI.GetUiScale(size.Y).X * 2.5f;

        AddChild(_scrollPage);

        _shopItemGol = new GameObjectLayer();
        _shopItemGol.ParentAnchor = new Vector2(0, 0.7f);
        _shopItemGol.Origin = new Vector2(0, 1);
        _shopItemGol.Size = new Vector2(size.X, size.Y * 0.7f);
        AddChild(_shopItemGol);
    }

    protected override void OnAddToScene(Scene scene)
    {
        base.OnAddToScene(scene);
        // The title is set up first because SetupInfoButton places itself using the title's scaled
        // width.
        SetupTitle(scene as GameScene);
        SetupEmotesUnlocked(scene as GameScene);
        SetupFilters(scene as GameScene);
        SetupEquipEmotes(Scene as GameScene);

        SetupInfoButton(Size);
        SetupCurrencies(Size);

        // Builds the first set of tiles only after the equip slots exist, so clicks on tiles can
        // be sent to a slot.
        Initialize();

        Client.AddHandler(
          WelleMex.Packets.GmPacketType.UpdateEmotes,
          UpdateEmotes
        );
    }

    private void SetupCurrencies(Vector2 size)
    {
        // Uses _shopItemGol, which the constructor must already have created.
        _currenciesNode = new CurrenciesNode(size.Y * 0.05f, _shopItemGol, new Currency[1]);
        _currenciesNode.Origin = new Vector2(0.5f, 1);
        _currenciesNode.ParentAnchor = new Vector2(0.5f, 0.925f);
        AddChild(_currenciesNode);
    }

    protected override void OnRemoveFromScene(Scene scene)
    {
        base.OnRemoveFromScene(scene);

        Client.RemoveHandler(
          WelleMex.Packets.GmPacketType.UpdateEmotes,
          UpdateEmotes
        );
    }

    private bool UpdateEmotes(GmPacket packet)
    {
        var emotesPacket = (GmUpdateEmotes)packet;

        // Ownership is changed on the main thread because node state is touched there.
        DarzaWindow.RunOnMainThread(
          delegate ()
          {
              // A set makes each tile's lookup constant-time; any tile whose type is missing from
              // the packet becomes unowned.
              HashSet<short> emoteSet = new(emotesPacket.Emotes);
              foreach (EmoteShopItem emoteShopItem in _emoteShopItems)
              {
                  var owned = emoteSet.Contains(emoteShopItem.Type);

                  emoteShopItem.SetOwned(owned);
              }
          }
        );

        return false;
    }

    public void Initialize()
    {
        FilterSelected("All");
    }

    private void SetupEquipEmotes(GameScene ?scene)
    {
        _equipEmotes = new EquipEmotes();
        _equipEmotes.ParentAnchor = new(0.5f, 0.85f);
        _equipEmotes.Origin = new(0.5f, 1f);
        _equipEmotes.SetOnEmoteSlotSelected(EmoteSlotSelected);
        AddChild(_equipEmotes);
    }

    private void EmoteSlotSelected (int slotIndex)
    {
        // Same slot again toggles off, e.g. current 2 and tap 2 gives -1; a -1 while nothing is
        // selected is ignored.
        if (_currentEmoteSlotSelected == slotIndex)
        {
            if (slotIndex == -1) return;
            _equipEmotes.EmoteSlots[_currentEmoteSlotSelected].UnSelect();
            _currentEmoteSlotSelected = -1;
            return;
        }
        // Switching slots, e.g. from 2 to 5, first unselects slot 2 so only one slot looks chosen.
        if (_currentEmoteSlotSelected != -1)
        {
            _equipEmotes.EmoteSlots[_currentEmoteSlotSelected].UnSelect();
            _currentEmoteSlotSelected = -1;
        }
        _currentEmoteSlotSelected = slotIndex;
    }

    private void SetupTitle(GameScene scene)
    {
        _title = new LabelNode();
        _title.Font = GameFont.Jaunt;
        _title.ScaleTo(scene.Size.Y * 0.08f);
        _title.Origin = new Vector2(0, 1);
        _title.ParentAnchor = new Vector2(0.02f, 0.975f);
        _title.Alignment = Alignment.Left;
        _title.Text = "Emotes";
        _title.SampleState = SampleStates.Point;
        _title.ForceGameObjectDraw = true;
        _labelsGol.AddChild(_title);
    }

    private void SetupInfoButton(Vector2 size)
    {
        // Placed to the right of the title, so _title must already be set up and scaled.
        InfoButton infoButton = new InfoButton(new DesktopEmotesPageObject());
        infoButton.ParentAnchor = new Vector2(0.02f, 0.975f);
        infoButton.Origin = new Vector2(0, 1);
        infoButton.Position = new Vector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0);
        infoButton.Size = new Vector2(size.Y * 0.05f);
        _labelsGol.AddChild(infoButton);
    }

    private void SetupEmotesUnlocked(GameScene scene)
    {
        // No player means no unlocked-count node; LateUpdate and filter placement check for this.
        if (World.Shared.Player == null) return;
        _emotesUnlocked = new EmotesUnlockedNode();
        _emotesUnlocked.Origin = new Vector2(0, 1);
        _emotesUnlocked.ParentAnchor = new Vector2(0.02f, 0.975f);
        _labelsGol.AddChild(_emotesUnlocked);
    }

    private void SetupFilters(GameScene scene)
    {
        List<FilterData> filters = GameData.Shared.EmoteFilters.Values.ToList();
        // Filters are shown in ascending Position order from the game data.
        filters.Sort(delegate (FilterData a, FilterData b)
        {
            return a.Position.CompareTo(b.Position);
        });

        _filters = new FiltersNode(12f, "Junior Wiki World", filters);
        _filters.Origin = new Vector2(0, 1);
        _filters.ParentAnchor = new Vector2(0.02f, 0.975f);
        _filters.SetOnFilterSelected(FilterSelected);
        _labelsGol.AddChild(_filters);
    }

    public override void LateUpdate(ClientTime time)
    {
        base.LateUpdate(time);

        // SetupEmotesUnlocked leaves _emotesUnlocked null when there is no player, so it is only
        // positioned when it exists.
        if (_emotesUnlocked != null)
        {
            _emotesUnlocked.Position = new Vector3(-_title.ScaledSize.X * 0.025f, -_title.ScaledSize.Y * 0.80f, 0f);
            _emotesUnlocked.Scale = _gs.GameUI.GetUIScale(Scene.Size.Y) * 2f;
        }


        // Filters sit below the unlocked count with a gap of 1.4 times its height, or 0.8 title
        // heights under the title when that node is absent.
        _filters.Position = new Vector3(0f, _emotesUnlocked == null ? -_title.ScaledSize.Y * 0.80f : _emotesUnlocked.Position.Y - (_emotesUnlocked.ScaledSize.Y * 1.4f), 0f);
        _filters.Scale = _gs.GameUI.GetUIScale(Scene.Size.Y) * 2f;

        // Scales are recomputed every frame from the scene height, so a resize is picked up
        // without rebuilding.
        _equipEmotes.Scale = _gs.GameUI.GetUIScale(Scene.Size.Y) * 1.25f;

        foreach (var item in _emoteShopItems)
        {
            item.Scale = _gs.GameUI.GetUIScale(Scene.Size.Y) * 5;
        }
    }

    public void FilterSelected(string filter)
    {
        // Old tiles are detached and forgotten before new ones are built, so each filter change
        // starts from an empty grid.
        _scrollPage.Reset();

        foreach (EmoteShopItem item in _emoteShopItems)
        {
            item.RemoveFromParent();
        }

        _emoteShopItems.Clear();

        if (filter == "All")
        {
            // Ordering by a bool descending puts unlocked emotes first, then sorts by ascending
            // Type, e.g. unlocked 7, 3 and locked 1 come out as 3, 7, 1.
            foreach (ItemData item in GameData.Shared.Emotes.Values.ToList().OrderByDescending(e => Player.UnlockedEmotes.Contains(e.Type)).ThenBy(e => e.Type))
            {
                if (item.Admin)
                {
                    if (World.Shared.Player.Rank < 2)
                        continue;
                }

                var isOwned = Player.UnlockedEmotes.Contains(item.Type);
                var emoteShopItem = new EmoteShopItem(item.Type, isOwned, _labelsGol, _shopItemGol);
                emoteShopItem.Menu = this;
                // Each tile is parented to the scroll page for layout and added to _shopItemGol
                // only for drawing.
                _scrollPage.AddChild(emoteShopItem);
                _shopItemGol.AddDrawOnly(emoteShopItem);
                _emoteShopItems.Add(emoteShopItem);
            }
        }
        else
        {
            var emotesByFilter = GameData.Shared.EmotesByFilter[filter].ToList();
            emotesByFilter.Sort(delegate (ItemData a, ItemData b)
            {
                // Comparing b before a puts unlocked emotes first; unlike the All branch there is
                // no second sort key.
                return Player.UnlockedEmotes.Contains(b.Type).CompareTo(Player.UnlockedEmotes.Contains(a.Type));
            });

            foreach (ItemData item in emotesByFilter)
            {
                if (item.Admin)
                {
                    if (World.Shared.Player.Rank < 2)
                        continue;
                }

                var isOwned = Player.UnlockedEmotes.Contains(item.Type);
                var emoteShopItem = new EmoteShopItem(item.Type, isOwned, _labelsGol, _shopItemGol);
                emoteShopItem.Menu = this;
                _scrollPage.AddChild(emoteShopItem);
                _shopItemGol.AddDrawOnly(emoteShopItem);
                _emoteShopItems.Add(emoteShopItem);
            }
        }

        _scrollPage.IncreaseOptionCountUntilNewLine();
        _scrollPage.SkipAndGrow(4);
        // The tiles are new on every rebuild, so the click callback is set on them again each
        // time.
        SetShopItemCallback(OnShopItemClick);
    }

    private void OnShopItemClick(short emoteType)
    {
        // Taps on owned tiles do nothing unless a slot is waiting; after equipping, the selection
        // is cleared.
        if (_currentEmoteSlotSelected == -1) return;
        _equipEmotes.SetType(_currentEmoteSlotSelected, emoteType);
        _currentEmoteSlotSelected = -1;
    }

    public void SetShopItemCallback(Action <short> callback)
    {
        foreach (EmoteShopItem emoteShopItem in _emoteShopItems)
        {
            emoteShopItem.OnMouseClick = callback;
        }
    }
}
