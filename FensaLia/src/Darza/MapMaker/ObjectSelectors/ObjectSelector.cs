/*
 * Serves as the base for the map maker's palette panels. The constructor builds a scroll area and
 * highlight, lets the subclass's FillData add entries, and then selects entry 0, so FillData must
 * yield at least one entry or NodeList[0] throws. AddChild is overridden so that everything except
 * a ScrollNode goes into the scroll area and grows its content height, which is why subclass
 * entries and the highlight end up scrolling together. Touch and hover handlers find the node's
 * index in NodeList and read the type at the same index in FilterList; hovering sends GetInfo text
 * to the shared mouse tooltip.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.MapMaker.ObjectSelectors;

public abstract class ObjectSelector : Sprite9SliceNode
{
    public const float Selection_Size = 50;
    public const float Selection_Spacing = 20;
    public const float Edge_Spacing = 20;

    protected const int Selector_Columns = 4;

    public short SelectedType;

    public string DungeonFilter = "All";
    public string SearchFilter = string.Empty;

    /// <summary>
    /// FilterList and NodeList are parallel: index i holds the type and the touchable node for the
    /// i-th shown entry, so both must be appended together.
    /// </summary>
    protected List<short> FilterList = new List<short>();
    protected List<Node> NodeList = new List<Node>();
    private BasicObjectLayer _layer = new BasicObjectLayer();
    private ScrollNode _scroll;
    private SpriteNode _selected;
    private bool _mouseHovered;


    public abstract MapObjectType ObjectType { get; }

    protected abstract bool DisplaysGameObjects { get; }


    public ObjectSelector() : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background,
        new Rectangle(16, 16, 5, 5))
    {
        Size = new Vector2(310, DarzaWindow.Height - 140);
        Touchable = true;

        MakeScroll();

        AddChild(_layer);

        FillData();

        _scroll.ScrollValue = _scroll.ContentHeight;
        SelectObject(0, NodeList[0]);
    }

    private void MakeSelected()
    {
        _selected?.RemoveFromParent();

        // The highlight is 70 units square, which is 10 larger than a 50-unit slot on each side;
        // that is why SelectObject offsets it by -10.
        _selected = TextureManager.LocalSprites.CreateSquare();
        _selected.SampleState = SampleStates.Point;
        _selected.Size = new Vector2(Selection_Size + 20);
        _selected.Origin = new Vector2(0, 0);
        _selected.ParentAnchor = new Vector2(0, 0);
        _selected.Color = Color.Gray;
        // This goes through the overridden AddChild, so the highlight lives inside the current
        // scroll next to the entries.
        AddChild(_selected);
    }

    private void MakeScroll()
    {
        _scroll?.RemoveFromParent();

        // The scroll area is 40 units smaller than the panel in each dimension; for the 310-wide
        // panel that gives 270.
        _scroll = new ScrollNode(Size - new Vector2(40));

        if (DisplaysGameObjects)
            _scroll.ConvertToGameObjectHolder();

        _scroll.Origin = new Vector2(0, 0);
        _scroll.ParentAnchor = new Vector2(0, 0);
        _scroll.Position = new Vector3(25, Edge_Spacing, 0);
        _scroll.AutoHideContent = true;
        _scroll.Touchable = false;
        AddChild(_scroll);

        // The highlight is rebuilt with every scroll because the old one lived inside the replaced
        // scroll.
        MakeSelected();
    }

    private void AddToLayer(SpriteNode node)
    {
        _layer.AddDrawOnly(node);
    }

    protected abstract void FillData();

    /// <summary>
    /// Entries are removed through the override, which takes them out of the old scroll, before a
    /// fresh scroll and highlight are built and FillData repopulates. SelectedType keeps its old
    /// value, and the new highlight is not moved onto any entry.
    /// </summary>
    public void SetFilter(string filter)
    {
        SearchFilter = filter;

        foreach (var node in NodeList)
            RemoveChild(node);
        NodeList.Clear();

        MakeScroll();
        FillData();
    }

    protected void SelectObject(int index, Node node)
    {
        if (!CanSelect(index))
            return;
        // A game object sits in a slot node of its own, and the highlight frames the slot.
        var slot = node.Parent == _selected.Parent ? node : node.Parent;
        // The -10 offset centres the 70-unit highlight over the 50-unit slot.
        _selected.Position = slot.Position - new Vector3(10, 10, 0);
        SelectedType = FilterList[index];
    }

    public override void MouseExited()
    {
        base.MouseExited();

        MapMakerMouseInfo.Shared?.ClearAltText();
    }

    private int GetIndex(Vector2 screenPos)
    {
        var pos = FromSceneSelf(new Vector3(screenPos, 0));
        pos.X += Size.X;
        pos.Y += _scroll.ContentHeight - _scroll.Size.Y - _scroll.ScrollValue;
        pos -= new Vector3(10, 10, 0);
        var x = Math.Max(0, Math.Min(1, (int)(pos.X / (Selection_Size + 20))));
        var y = Math.Max(0, (int)(pos.Y / (Selection_Size + 20)));
        return x + y * Selector_Columns;
    }

    protected void NodeTouched(Node node, TouchLocation loc, bool contains)
    {
        // Only a touch that ends inside the node selects it.
        if (!contains)
            return;
        var id = NodeList.IndexOf(node);
        SelectObject(id, node);
    }

    protected void NodeHovered(Node node)
    {
        var id = NodeList.IndexOf(node);
        // IndexOf returns -1 for a node that is not listed; CanSelect rejects that, and the
        // tooltip falls back to coordinates.
        if (!CanSelect(id))
        {
            MapMakerMouseInfo.Shared?.ClearAltText();
            return;
        }

        MapMakerMouseInfo.Shared?.SetAltText(GetInfo(id));
    }

    protected abstract bool CanSelect(int index);

    protected abstract string GetInfo(int index);

    public override void AddChild(Node child)
    {
        if (child is ScrollNode)
        {
            base.AddChild(child);
            return;
        }

        _scroll.AddChild(child);

        // Content height grows to the lowest bottom edge of any child and never shrinks on
        // removal; a 50-high child at y = 145 raises it to 195.
        var child_height = child.ScaledSize.Y + child.Position.Y;
        if (child_height > _scroll.ContentHeight)
            _scroll.ContentHeight = child_height;
    }

    public override void RemoveChild(Node child)
    {
        if (child is ScrollNode)
        {
            base.RemoveChild(child);
            return;
        }

        _scroll.RemoveChild(child);
    }

    public abstract void SetSelectedType(short type);
}
