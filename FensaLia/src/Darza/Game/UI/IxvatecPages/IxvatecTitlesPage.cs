/*
 * Builds a screen for picking the player's displayed title. When the page is added to a scene, it
 * creates a heading, an unlocked-count node, filter buttons, an info button, a character tooltip
 * and a chat preview showing the current title, a title slot, a scrollable grid of title items and
 * a gold display. Clicking an unlocked item sends GmSetTitle to the server. When the server
 * confirms with an acknowledgment, the title slot's OnTitleSelected updates the slot and rebuilds
 * the tooltip and chat preview for the new title. Choosing a filter clears the grid and refills it
 * from game data, then wires the click callback onto the new nodes again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.IxvatecPages.Titles;
using FensaLia.Darza.Game.UI.Menus.Emotes;
using FensaLia.Darza.Game.UI.Menus.Titles;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using JalbeVia.Structures;
using WelleMex.Packets;
using WelleMex.Packets.Game;
using WelleMex.Packets.Game.Client;
using WelleMex.Packets.Game.GameServer;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Game.Objects;

namespace FensaLia.Darza.Game.UI.IxvatecPages
{
    public class IxvatecTitlesPage : Node
    {
        /// <summary>
        /// Holds the item nodes currently in the scroll page. FilterSelected uses it to remove them
        /// before rebuilding, and SetShopItemCallback uses it to assign click handlers.
        /// </summary>
        List<TitleItemNode> _titleItems = new List<TitleItemNode>();
        /// <summary>
        /// Parent for the overlay widgets (info button, unlocked count, filters, chat preview). It
        /// is set to layer 1000 so the page's layer sort draws it after the two draw-only layers.
        /// </summary>
        private GameObjectLayer _gol;
        public Action OnClick;
        private Scene _scene;
        private LabelNode _title;
        private LabelNode _unlockedInfo;
        private ItemObject _sprite;
        private DesktopCharacterTooltip _tooltip;
        private TitleSlot _titleSlot;
        private ScrollPage _scrollPage;
        private ChatPreview _chatPreview;
        private TitlesUnlockedNode _titlesUnlocked;
        private FiltersNode _filters;
        /// <summary>
        /// Draw-only layers where each TitleItemNode registers its sprite (here) and its labels
        /// (_textLayer) through AddDrawOnly. FilterSelected must clear these entries as well as
        /// removing the nodes.
        /// </summary>
        private GameObjectLayer _spriteLayer;
        private GameObjectLayer _textLayer;
        private CurrenciesNode _currenciesNode;

        public IxvatecTitlesPage(Vector2 size)
        {
            Size = size;
            _gol = new GameObjectLayer();
            _gol.Size = size;
            _gol.Layer = 1000;
            AddChild(_gol);
            _spriteLayer = new GameObjectLayer();
            _spriteLayer.Size = size;
            AddChild(_spriteLayer);
            _textLayer = new GameObjectLayer();
            _textLayer.Size = size;
            AddChild(_textLayer);
            // Children are drawn in Layer order, so _gol at 1000 comes after _spriteLayer and
            // _textLayer, whose layer is left unchanged.
            SortFunction = SortFunction.Layer;
        }

        /// <summary>
        /// The order of the setup calls matters. SetupTitle must come before SetupInfoButton
        /// because the button is placed from the title's width. SetupCharacterTooltip must come
        /// before SetupFakeChat because the preview is placed under the tooltip's size.
        /// </summary>
        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            _scene = scene;
            SetupTitle(Size);
            SetupTitlesUnlocked(Size);
            SetupFilters(Size);
            SetupInfoButton(Size);
            SetupCharacterTooltip(Size, World.Shared.Player.Title);
            SetupFakeChat(Size, World.Shared.Player.Title);
            SetupTitleSlot(Size);
            SetupScrollPage(Size);
            SetupCurrencies(Size);

            // Paired with RemoveHandler in OnRemoveFromScene so acknowledgments stop reaching a
            // page that has left the scene.
            Client.AddHandler(GmPacketType.GmSetTitleAck, HandleAck);
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            // The tooltip was added to the scene's TooltipLayer rather than to this page, so it is
            // not removed with the page and has to be detached here.
            _scene.TooltipLayer.RemoveChild(_tooltip);
            Client.RemoveHandler(GmPacketType.GmSetTitleAck, HandleAck);
        }

        /// <summary>
        /// Runs when a GmSetTitleAck arrives and moves the work onto the main thread through
        /// World.Shared. A failed acknowledgment changes nothing. A successful one forwards the
        /// acknowledged title type to the slot's OnTitleSelected, which rebuilds the previews.
        /// </summary>
        private bool HandleAck(GmPacket packet)
        {
            GmSetTitleAck ack = (GmSetTitleAck)packet;
            World.Shared?.RunOnMainThread(w =>
            {
                if (!ack.Success)
                    return;
                // Scene is null if the page was removed between the packet arriving and the queued
                // work running, so the widgets are left alone.
                if (Scene == null)
                    return;
                _titleSlot.OnTitleSelected?.Invoke(ack.TitleType);
            });

            return false;
        }

        private void SetupCurrencies(Vector2 size)
        {
            // The display height is 5% of the page height (an 800-high page gives 40). Origin
            // (0.5, 1) with anchor (0.5, 0.925) centres it horizontally at 92.5% of the height.
            _currenciesNode = new CurrenciesNode(size.Y * 0.05f, _gol, Currency.Gold);
            _currenciesNode.Origin = new Vector2(0.5f, 1f);
            _currenciesNode.ParentAnchor = new Vector2(0.5f, 0.925f);
            AddChild(_currenciesNode);
        }

        private void SetupTitle(Vector2 size)
        {
            _title = new LabelNode();
            _title.Font = GameFont.Jaunt;
            // The font height is 8% of the page height. The title, unlocked count, filters and
            // info button all share anchor (0.02, 0.975) and origin (0, 1); only their offsets
            // keep them apart.
            _title.ScaleTo(size.Y * 0.08f);
            _title.ParentAnchor = new Vector2(0.02f, 0.975f);
            _title.Origin = new Vector2(0f, 1f);
            _title.Position = new Vector3(0, 0, 0);
            _title.Alignment = Alignment.Left;
            _title.Text = "Titles";
            _title.SampleState = SampleStates.Point;
            AddChild(_title);
        }

        private void SetupInfoButton(Vector2 size)
        {
            InfoButton btn = new InfoButton(new DesktopTitlesObject());
            btn.ParentAnchor = new Vector2(0.02f, 0.975f);
            btn.Origin = new Vector2(0f, 1f);
            // The X offset equals the title's scaled width, which puts the button just after the
            // title text; Y moves 4 title-scale units downward from the shared anchor.
            btn.Position = new Vector3(_title.ScaledSize.X, -4 * _title.Scale.X, 0f);
            btn.Size = new Vector2(size.Y * 0.05f);
            _gol.AddChild(btn);
        }
        private void SetupTitlesUnlocked(Vector2 size)
        {
            // With no player, _titlesUnlocked stays null.
            if (World.Shared.Player == null)
                return;
            _titlesUnlocked = new TitlesUnlockedNode();
            _titlesUnlocked.Origin = new Vector2(0f, 1f);
            _titlesUnlocked.ParentAnchor = new Vector2(0.02f, 0.975f);
            _gol.AddChild(_titlesUnlocked);
        }

        private void SetupFilters(Vector2 size)
        {
            List<FilterData> filters = GameData.Shared.TitleItemFilters.Values.ToList();
            // Filters are ordered by ascending Position from game data, and the buttons appear in
            // that order.
            filters.Sort((a, b) =>
            {
                return a.Position.CompareTo(b.Position);
            });
                
            _filters = new FiltersNode(12, "Junior Wiki World", filters);
            _filters.Origin = new Vector2(0f, 1f);
            _filters.ParentAnchor = new Vector2(0.02f, 0.975f);
            // Selecting a filter calls FilterSelected with that filter's string; "All" takes a
            // separate branch.
            _filters.SetOnFilterSelected(FilterSelected);
            _gol.AddChild(_filters);
        }

        private void SetupFakeChat(Vector2 size, short titleType)
        {
            // Also runs on every title change, so the previous preview is detached before a new
            // one is built.
            _chatPreview?.RemoveFromParent();
            _chatPreview = new ChatPreview(size, titleType);
            _chatPreview.ParentAnchor = new Vector2(0, 0.75f);
            _chatPreview.Origin = new Vector2(0f, 1f);
            // X matches the tooltip's 6% inset. Y puts the preview below the tooltip by the
            // tooltip's scaled window height plus a 12-unit gap at tooltip scale. For a window
            // height of 100 at scale 2 that gives -200 - 24 = -224.
            _chatPreview.Position = new Vector3(size.X * 0.06f, -_tooltip.GetWindowScaledSize().Y * _tooltip.Scale.Y - _tooltip.Scale.Y * 12, 0f);
            _gol.AddChild(_chatPreview);
        }

        private void SetupCharacterTooltip(Vector2 size, short titleType)
        {
            GameScene gs = _scene as GameScene;
            if (gs == null)
                return;
            // The scale follows the scene's scaled height against 800, doubled: a scaled height of
            // 1200 gives 1.5 × 2 = 3.
            Vector3 scale = new Vector3(gs.ScaledSize.Y / 800) * 2;
            _tooltip?.RemoveFromParent();
            // Built for the player with the given title type, so the tooltip previews that title
            // rather than the one currently equipped.
            _tooltip = new DesktopCharacterTooltip(World.Shared.Player, false, titleType);
            _tooltip.Layer = 1000;
            _tooltip.Origin = new Vector2(0f, 1f);
            _tooltip.ParentAnchor = new Vector2(0f, 0.75f);
            _tooltip.IgnoreMouse = true;
            _tooltip.Position = new Vector3(size.X * 0.06f, 0f, 0f);
            _tooltip.Open();
            _tooltip.Scale = scale;
            _tooltip.RemoveLeftClickText();
            _scene.TooltipLayer.AddChild(_tooltip);
        }

        private void SetupTitleSlot(Vector2 size)
        {
            _titleSlot = new TitleSlot(_gol);
            _titleSlot.ParentAnchor = new Vector2(0.7f, 0.86f);
            _titleSlot.Origin = new Vector2(0.5f, 0.5f);
            _titleSlot.Position = new Vector3(0f, 0f, 0f);
            // Invoked from HandleAck once the server accepts a title. It rebuilds the tooltip and
            // then the chat preview, in that order, because the preview reads the new tooltip's
            // size. It passes Scene.Size rather than the size given to this method.
            _titleSlot.OnTitleSelected = (titleType) =>
            {
                _titleSlot.SetTitle(titleType);
                SetupCharacterTooltip(Scene.Size, titleType);
                SetupFakeChat(Scene.Size, titleType);
            };
            AddChild(_titleSlot);
        }
        
        private void SetupScrollPage(Vector2 size)
        {
            // The grid takes 60% of the width and 78% of the height, with its (1, 0) corner pinned
            // to the page's (1, 0) corner.
            _scrollPage = new ScrollPage(new Vector2(size.X * 0.6f, size.Y * 0.78f));
            _scrollPage.ParentAnchor = new Vector2(1f, 0f);
            _scrollPage.Origin = new Vector2(1f, 0f);
            _scrollPage.Columns = 4;
            _scrollPage.MobileColumns = 4;
            _scrollPage.XOffset = 0.25f;
            _scrollPage.ElementYSize = 0.333f;
            _scrollPage.XOffsetMobile = 0.25f;
            _scrollPage.ElementYSizeMobile = 0.333f;
            AddChild(_scrollPage);
            
            // Only items that give a title are listed. OrderByDescending on the unlocked check
            // puts unlocked titles first, then TitleType ascending: with title 5 unlocked and
            // titles 3, 5, 7 present, the order is 5, 3, 7.
            ItemData[] items = GameData.Shared.Items.Values
                    .Where(data => data.GivesTitle)
                    .OrderByDescending(t => FensaLia.Darza.Game.Objects.Entities.Player.UnlockedTitles.Contains(t.TitleType))
                    .ThenBy(t => t.TitleType)
                    .ToArray();
            foreach (ItemData item in items)
            {
                // Items flagged Admin are skipped unless the player's Rank is at least 2.
                if (item.Admin && World.Shared.Player.Rank < 2)
                    continue;
                // Each cell's sprite height is 10% of the page height. The sprite draws through
                // _spriteLayer and the labels through _textLayer.
                TitleItemNode titleItemNode = new TitleItemNode(item.Type, size.Y * 0.1f, _textLayer, _spriteLayer);
                _scrollPage.AddChild(titleItemNode);
                _titleItems.Add(titleItemNode);
            }

            // The callback is assigned after the loop because SetShopItemCallback only reaches
            // nodes already in _titleItems.
            SetShopItemCallback(OnShopItemClick);
        }

        /// <summary>
        /// Rebuilds the grid for a filter. It resets the scroll page, detaches the old nodes,
        /// clears their draw-only entries and empties the list, then refills it with the same sort
        /// and Admin rule as SetupScrollPage. "All" reads every item; any other string is used as a
        /// key into TitleItemsByFilter.
        /// </summary>
        public void FilterSelected(string filter)
        {
            _scrollPage.Reset();
            
            foreach (TitleItemNode titleItemNode in _titleItems)
            {
                titleItemNode.RemoveFromParent();
            }
            // The previous nodes' sprites and labels were registered separately with these layers,
            // so they are cleared here as well as being detached from the scroll page.
            _spriteLayer.RemoveAllDrawOnlyChildren();
            _textLayer.RemoveAllDrawOnlyChildren();
            _titleItems.Clear();
            if (filter == "All")
            {
                ItemData[] items = GameData.Shared.Items.Values
                    .Where(data => data.GivesTitle)
                    .OrderByDescending(t => FensaLia.Darza.Game.Objects.Entities.Player.UnlockedTitles.Contains(t.TitleType))
                    .ThenBy(t => t.TitleType)
                    .ToArray();
                foreach (ItemData item in items)
                {
                    if (item.Admin && World.Shared.Player.Rank < 2)
                        continue;
                    // Uses the page's Size property for the cell height, matching the size passed
                    // into SetupScrollPage.
                    TitleItemNode titleItemNode = new TitleItemNode(item.Type, Size.Y * 0.1f, _textLayer, _spriteLayer);
                    _scrollPage.AddChild(titleItemNode);
                    _titleItems.Add(titleItemNode);
                }
            }
            else
            {
                ItemData[] items = GameData.Shared.TitleItemsByFilter[filter]
                    .Where(data => data.GivesTitle)
                    .OrderByDescending(t => FensaLia.Darza.Game.Objects.Entities.Player.UnlockedTitles.Contains(t.TitleType))
                    .ThenBy(t => t.TitleType)
                    .ToArray();
                foreach (ItemData item in items)
                {
                    if (item.Admin && World.Shared.Player.Rank < 2)
                        continue;
                    TitleItemNode titleItemNode = new TitleItemNode(item.Type, Size.Y * 0.1f, _textLayer, _spriteLayer);
                    _scrollPage.AddChild(titleItemNode);
                    _titleItems.Add(titleItemNode);
                }
            }
            // The nodes are new, so they need the click callback again.
            SetShopItemCallback(OnShopItemClick);
        }

        /// <summary>
        /// Recomputes scale and position every frame from the game UI's scale for the current scene
        /// height. _titlesUnlocked sits 80% of the title's scaled height below the shared anchor,
        /// and _filters sits 1.4× the unlocked node's scaled height below that. A title 50 units
        /// tall gives Y = -40 for the unlocked node.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            GameScene gs = Scene as GameScene;
            if (gs == null)
                return;
            _titleSlot.Scale = gs.GameUI.GetUIScale(Scene.Size.Y) * 1.25f;
            _titlesUnlocked.Position = new Vector3(-_title.ScaledSize.X * 0.025f, -_title.ScaledSize.Y * 0.8f, 0f);
            _titlesUnlocked.Scale = gs.GameUI.GetUIScale(Scene.Size.Y) * 2;
            _filters.Position = new Vector3(0, _titlesUnlocked.Position.Y - (_titlesUnlocked.ScaledSize.Y * 1.4f), 0f);
            _filters.Scale = gs.GameUI.GetUIScale(Scene.Size.Y) * 2;
        }

        /// <summary>
        /// Sends a request only when the clicked title differs from the equipped one. The slot and
        /// previews change only after HandleAck receives a successful acknowledgment.
        /// </summary>
        private void OnShopItemClick(short titleType)
        {
            if (World.Shared.Player.Title != titleType)
            {
                Client.SendPacket(new GmSetTitle { TitleType = titleType });
            }
        }

        /// <summary>
        /// Assigns the same callback to every node currently in _titleItems; nodes created later
        /// need another call.
        /// </summary>
        public void SetShopItemCallback(Action<short> callback)
        {
            foreach (TitleItemNode titleitemNode in _titleItems)
            {
                titleitemNode.OnMouseClick = callback;
            }
        }
    }
}
