/*
 * Shows, in a scrolling grid, the reward items for the essences the player has equipped. It
 * returns to the previous menu page when the server answers an essence exchange. Children are
 * ordered by Layer, with the icon and text layers given the values 1000 and 10001. Layout is built
 * when the page joins a scene. The response handler is registered at that point and removed when
 * the page leaves, so responses are handled only while it is in a scene. The equip slots are
 * disabled on this page, though their select callback is still set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Data.Items;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Darza.Networking;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using WelleMex.Packets;
using WelleMex.Packets.Game.GameServer;

namespace FensaLia.Darza.Game.UI.IxvatecPages;

public class IxvatecEssenceExchangePage : Node
{
    /// <summary>
    /// Must be set by the owner before an exchange response arrives, since the response handler
    /// calls GoBackPage on it.
    /// </summary>
    public EssencesMenu Menu;
    public Action OnClick;
    private readonly GameObjectLayer _gol;
    private readonly List<Essences.EssenceWithItem> _essenceNodes = new();
    private Scene _scene;
    private LabelNode _title, _unlockedInfo;
    private ItemObject _sprite;
    private ScrollPage _scrollPage;
    private GameObjectLayer _iconLayer;
    private GameObjectLayer _textLayer;
    private Menus.Essences.EquipEssencesNode _equipEssencesNode;
    /// <summary>
    /// Index of the equip slot waiting for an essence, or -1 when none is selected.
    /// </summary>
    private int _currentEmoteSlotSelected = -1;
    public IxvatecEssenceExchangePage(Vector2 size)
    {
        Size = size;
        // Children are drawn by their Layer value rather than by add order, which places the text
        // layer (10001) and icon layer (1000) relative to each other.
        SortFunction = SortFunction.Layer;
        _gol = new GameObjectLayer();
        _gol.SortFunction = SortFunction.AddOrder;
        _gol.Size = size;
        AddChild(_gol);
        
        _iconLayer = new GameObjectLayer();
        _iconLayer.SortFunction = SortFunction.AddOrder;
        _iconLayer.Size = size;
        _iconLayer.Layer = 1000;
        AddChild(_iconLayer);

        _textLayer = new GameObjectLayer();
        _textLayer.SortFunction = SortFunction.AddOrder;
        _textLayer.Size = size;
        _textLayer.Layer = 10001;
        AddChild(_textLayer);
    }
    
    protected override void OnAddToScene(Scene scene)
    {
        base.OnAddToScene(scene);
        _scene = scene;
        SetupTitle(Size);
        SetupInfoButton(Size);
        SetupEquipSlots(Size);
        SetupScroll(Size);
        
        // Paired with the removal in OnRemoveFromScene so a page that has left the scene no longer
        // reacts to exchange responses.
        Client.AddHandler(GmPacketType.GmExchangeEssenceResp, OnExchangeEssenceResp);
    }
    
    protected override void OnRemoveFromScene(Scene scene)
    {
        base.OnRemoveFromScene(scene);
        Client.RemoveHandler(GmPacketType.GmExchangeEssenceResp, OnExchangeEssenceResp);
    }

    /// <summary>
    /// The menu change is passed to World.Shared.RunOnMainThread, so GoBackPage runs on the main
    /// thread rather than inside the packet handler's own call.
    /// </summary>
    private bool OnExchangeEssenceResp(WelleMex.Packets.Game.GmPacket packet)
    {
        var resp = (GmExchangeEssenceResp) packet;
        World.Shared.RunOnMainThread((w) => 
        {
            Menu.GoBackPage();
        });
        
        return false;
    }

    private void SetupTitle(Vector2 size)
    {
        _title = new LabelNode();
        _title.Font = GameFont.Jaunt;
        _title.ScaleTo(size.Y * 0.08f);
        _title.ParentAnchor = new Vector2(0.02f, 0.975f);
        _title.Origin = new Vector2(0f, 1f);
        _title.Position = new Vector3(0, 0, 0);
        _title.Alignment = Alignment.Left;
        _title.Text = "Essence Exchange";
        _title.SampleState = SampleStates.Point;
        AddChild(_title);
    }
    
    private void SetupInfoButton(Vector2 size)
    {
        var infoButton = new InfoButton(new DesktopEssencesExchangePageObject());
        infoButton.ParentAnchor = new Vector2(0.02f, 0.975f);
        infoButton.Origin = new Vector2(0f, 1f);
        infoButton.Position = new Vector3(_title.ScaledSize.X, -4f * _title.Scale.X, 0);
        infoButton.Size = new Vector2(size.Y * 0.05f);
        _gol.AddChild(infoButton);
    }
    
    private void SetupEquipSlots(Vector2 size)
    {
        _equipEssencesNode = new Menus.Essences.EquipEssencesNode(size);
        _equipEssencesNode.ParentAnchor = new Vector2(0.5f, 0.85f);
        _equipEssencesNode.Origin = new Vector2(0.5f, 1f);
        _equipEssencesNode.SetOnEssenceSelect(EssenceSlotSelected);
        // Disabled right after the select callback is set; the callback remains wired to
        // EssenceSlotSelected.
        _equipEssencesNode.Disable();
        AddChild(_equipEssencesNode);
    }

    private void SetupScroll(Vector2 size)
    {
        _scrollPage = new ScrollPage(new Vector2(size.X, size.Y * 0.7f));
        _scrollPage.ParentAnchor = new Vector2(0, 0.7f);
        _scrollPage.Origin = new Vector2(0f, 1);
        _scrollPage.Columns = 6;
        _scrollPage.MobileColumns = 6;
        _scrollPage.XOffset = 0.15f;
        _scrollPage.ElementYSize = 0.85f / 2f;
        _scrollPage.XOffsetMobile = 0.15f;
        _scrollPage.ElementYSizeMobile = 0.85f / 2f;
        AddChild(_scrollPage);

        Repopulate();
    }

    /// <summary>
    /// -1 rebuilds the list first. Reselecting the current slot unselects it and sets -1. Choosing
    /// a different slot unselects the previous one before storing the new index. Unlike the collect
    /// page, node touchability is never changed here.
    /// </summary>
    private void EssenceSlotSelected(int slotIndex)
    {
        if (slotIndex == -1)
        {
            Repopulate();
        }

        if (_currentEmoteSlotSelected == slotIndex)
        {
            if (slotIndex == -1)
            {
                return;
            }
            _equipEssencesNode.Slots[_currentEmoteSlotSelected].UnSelect();
            _currentEmoteSlotSelected = -1;
            return;
        }

        if (_currentEmoteSlotSelected != -1)
        {
            _equipEssencesNode.Slots[_currentEmoteSlotSelected].UnSelect();
            _currentEmoteSlotSelected = -1;
        }

        _currentEmoteSlotSelected = slotIndex;
    }

    /// <summary>
    /// Ignored with no slot selected; otherwise writes the essence into the selected slot, clears
    /// the selection and rebuilds the reward list.
    /// </summary>
    private void OnShopItemClick(EssenceType essenceType)
    {
        if (_currentEmoteSlotSelected == -1)
        {
            return;
        }
        _equipEssencesNode.SetEssence(_currentEmoteSlotSelected, essenceType);
        _currentEmoteSlotSelected = -1;
        Repopulate();
    }
    
    private void Repopulate()
    {
        foreach (var essenceNode in _essenceNodes)
        {
            essenceNode.RemoveFromParent();
        }

        _essenceNodes.Clear();
        _scrollPage.Reset();

        // Gathers the reward items of every equipped essence into one list before sorting.
        var equippedEssences = new List<ItemData>();
        foreach (var essence in Player.Essences)
        {
            // Empty slots hold EssenceType.None and add nothing. An essence with no entry in
            // EssenceRewards falls back to an empty list. An essence type held in two slots adds
            // its rewards twice.
            if(essence.EssenceType == EssenceType.None) continue;
            var rewards = GameData.Shared.EssenceRewards.GetValueOrDefault(essence.EssenceType, new List<ItemData>());
            equippedEssences.AddRange(rewards);
        }

        // Groups rewards by essence type and sorts each group by cost. For example, costs 5 and 2
        // for one type and 3 for a lower-ordered type come out as 3, 2, 5.
        equippedEssences = equippedEssences.OrderBy(r => r.Reward.EssenceType).ThenBy(r => r.Reward.Cost).ToList();
        
        foreach (var e in equippedEssences)
        {
            // Each node is built from the reward item's Type at 13% of the page height, sharing
            // the page's icon and text layers.
            var essenceExchangeNode = new Essences.EssenceWithItem(e.Type, Size.Y * 0.13f, _iconLayer, _textLayer);
            _scrollPage.AddChild(essenceExchangeNode);
            _essenceNodes.Add(essenceExchangeNode);
        }
        _scrollPage.CheckAlpha();

        // Assigned after the loop so every node now in _essenceNodes gets OnShopItemClick.
        SetShopItemCallback(OnShopItemClick);
    }
    
    /// <summary>
    /// Sets the callback on the current nodes only; Repopulate calls this again for each newly
    /// built set.
    /// </summary>
    public void SetShopItemCallback(Action<EssenceType> callback)
    {
        foreach (var essenceNode in _essenceNodes)
        {
            essenceNode.OnMouseClick = callback;
        }
    }
}
