/*
 * Lays out added nodes in rows inside a ScrollNode, top row first. Placement follows a cursor made
 * of _optionCount (slots used) and _lastY (the current row's Y, going negative downward). AddChild
 * places each node at the cursor and hands it to _scroll. Skip and the option-count methods move
 * the cursor without adding anything, and Reset rewinds it. Layout reads only the mobile settings:
 * MobileColumns, XOffsetMobile and ElementSizeMobile.
 */
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game
{
    public class ScrollPage : Node
    {
        private readonly ScrollNode _scroll;
        private float _lastY;
        private int _optionCount;

        public bool SingleColumnMobile = false;

        public Vector2 ElementSize
        {
            get { return new Vector2(Size.X * ElementXSize, Size.Y * ElementYSize); }
        }

        public Vector2 ElementSizeMobile
        {
            get { return new Vector2(Size.X * ElementXSizeMobile, Size.Y * ElementYSizeMobile); }
        }
        public byte Columns = 2;
        public byte MobileColumns = 1;
        public float ContentHeightMultiplier = 1f;
        public float XOffset = 0.2f;
        public float XOffsetMobile = 0.2f;
        public float ElementXSize = 0.5f;
        public float ElementXSizeMobile = 0.75f;
        public float ElementYSize = 0.33f;
        public float ElementYSizeMobile = 0.33f;

        public ScrollPage(Vector2 viewSize)
        {
            Size = viewSize;
            _scroll = new ScrollNode(viewSize);
            _scroll.AutoHideContent = true;
            base.AddChild(_scroll);
        }

        public void Reset()
        {
            _optionCount = 0;
            _lastY = 0;
            _scroll.Reset();
        }

        public override void AddChild(Node child)
        {
            var size = GetSize();

            child.Position.X = GetX();
            child.Position.Y = _lastY;
            child.Origin = new Vector2(0.5f, 1);
            child.ParentAnchor = new Vector2(0.5f, 1);
            child.UpdateOnHidden = true;
            _scroll.AddChild(child);

            // Content height covers the new node's bottom plus a tenth of the view: _lastY -200, a
            // 60-high node at scale 1 and Size.Y 600 give 200 + 60 + 60 = 320.
            var newHeight = -child.Position.Y + child.Size.Y * child.Scale.Y * ContentHeightMultiplier + Size.Y * 0.1f;
            if (newHeight > _scroll.ContentHeight)
                _scroll.ContentHeight = newHeight;
            _optionCount++;
            AdvanceLastY(size.Y);
        }

        public override void RemoveChild(Node child)
        {
            // The cursor and ContentHeight are left as they are, so later additions do not move up
            // into the freed slot.
            _scroll.RemoveChild(child);
        }

        public void IncreaseOptionCount()
        {
            _optionCount++;
        }

        public void IncreaseOptionCountUntilNewLine(float size = 0)
        {
            var cols = MobileColumns;

            while (_optionCount % cols != 0) _optionCount++;
            AdvanceLastY(GetSize().Y);
        }

        public void Skip(float multiplyer = 1)
        {
            var size = GetSize();
            _optionCount++;
            // The slot counts toward the row, but the quarter-element drop only happens if this
            // slot completes a row or SingleColumnMobile is set.
            AdvanceLastY(size.Y * 0.25f * multiplyer);
        }

        public void SkipAndGrow(float multiplyer = 1)
        {
            var size = GetSize();
            _optionCount++;
            AdvanceLastY(size.Y * 0.25f * multiplyer);
            _scroll.ContentHeight += size.Y * 0.25f * multiplyer;
        }

        private Vector2 GetSize()
        {
            return ElementSizeMobile;
        }

        private float GetX()
        {
            float xOffset = XOffsetMobile;

            var cols = MobileColumns;

            // With three columns, middle is 1 and the slots sit at -0.2, 0 and +0.2 of Size.X.
            // With two, the slots sit at -0.1 and +0.1 of Size.X, half an offset either side of
            // centre.
            if (cols % 2 == 1)
            {
                var middle = cols / 2;
                if (_optionCount % cols == middle)
                    return 0;
                else
                {
                    var distance = _optionCount % cols - middle;
                    return Size.X * xOffset * distance;
                }
            }
            else
            {
                var column = _optionCount % cols;
                var middle = cols / 2;
                return Size.X * xOffset * (column - middle) + Size.X * xOffset * 0.5f;
            }
        }

        private void AdvanceLastY(float lastCompSize)
        {
            if (SingleColumnMobile)
            {
                _lastY -= lastCompSize + Size.Y * 0.2f;
                return;
            }

            var cols = MobileColumns;

            // Y only drops once a row is full, and a MobileColumns of 0 would make this modulo
            // throw.
            if (_optionCount % cols != 0)
                return;
            _lastY -= lastCompSize;
        }

        public void CheckAlpha()
        {
            _scroll.CheckAlpha();
        }

        public override void Update(ClientTime time)
        {
            base.Update(time);
        }
    }
}
