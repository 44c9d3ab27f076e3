/*
 * Lists every tile whose Id contains the search text, ignoring case, as a sprite cut from the tile
 * sheet, laid out four per row at a 70-unit pitch. FilterList holds each tile's Type at the same
 * index as its sprite in NodeList. That Type is what selection stores and what GetInfo uses as the
 * key to find the Id shown in the tooltip.
 */
using System;
using System.Linq;
using JalbeVia.Data.Map;
using FensaLia.Darza.Game;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.MapMaker.ObjectSelectors;

public class TileSelector : ObjectSelector
{
    private TileData[] _tiles;

    public override MapObjectType ObjectType => MapObjectType.Tile;
    protected override bool DisplaysGameObjects => false;

    protected override void FillData()
    {
        _tiles = DataManager.Data.Tiles.Values.ToArray();
        FilterList.Clear();
        var i = 0;
        foreach (var data in _tiles)
            if (string.IsNullOrWhiteSpace(SearchFilter) ||
                data.Id.Contains(SearchFilter, StringComparison.CurrentCultureIgnoreCase))
            {
                // The sprite's image is chosen by data.Index, while FilterList and GetInfo key on
                // data.Type, so the two numbers are tracked separately.
                var sprite = new SpriteNode(TextureManager.Tiles, TextureManager.GetTile(data.Index));
                sprite.Touchable = true;
                sprite.OnTouchEnd += NodeTouched;
                sprite.OnMouseEntered += NodeHovered;
                sprite.SampleState = SampleStates.Point;
                sprite.Origin = new Vector2(0);
                sprite.ParentAnchor = new Vector2(0);
                // Entry i goes to column i % 4 and row i / 4; for example, i = 6 is placed at
                // (140, 70).
                sprite.Position = new Vector3(i % 4 * 70f, i / 4 * 70f, 0);
                sprite.ScaleAspectHeight(50);
                FilterList.Add(data.Type);
                AddChild(sprite);
                NodeList.Add(sprite);
                i++;
            }
    }

    protected override bool CanSelect(int index)
    {
        // Valid only when 0 <= index < FilterList.Count; the -1 returned by IndexOf for an unknown
        // node is refused.
        return !(index >= FilterList.Count || index < 0);
    }

    protected override string GetInfo(int index)
    {
        return DataManager.Data.Tiles[FilterList[index]].Id;
    }

    public override void SetSelectedType(short type)
    {
        SelectedType = type;
    }
}
