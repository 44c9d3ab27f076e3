/*
 * A vertically scrolling viewport: children added to it go into an inner container node whose Y
 * position is the scroll offset, kept between 0 and size.Y minus contentSize, while a thin bar on
 * the right shows the position and fades in only during a drag. One touch is claimed at a time and
 * forwarded to the child under the finger. Once the finger has moved more than 25 units
 * vertically, the child's touch is cancelled and the drag moves the container instead, with
 * onScroll reporting each actual change of offset.
 */
using System;
using FensaLia.Main.Engine.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Engine.Nodes
{
    public class ScrollNode : Node
    {
        public Vector2 size;

        /// <summary>
        /// A value smaller than the viewport height is raised to size.Y and the view snaps back to
        /// the top; advanceContainer(0) then re-clamps the current offset to the new range and
        /// refreshes the bar.
        /// </summary>
        public float contentSize
        {
            get
            {
                return _contentSize;
            }
            set
            {
                _contentSize = value;
                if (_contentSize < size.Y)
                {
                    _contentSize = size.Y;
                    container.position.Y = 0;
                }
                advanceContainer(0);
            }
        }

        /// <summary>
        /// Scrolled fraction from 0 at the top to 1 at the bottom; e.g. size.Y 400, contentSize
        /// 1000 and the container at -300 give 300/600 = 0.5.
        /// </summary>
        public float step
        {
            get
            {
                return -container.position.Y / (contentSize - size.Y);
            }
        }

        private float _contentSize = 100;

        public int touchId = -1;
        private Node container;
        private SquareNode tracking;
        public didScroll onScroll;
        public float startY;
        public bool scrolling;
        public Node touchedNode;
        public float lastY;

        public ScrollNode(Vector2 size)
        {
            this.size = size;
            touchable = true;

            container = new Node();
            base.addChild(container);

            tracking = new SquareNode(new Vector2(10, 1));
            tracking.anchorPoint = Vector2.Zero;
            tracking.alpha = 0;
            base.addChild(tracking);

            contentSize = size.Y;
        }

        /// <summary>
        /// Drops the onScroll handler so the node no longer refers to its subscriber after
        /// disposal.
        /// </summary>
        public override void dispose()
        {
            base.dispose();
            onScroll = null;
        }

        /// <summary>
        /// Bar height is the viewport's share of the content, e.g. 400 × 400/1000 = 160; the bar
        /// sits 12 units in from the right edge and travels the remaining 240 units in proportion
        /// to step.
        /// </summary>
        public void updateTracking()
        {
            this.tracking.size = new Vector2(10, size.Y * (size.Y / contentSize));

            this.tracking.position = new Vector2(size.X - tracking.size.X * 1.2f, (size.Y - tracking.size.Y) * step);
        }

        /// <summary>
        /// These overrides route callers' children into the container so they scroll; the
        /// constructor uses base.addChild so the container and the bar stay direct children.
        /// </summary>
        public override void addChild(Node node)
        {
            container.addChild(node);
        }

        public override void removeChild(Node node)
        {
            container.removeChild(node);
        }

        public void startScrolling(TouchLocation touch)
        {
            scrolling = true;

            // Tells the pressed child its touch ended outside it, so a drag is not taken as a tap;
            // touchedNode is kept, but touchEnded then takes the scrolling branch and does not end
            // it a second time.
            if (touchedNode != null)
            {
                touchedNode.touchEnded(touch, false);
            }
            tracking.removeAllActions();
            tracking.run(GAction.fadeIn(0.3f));
        }
        public void stopScrolling()
        {
            scrolling = false;

            tracking.removeAllActions();
            tracking.run(GAction.fadeOut(0.3f));
        }

        /// <summary>
        /// Adds amount to the offset, clamps it to [size.Y - contentSize, 0] and reports only the
        /// movement left after clamping; e.g. at -10 an amount of +30 stops at 0 and onScroll
        /// receives 10, while a fully clamped move raises no event.
        /// </summary>
        public void advanceContainer(float amount)
        {
            var prev = this.container.position.Y;
            this.container.position.Y += amount;
            if (this.container.position.Y > 0)
            {
                this.container.position.Y = 0;
            }
            if (this.container.position.Y < -contentSize + this.size.Y)
            {
                this.container.position.Y = -contentSize + this.size.Y;
            }

            var step = this.container.position.Y - prev;
            if (step != 0)
            {
                this.onScroll?.Invoke(this, step);
            }

            updateTracking();
        }

        public Node nodeAt(Vector2 loc)
        {
            return container.touchableAtLocation(fromScene(loc));
        }

        public override void touchBegan(TouchLocation touch)
        {
            base.touchBegan(touch);
            // Only one touch is tracked; other fingers are ignored until this one ends.
            if (touchId == -1)
            {
                touchId = touch.Id;
                startY = touch.Position.Y;
                lastY = startY;
                touchedNode = nodeAt(touch.Position);
                if (touchedNode != null)
                {
                    touchedNode.touchBegan(touch);
                }
            }
        }

        public override void touchMoved(TouchLocation touch)
        {
            base.touchMoved(touch);
            if (touch.Id == touchId)
            {
                // Moves by the change since the previous event rather than from startY, so the 25
                // units travelled before scrolling began are not applied to the offset.
                if (scrolling)
                {
                    advanceContainer(touch.Position.Y - lastY);
                }
                else if (Math.Abs(touch.Position.Y - startY) > 25)
                {
                    // This only switches mode; the container first moves on the next move event,
                    // measured from the lastY stored below.
                    startScrolling(touch);
                }
                lastY = touch.Position.Y;
            }
        }

        public override void touchEnded(TouchLocation touch, bool contains)
        {
            base.touchEnded(touch, contains);
            if (touch.Id == touchId)
            {
                if (scrolling)
                {
                    stopScrolling();
                }
                else if (touchedNode != null)
                {
                    // Passes whether the finger is still inside the child, tested in the child's
                    // parent coordinates, so the child can tell a finished tap from one that slid
                    // off.
                    touchedNode.touchEnded(touch, touchedNode.contains(touchedNode.parent.fromScene(touch.Position)));
                }
                // Frees the tracker so the next touchBegan can claim a new touch.
                touchId = -1;
            }
        }

        /// <summary>
        /// Hit test on the rectangle from position to position plus size times scale, with no
        /// anchor offset; points exactly on an edge count as outside.
        /// </summary>
        public override bool contains(Vector2 point)
        {
            Vector2 size = this.size * scale;
            Vector2 pos = position;
            if (point.X > pos.X && point.X < pos.X + (size.X) && point.Y > pos.Y && point.Y < pos.Y + (size.Y))
            {
                return true;
            }
            return false;
        }

    }
}
