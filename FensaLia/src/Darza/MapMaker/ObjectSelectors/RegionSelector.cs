/*
 * Lists every region whose Name contains the search text, ignoring case, as a half-transparent
 * swatch in that region's colour. Swatches are laid out four per row at a 70-unit pitch and are
 * wired to the base class's touch and hover handlers. The region type, narrowed to short, goes
 * into FilterList at the same index as its swatch in NodeList, and GetInfo casts it back to
 * RegionType to look up the name.
 */
using System;
using System.Linq;
using JalbeVia.Data;
using FensaLia.Darza.Game;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.MapMaker.ObjectSelectors;

public class RegionSelector : ObjectSelector
{
    private RegionData[] _regions;

    public override MapObjectType ObjectType => MapObjectType.Region;
    protected override bool DisplaysGameObjects => false;

    protected override void FillData()
    {
        _regions = DataManager.Data.Regions.Values.ToArray();
        FilterList.Clear();
        var i = 0;
        foreach (var data in _regions)
            if (string.IsNullOrWhiteSpace(SearchFilter) ||
                data.Name.Contains(SearchFilter, StringComparison.CurrentCultureIgnoreCase))
            {
                var sprite = TextureManager.LocalSprites.CreateSquare();
                sprite.Touchable = true;
                sprite.OnTouchEnd += NodeTouched;
                sprite.OnMouseEntered += NodeHovered;
                sprite.Size = new Vector2(1);
                sprite.Color = GameFormats.ConvertColor(data.Color);
                sprite.Alpha = 0.5f;
                sprite.SampleState = SampleStates.Point;
                sprite.Origin = new Vector2(0);
                sprite.ParentAnchor = new Vector2(0);
                // Unlike the object palette there is no slot offset, so entry i = 5 sits at (70,
                // 70).
                sprite.Position = new Vector3(i % 4 * 70f, i / 4 * 70f, 0);
                sprite.ScaleAspectHeight(50);
                // The type is narrowed to short here; GetInfo casts it back to RegionType for the
                // lookup, so the round trip relies on region types fitting in a short.
                FilterList.Add((short)data.Type);
                AddChild(sprite);
                NodeList.Add(sprite);
                i++;
            }
    }

    protected override bool CanSelect(int index)
    {
        // Valid only when 0 <= index < FilterList.Count, which rejects the -1 that IndexOf returns
        // for an unknown node.
        return !(index >= FilterList.Count || index < 0);
    }

    protected override string GetInfo(int index)
    {
        return DataManager.Data.Regions[(RegionType)FilterList[index]].Name;
    }

    public override void SetSelectedType(short type)
    {
        SelectedType = type;
    }
}
