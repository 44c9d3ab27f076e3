/*
 * Base class for option pages: a scrollable column of rows added from top to bottom. Every child
 * goes into an inner ScrollNode. Each Add helper creates a row sized by GetSize and places it at
 * the running offset _lastY. It then moves _lastY down by the row height plus a gap of 5% of the
 * page height. The scroll's content height grows to cover the lowest child added, so subclasses
 * only need to call the helpers in display order.
 */
using System;
using FensaLia.Nodes;
using FensaLia.Graphics;
using FensaLia.Darza.Game.UI.Menus.OptionMenu.Components;
using FensaLia.Data;
using Microsoft.Xna.Framework;


namespace FensaLia.Darza.Game.UI.Menus.OptionMenu
{
    public abstract class OptionPage : Node
    {
        public int PageId;
        private readonly ScrollNode _scroll;
        /// <summary>
        /// Y position for the next row. It starts at 0 and decreases after each row or skip.
        /// </summary>
        private float _lastY;
        private int _optionCount;

        public abstract string Title { get; }

        public OptionPage(Vector2 viewSize)
        {
            Size = viewSize; 
            _scroll = new ScrollNode(viewSize)
            {
                AutoHideContent = true,
            };
            // base.AddChild is needed here, because the overridden AddChild would try to put the
            // scroll node inside itself.
            base.AddChild(_scroll);
        }

        /// <summary>
        /// Redirects children into the scroll node and grows its content height to reach the
        /// child's bottom plus a 5% margin. On an 800-high page, a third row at Y -280 that is 100
        /// high with scale 1 needs 280 + 100 + 40 = 420. The content height only ever grows.
        /// </summary>
        public override void AddChild(Node child)
        {
            _scroll.AddChild(child);

            var newSize = (-child.Position.Y) + (child.Size.Y * child.Scale.Y) + (Size.Y * 0.05f);

            if (newSize > _scroll.ContentHeight)
            {
                _scroll.ContentHeight = newSize;
            }
        }
        /// <summary>
        /// Removing a child neither shrinks the content height nor moves _lastY back.
        /// </summary>
        public override void RemoveChild(Node child)
        {
            _scroll.RemoveChild(child);
        }

        /// <summary>
        /// Adds blank space of a quarter row height times multiplyer, plus the usual gap. On an
        /// 800-high page the default skip is 25 + 40 = 65.
        /// </summary>
        protected void Skip(float multiplyer=1f)
        {
            var size = GetSize();

            var isMobile = DarzaWindow.IsMobile;

            AdvanceLastY(size.Y*0.25f*multiplyer);
        }

        public LabelNode AddLabel(string text)
        {
            var size = GetSize();

            var label = new LabelNode {
                Font = GameFont.Jaunt32,
                Origin = new Vector2(0.5f,1),
                ParentAnchor = new Vector2(0.5f,1),
                Position = {X = GetX(), Y = _lastY},
                Text = text
            };
            // Labels are half a row tall but still take a full row step.
            label.ScaleAspectHeight(size.Y*0.5f);
            AddChild(label);
            _optionCount++;
            AdvanceLastY(size.Y);
            return label;
        }
        protected void AddSwitch(string name, Option option)
        {
            var size = GetSize();
            var op = new SwitchOption(name, option, size)
            {
                Origin = new Vector2(0.5f, 1),
                ParentAnchor = new Vector2(0.5f, 1),
                Position = { X = GetX(), Y = _lastY },
            };
            AddChild(op);
            _optionCount++;
            AdvanceLastY(size.Y);
        }
        protected ClickableOption AddClickable(string name, string buttonText, Action onClick)
        {
            var size = GetSize();
            var op = new ClickableOption(name, buttonText, size, onClick)
            {
                Origin = new Vector2(0.5f, 1),
                ParentAnchor = new Vector2(0.5f, 1),
                Position = { X = GetX(), Y = _lastY },
            };
            AddChild(op);
            _optionCount++;
            AdvanceLastY(size.Y);
            return op;
        }
        protected void AddHotKey(string name, InputOption input)
        {
            var size = GetSize();
            var op = new HotKeyOption(name,input , size)
            {
                Origin = new Vector2(0.5f, 1),
                ParentAnchor = new Vector2(0.5f, 1),
                Position = { X = GetX(), Y = _lastY },
            };
            AddChild(op);
            _optionCount++;
            AdvanceLastY(size.Y);
        }
        protected void AddSlider(string name, Option option, bool includeDecimals = true)
        {
            var size = GetSize();
            var op = new SliderOption(name,option, size, includeDecimals)
            {
                Origin = new Vector2(0.5f, 1),
                ParentAnchor = new Vector2(0.5f, 1),
                Position = { X = GetX(), Y = _lastY },
            };
            AddChild(op);
            _optionCount++;
            AdvanceLastY(size.Y);
        }
        protected void AddSlider(string name, float min, float max, Option option, bool includeDecimals = true)
        {
            var size = GetSize();
            var op = new SliderOption(name, min, max, option, size, includeDecimals)
            {
                Origin = new Vector2(0.5f,1),
                ParentAnchor = new Vector2(0.5f, 1),
                Position = {X = GetX(), Y = _lastY},
            };
            AddChild(op);
            _optionCount++;
            AdvanceLastY(size.Y);
        }
        protected void AddTextField(string name,Option option)
        {
            var size = GetSize();

            var op = new TextOption(name,option,size)
            {
                Origin = new Vector2(0.5f, 1),
                ParentAnchor = new Vector2(0.5f, 1),
                Position = { X = GetX(), Y = _lastY },
            };
            AddChild(op);
            _optionCount++;
            AdvanceLastY(size.Y);
        }
        protected void AddEnumerable(string name, Option option,params EnumerableOption.EnumerableOptionValue[] values)
        {
            var size = GetSize();
            var op = new EnumerableOption(name, option, size,values)
            {
                Origin = new Vector2(0.5f, 1),
                ParentAnchor = new Vector2(0.5f, 1),
                Position = { X = GetX(), Y = _lastY },
            };
            AddChild(op);
            _optionCount++;
            AdvanceLastY(size.Y);
        }

        /// <summary>
        /// Each row is 70% of the page width and an eighth of its height, so a 1000 by 800 page
        /// gives 700 by 100.
        /// </summary>
        public Vector2 GetSize()
        {
            return DarzaWindow.IsMobile
                ? new Vector2(Size.X*0.7f, Size.Y*0.125f)
                : new Vector2(Size.X*0.7f, Size.Y*0.125f);
        }

        private float GetX()
        {
            return DarzaWindow.IsMobile ? 0:0;
        }

        /// <summary>
        /// Moves the next row down the page. Y is negative going down, so _lastY only decreases.
        /// </summary>
        private void AdvanceLastY(float lastCompSize)
        {          
            _lastY -= lastCompSize+Size.Y*.05f;
        }
    }
}
