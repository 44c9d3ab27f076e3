/*
 * Lists the player's discovered essences that are not already in an equip slot, and lets the
 * player fill a slot by picking one. The constructor only adds three full-size layers: general
 * objects, essence icons and essence text. The rest of the layout is built when the page joins a
 * scene, in a fixed order. Picking a slot through the equip node stores its index in
 * CurrentEmoteSlotSelected and makes the listed essences touchable. Clicking a listed essence then
 * writes it into that slot, clears the selection and rebuilds the list through Repopulate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop.Tooltips;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.IxvatecPages;

public class IxvatecEssenceCollectPage : Node
{
    /// <summary>
    /// Index of the equip slot waiting for an essence, or -1 when none is selected; both the slot
    /// handler and the item click handler read and reset it.
    /// </summary>
    public int CurrentEmoteSlotSelected = -1;
    private readonly GameObjectLayer _gol;
    /// <summary>
    /// Nodes currently shown in the scroll page, kept so Repopulate can detach them and
    /// SetNodeTouchable and SetShopItemCallback can reach them.
    /// </summary>
    private readonly List<Essences.EssenceWithBossNode> _essenceNodes = new();
    public Action OnClick;
    private Scene _scene;
    private LabelNode _title, _unlockedInfo;
    private ItemObject _sprite;
    private ScrollPage _scrollPage;
    private GameObjectLayer _iconLayer;
    private GameObjectLayer _textLayer;
    private Menus.Essences.EquipEssencesNode _equipEssencesNode;
    /// <summary>
    /// Only the layers are made here; everything else is deferred to OnAddToScene, which runs once
    /// the page has a scene.
    /// </summary>
    public IxvatecEssenceCollectPage(Vector2 size)
    {
        Size = size;

        _gol = new GameObjectLayer();
        _gol.SortFunction = SortFunction.AddOrder;
        _gol.Size = size;
        AddChild(_gol);

        _iconLayer = new GameObjectLayer();
        _iconLayer.SortFunction = SortFunction.AddOrder;
        _iconLayer.Size = size;
        AddChild(_iconLayer);

        _textLayer = new GameObjectLayer();
        _textLayer.SortFunction = SortFunction.AddOrder;
        _textLayer.Size = size;
        AddChild(_textLayer);
    }

    /// <summary>
    /// Order matters here. The info button is placed from the title's scaled width. SetupScroll
    /// calls Repopulate, which reads the equip node's slots. So the title must come before the
    /// button, and the equip slots before the scroll.
    /// </summary>
    protected override void OnAddToScene(Scene scene)
    {
        base.OnAddToScene(scene);
        _scene = scene;

        SetupTitle(Size);
        SetupInfoButton(Size);
        SetupEquipSlots(Size);
        SetupScroll(Size);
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
        _title.Text = "Essence Collection";
        _title.SampleState = SampleStates.Point;
        AddChild(_title);
    }

    private void SetupInfoButton(Vector2 size)
    {
        var infoButton = new InfoButton(new DesktopEssencesCollectPageObject());
        infoButton.ParentAnchor = new Vector2(0.02f, 0.975f);
        infoButton.Origin = new Vector2(0f, 1f);
        // Sits just after the title text horizontally, offset vertically by -4 units per unit of
        // the title's scale.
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
        
        AddChild(_equipEssencesNode);
    }

    private void SetupScroll(Vector2 size)
    {
        // The scroll area spans the full width and 70% of the page height; six columns and an
        // element height of 0.85 / 2 = 0.425 are used on both desktop and mobile.
        _scrollPage = new ScrollPage(new Vector2(size.X, size.Y * 0.7f));
        _scrollPage.ParentAnchor = new Vector2(0, 0.7f);
        _scrollPage.Origin = new Vector2(0f, 1);
        _scrollPage.Columns = 6;
        _scrollPage.MobileColumns = 6;
        _scrollPage.XOffset = 0.15f;
        _scrollPage.ElementYSize = 0.85f / 2f;
        _scrollPage.XOffsetMobile = 0.15f;
        _scrollPage.ElementYSizeMobile = 0.85f / 2f;
        _scrollPage.ContentHeightMultiplier = 1f;
        AddChild(_scrollPage);

        Repopulate();
    }

    /// <summary>
    /// -1 first rebuilds the list, then goes through the same checks. For example, with slot 2
    /// selected, picking 2 again unselects it, sets -1 and makes the list untouchable. Picking 3
    /// instead unselects 2, stores 3 and keeps the list touchable.
    /// </summary>
    private void EssenceSlotSelected(int slotIndex)
    {
        if (slotIndex == -1)
        {
            Repopulate();
        }

        if (CurrentEmoteSlotSelected == slotIndex)
        {
            if (slotIndex == -1)
            {
                return;
            }
            _equipEssencesNode.Slots[CurrentEmoteSlotSelected].UnSelect();
            CurrentEmoteSlotSelected = -1;
            SetNodeTouchable(false);
            return;
        }

        if (CurrentEmoteSlotSelected != -1)
        {
            _equipEssencesNode.Slots[CurrentEmoteSlotSelected].UnSelect();
        }

        CurrentEmoteSlotSelected = slotIndex;
        SetNodeTouchable(true);
    }

    /// <summary>
    /// Clicks with no slot selected are ignored; otherwise the essence goes into the selected slot
    /// and the rebuild drops it from the list, since a slot now holds it.
    /// </summary>
    private void OnShopItemClick(EssenceType essenceType)
    {
        if (CurrentEmoteSlotSelected == -1)
        {
            return;
        }
        _equipEssencesNode.SetEssence(CurrentEmoteSlotSelected, essenceType);
        CurrentEmoteSlotSelected = -1;
        Repopulate();
    }
    
    /// <summary>
    /// Old nodes are detached and the scroll page reset before any new node is added, so each
    /// rebuild starts from an empty list.
    /// </summary>
    private void Repopulate()
    {
        foreach (var essenceNode in _essenceNodes)
        {
            essenceNode.RemoveFromParent();
        }

        _essenceNodes.Clear();
        _scrollPage.Reset();
        

        foreach (var essenceType in Player.DiscoveredEssences)
        {
            // An essence held by any equip slot is skipped, so a discovered essence is shown in
            // the list only while no slot holds it.
            if(_equipEssencesNode.Slots.Any(slotNode => slotNode.Essence.EssenceType == essenceType)) continue;
            // Node size scales with page height, e.g. a page 600 tall gives 600 * 0.13 = 78; icon
            // and text parts go onto the page's shared layers.
            var essenceWithBoss = new Essences.EssenceWithBossNode(essenceType, Size.Y * 0.13f, _iconLayer, _textLayer);
            essenceWithBoss.CollectPage = this;
            _scrollPage.AddChild( essenceWithBoss);
            _essenceNodes.Add(essenceWithBoss);
            
            essenceWithBoss.SetPosition(Position, Rotation, _sin, _cos, Scale);
        }
        _scrollPage.CheckAlpha();
        
        // Assigned after the loop because SetShopItemCallback walks _essenceNodes and reaches only
        // nodes already added.
        SetShopItemCallback(OnShopItemClick);
        _scrollPage.IncreaseOptionCountUntilNewLine(0f);
        _scrollPage.SkipAndGrow(4f);
    }
    
    
    
    /// <summary>
    /// Changes only the nodes present now; nodes created by a later Repopulate are not touched by
    /// this call.
    /// </summary>
    public void SetNodeTouchable(bool touchable)
    {
        foreach (var essenceNode in _essenceNodes)
        {
            essenceNode.Touchable = touchable;
        }
    }    
    public void SetShopItemCallback(Action<EssenceType> callback)
    {
        foreach (var essenceNode in _essenceNodes)
        {
            essenceNode.OnMouseClick = callback;
        }
    }
}
