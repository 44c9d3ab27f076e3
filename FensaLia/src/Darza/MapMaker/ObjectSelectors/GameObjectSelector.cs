/*
 * Fills the object palette with every non-projectile object whose Id contains the search text,
 * ignoring case. For each match it builds a 50-unit slot node and places a live game object inside
 * it, laid out four per row at a 70-unit pitch. FilterList receives the object's type and NodeList
 * receives the object itself at the same index, which the base class uses to turn touch and hover
 * events back into a type and an info string.
 */
using System;
using System.Linq;
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Map;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.MapMaker.ObjectSelectors;

public class GameObjectSelector : ObjectSelector
{
    private GameObjectData[] _objects;

    public override MapObjectType ObjectType => MapObjectType.Object;
    protected override bool DisplaysGameObjects => true;

    protected override void FillData()
    {
        _objects = FensaLia.Data.DataManager.Data.Objects.Values
            .Where(a => !(a is ProjectileData)).ToArray();
        FilterList.Clear();
        var j = 0;
        foreach (var data in _objects)
            if (string.IsNullOrWhiteSpace(SearchFilter) ||
                data.Id.Contains(SearchFilter, StringComparison.CurrentCultureIgnoreCase))
            {
                var node = new Node();
                node.Size = new Vector2(50f);
                node.ParentAnchor = new Vector2(0f);
                // Entry j goes to column j % 4 and row j / 4, both 70 units apart; for example, j
                // = 5 is placed at (95, 75).
                node.Position = new Vector3(j % 4 * 70f + 25f, j / 4 * 70f + 5f, 0f);
                AddChild(node);
                var o = GameObject.Create(data, false);
                o.Touchable = true;
                o.OnTouchEnd += NodeTouched;
                o.OnMouseEntered += NodeHovered;
                o.AlphaOutline = true;
                o.FromSelector = true;
                // 3D objects are sized by a uniform scale of 25, while all other objects get an
                // explicit 50-unit size.
                if (o is Object3d)
                    o.Scale = new Vector3(25f);
                else
                    o.Size = new Vector2(50f);
                FilterList.Add(data.Type);
                node.AddChild(o);
                // NodeList stores the object rather than its slot because the handlers are
                // attached to the object; SelectObject climbs to the slot through Parent.
                NodeList.Add(o);
                j++;
            }
    }

    protected override bool CanSelect(int index)
    {
        return index >= 0 && index < FilterList.Count;
    }

    protected override string GetInfo(int index)
    {
        return FensaLia.Data.DataManager.Data.Objects[FilterList[index]].Id;
    }

    public override void SetSelectedType(short type)
    {
        SelectedType = type;
    }
}
