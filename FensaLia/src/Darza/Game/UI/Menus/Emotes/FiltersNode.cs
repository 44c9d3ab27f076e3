/*
 * Shows a horizontal row of filter icons after a "Filter:" label. The constructor sorts the given
 * filters by Position, puts an "all" filter in front and creates one FilterNode per entry; admin
 * filters are hidden for players below rank 2. Only one filter is selected at a time: each node's
 * touch handler clears the previous Selected node and stores itself. The first node, "all", starts
 * selected. The size is recomputed every LateUpdate from the last node's right edge.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using System.Collections.Generic;
using System.Linq;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace FensaLia.Darza.Game.UI.Menus.Emotes
{
    public class FiltersNode : Node
    {
        public LabelNode Label;
        public FilterNode Selected;

        private GameObjectLayer _gol;
        public List<FilterNode> FilterNodes = new();

        public FiltersNode(float height, string allIcon, List<FilterData> filters)
        {
            _gol = new();
            _gol.Origin = new(0, 0.5f);
            _gol.ParentAnchor = new(0, 0.5f);
            AddChild(_gol);
            Label = new();
            Label.Font = GameFont.Jaunt;
            Label.Text = "Filter: ";
            Label.Origin = new(0, 0.5f);
            Label.ParentAnchor = new(0, 0.5f);
            Label.ForceGameObjectDraw = true;
            Label.Color = ColorUtils.GetColor("#adadad");
            Label.ScaleAspectHeight(height);
            AddChild(Label);
            var all = FilterData.MakeAllFilter(allIcon);
            // Sorts the caller's list in place and inserts into it, so afterwards the caller's
            // list also holds the "all" entry at index 0.
            var list = filters;
            list.Sort((a,b) => a.Position.CompareTo(b.Position));
            list.Insert(0, all);
            for (int i = 0; i < list.Count; i++)
            {
                var filter = list[i];
                var node = new FilterNode(filter);
                // Clears the previously selected node and records this one; FilterNode.TouchEnded
                // sets the new node's own flag.
                node.OnTouchEnd = (node, location, contains) =>
                {
                    if (!contains)
                        return;
                    Selected.Selected = false;
                    Selected = (FilterNode)node;
                };
                node.Origin = new(0, 0.5f);
                node.ParentAnchor = new(0, 0.5f);
                // X is the label width plus 14.4 per index (18 * 0.8), e.g. i=2 sits 28.8 past the
                // label; Y is offset by three times the label's scale.
                node.Position = new(Label.ScaledSize.X + (18f * i) * 0.8f, Label.Scale.Y * 3, 0f);
                node.ScaleAspectHeight(height);
                AddChild(node);
                FilterNodes.Add(node);
                // A hidden admin filter keeps its place in the row, so the following icons do not
                // shift.
                if(filter.Admin && World.Shared.Player.Rank < 2)
                    node.Hidden = true;
            }
            // Starting with "all" selected gives the touch handler a non-null Selected to clear on
            // the first tap.
            FilterNodes[0].Selected = true;
            Selected = FilterNodes[0];
            UpdateSize();
        }

        public void SetOnFilterSelected(Action<string> callback)
        {
            foreach (var node in FilterNodes)
                node.FilterSelected = callback;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            UpdateSize();
        }

        private void UpdateSize()
        {
            // The last node in the list sets the width, whether it is hidden or not.
            var last = FilterNodes.Last();
            Size = new(last.Position.X + last.ScaledSize.X, last.ScaledSize.Y);
            _gol.Size = Size;
        }
    }
}
