/*
 * Vertical scroll view. Content children are added to an inner scroll base node, and that node's Y
 * position is the scroll offset. ScrollTo clamps the offset between zero and the content height
 * minus the view height. A touch goes first to the child under the finger and becomes a drag once
 * the finger has moved far enough. Drags and the mouse wheel both feed an inertia value, which
 * LateUpdate spends and decays while no touch is down. Scrolling and the progress bar depend on
 * ContentHeight being set, and with AutoHideContent the children near or past the view edges are
 * faded or hidden.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Nodes
{
    public class ScrollNode : Node
    {
        /// <summary>
        /// When true, Draw and CheckAlpha fade each direct child of the scroll base by how much of
        /// it lies inside this node's height, and hide those fully outside.
        /// </summary>
        public bool AutoHideContent = false;

        public float ContentHeight
        {
            get => _contentHeight;
            // Gives the scroll base the content height and sizes the progress bar to the visible
            // fraction of the content, never below 20% of the view. With a view of 500 and content
            // of 2000 the bar is 500 * 0.25 = 125 tall; with content of 5000 it would be 50, so it
            // stays at 100. The bar is hidden while content is shorter than the view. The current
            // offset and bar position are not re-clamped here; they change on the next scroll.
            set
            {
                _contentHeight = value;
                _scrollBase.Size.Y = value;
                _progressBar.Size.Y = Math.Max(Size.Y * 0.2f, Size.Y * (Size.Y / value));

                if (ContentHeight < Size.Y)
                {
                    _progressBar.Hidden = true;
                }
                else
                {
                    _progressBar.Hidden = false;
                }
            }
        }

        /// <summary>
        /// Reads the scroll base's Y offset; writing goes through ScrollTo, so the value is clamped
        /// and OnScrollChanged fires.
        /// </summary>
        public float ScrollValue
        {
            get => _scrollBase.Position.Y;
            set => ScrollTo(value);
        }

        private float _contentHeight;
        /// <summary>
        /// Child that received the tracked touch's TouchBegan and still gets its moves; null once
        /// the gesture has turned into a scroll.
        /// </summary>
        private Node _touched;

        private float _lastY;
        /// <summary>
        /// Id of the one finger being tracked, -1 when none; other fingers are ignored until it
        /// lifts.
        /// </summary>
        private int _touchId = -1;
        /// <summary>
        /// Y where the tracked touch began, measured against for the drag threshold.
        /// </summary>
        private float _firstY;

        private Node _scrollBase;
        private readonly SpriteNode _progressBar;

        /// <summary>
        /// Scroll speed in units per second, spent by LateUpdate through ScrollBy; its sign is the
        /// scroll direction.
        /// </summary>
        private float _inertia;
        /// <summary>
        /// Seconds left before inertia starts to decay; set from the drag strength, zero after
        /// wheel input.
        /// </summary>
        private float _inertiaDecayDelay;

        /// <summary>
        /// Invoked by every ScrollTo, even when the clamped offset did not change.
        /// </summary>
        public Action OnScrollChanged;

        public ScrollNode(Vector2 viewSize)
        {
            Size = viewSize;
            Touchable = true;

            // The scroll base holds all content and is pinned by its Y=1 edge to this node's Y=1
            // edge, so its Position.Y is the offset from that edge.
            _scrollBase = new Node();
            _scrollBase.ParentAnchor = Vector2.UnitY;
            _scrollBase.Origin = Vector2.UnitY;
            _scrollBase.Size = new Vector2(viewSize.X, _contentHeight);
            // base.AddChild is needed because this class's AddChild sends children into the scroll
            // base instead.
            base.AddChild(_scrollBase);

            // Progress bar 8 units wide at the (1,1) corner, with a placeholder height until
            // ContentHeight sizes it; hidden until content exceeds the view.
            _progressBar = TextureManager.LocalSprites.CreateSquare();
            _progressBar.SampleState = SampleStates.Point;
            _progressBar.ParentAnchor = new Vector2(1, 1);
            _progressBar.Origin = new Vector2(1, 1);
            _progressBar.Size = new Vector2(8, viewSize.Y * 0.3f);
            base.AddChild(_progressBar);

            _progressBar.Hidden = true;
        }

        /// <summary>
        /// Swaps the scroll base for a GameObjectLayer of the same width and content height.
        /// Children of the old base leave with it, so content has to be added after this call.
        /// </summary>
        public void ConvertToGameObjectHolder()
        {
            _scrollBase?.RemoveFromParent();
            _scrollBase = new GameObjectLayer();
            _scrollBase.ParentAnchor = Vector2.UnitY;
            _scrollBase.Origin = Vector2.UnitY;
            _scrollBase.Size = new Vector2(Size.X, _contentHeight);
            base.AddChild(_scrollBase);
        }

        /// <summary>
        /// Only the first finger is tracked. The touch position is converted with FromSceneParent
        /// and hit-tested; if a child is hit, it gets TouchBegan and keeps receiving the gesture
        /// until TouchMoved passes the drag threshold. A hit on this node itself means a plain
        /// scroll with no forwarding.
        /// </summary>
        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);
            if (_touchId != -1) return;
            _touchId = touch.Id;
            _lastY = touch.Position.Y;
            _firstY = _lastY;
            _touched = TouchableAtLocation(FromSceneParent(new Vector3(touch.Position, 0)));
            if (_touched == this)
            {
                _touched = null;
                return;
            }
            if (_touched == null) return;
            _touched.TouchBegan(touch);
        }

        public override void TouchMoved(TouchLocation touch)
        {
            base.TouchMoved(touch);
            if (touch.Id != _touchId) return;
            if (_touched != null)
            {
                // Once the finger moves more than 1% of the window height in either direction, the
                // child's touch is ended without a hit and the gesture becomes a scroll. Smaller
                // movement keeps going to the child.
                if (Math.Abs(touch.Position.Y - _firstY) > DarzaWindow.Height * 0.01f)
                {
                    _touched.TouchEnded(touch, false);
                    _touched = null;
                }
                else
                {
                    _touched.TouchMoved(touch);
                }
                return;
            }

            // Inertia is kept at 20 times the per-event movement. A stronger move replaces it
            // outright, a weaker one pulls it a quarter of the way: inertia 200 and a move of 4
            // give jumper 80, so inertia becomes 200 + (80 - 200) * 0.25 = 170.
            var vel = touch.Position.Y - _lastY;
            var jumper = vel * 20;
            if (Math.Abs(jumper) > Math.Abs(_inertia))
            {
                _inertia = vel * 20;
            }
            else
            {
                _inertia += (jumper - _inertia) * 0.25f;
            }

            // The delay grows with inertia up to half a second: with a window height of 900,
            // inertia 150 gives 150 / 300 = 0.5.
            _inertiaDecayDelay = Math.Min(0.5f, _inertia / (DarzaWindow.Height / 3));

            _lastY = touch.Position.Y;

            // Content follows the finger directly; inertia only takes over in LateUpdate once the
            // touch is gone. _lastY stays at the start Y while a child holds the touch, so the
            // first drag step after the threshold covers all movement since the touch began.
            ScrollBy(vel);
        }

        /// <summary>
        /// Wheel input only builds inertia; LateUpdate does the actual scrolling. In MapMakerScene
        /// the wheel is ignored while left Control is held.
        /// </summary>
        public override void OnScroll(float scroll, float delta)
        {
            base.OnScroll(scroll, delta);
            if (Scene is MapMakerScene && Scene.GetKeyHeld(Keys.LeftControl))
            {
                return;
            }
            // A wheel delta of 120 gives vel -24 and jumper -4.8. From rest that sets inertia to
            // -120; a second 120 step is weaker than that, so it adds -240 for -360. Decay starts
            // at once since the delay is zeroed.
            var vel = -delta * 0.2f;
            var jumper = vel * 0.2f;
            if (Math.Abs(jumper) > Math.Abs(_inertia))
            {
                _inertia = vel * 5;
            }
            else
            {
                _inertia += jumper * 50;
            }

            _inertiaDecayDelay = 0;

            _lastY = scroll;
        }

        /// <summary>
        /// Frees the tracked finger and ends the forwarded child's touch, telling it whether the
        /// finger lifted inside its bounds, tested on the point converted with the child's
        /// FromSceneParent.
        /// </summary>
        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            if (touch.Id != _touchId) return;
            _touchId = -1;
            if (_touched == null) return;
            _touched.TouchEnded(touch, _touched.Contains(_touched.FromSceneParent(new Vector3(touch.Position, 0))));
            _touched = null;
        }

        private void ScrollBy(float value)
        {
            ScrollTo(_scrollBase.Position.Y + value);
        }

        private void ScrollTo(float value)
        {
            // When the content fits in the view the offset is pinned at 0 and inertia stops.
            // Otherwise the value is clamped to the range 0 to content minus view.
            if (_contentHeight < Size.Y)
            {
                _scrollBase.Position.Y = 0;
                _inertia = 0;
            }
            else
            {
                var maxContentOut = _contentHeight - Size.Y;
                _scrollBase.Position.Y = Math.Min(maxContentOut, Math.Max(0, value));
                if (_scrollBase.Position.Y == Math.Abs(maxContentOut - Float_Tolerance))
                {
                    _inertia = 0;
                }

                // The bar moves along its free track by the scrolled fraction: view 500, bar 125,
                // content 2000 and value 750 give max 1500, fraction 0.5 and bar Y = 375 * -0.5 =
                // -187.5, negative because the bar hangs from the Y=1 corner.
                var scrolled = _scrollBase.Position.Y / maxContentOut;
                _progressBar.Position.Y = (Size.Y - _progressBar.Size.Y) * -scrolled;
            }

            OnScrollChanged?.Invoke();
        }

        /// <summary>
        /// Content added or removed through this node lives in the scroll base and moves with
        /// scrolling; the progress bar is only reached through base.AddChild.
        /// </summary>
        public override void AddChild(Node child)
        {
            _scrollBase.AddChild(child);
        }

        public override void RemoveChild(Node child)
        {
            _scrollBase.RemoveChild(child);
        }

        /// <summary>
        /// Same edge fading as Draw, usable without a draw pass.
        /// </summary>
        public void CheckAlpha()
        {
            if (!AutoHideContent) return;
            // Visible band in scene space: the top comes from the exact position less the origin
            // share of the height, the height being Size.Y times the exact scale.
            var selfExactHeight = Size.Y * _exactScale.Y;

            var yTop = ExactPosition.Y - selfExactHeight * Origin.Y;
            var yBottom = yTop + selfExactHeight;

            var children = _scrollBase.Children;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];

                // Child height uses its own Scale times this node's exact scale.
                var childExactHeight = child.Size.Y * child.Scale.Y * _exactScale.Y;

                var childYTop = child.ScenePosition.Y - childExactHeight * child.Origin.Y;
                var childYBottom = childYTop + childExactHeight;

                var childHeight = childYBottom - childYTop;

                if (childYBottom < yTop || childYTop > yBottom)
                {
                    child.Hidden = true;
                    child.Alpha = 0;
                }
                else if (childYTop < yTop)
                {
                    // A child crossing the top edge gets alpha equal to the fraction still inside:
                    // height 40 with 10 above the edge gives 1 - 10/40 = 0.75.
                    child.Alpha = 1 - (yTop - childYTop) / childHeight;
                    child.Hidden = false;
                }
                else if (childYBottom > yBottom)
                {
                    // Same rule at the bottom edge.
                    child.Alpha = 1 - (childYBottom - yBottom) / childHeight;
                    child.Hidden = false;
                }
                else
                {
                    // Fully inside means alpha 1, overwriting any alpha the child had.
                    child.Alpha = 1;
                    child.Hidden = false;
                }
            }
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            // Children are drawn by base.Draw before the fading below runs, so the alphas set here
            // show in the next frame.
            base.Draw(renderer, alpha);
            if (!AutoHideContent) return;
            var selfExactHeight = Size.Y * _exactScale.Y;

            var yTop = ExactPosition.Y - selfExactHeight * Origin.Y;
            var yBottom = yTop + selfExactHeight;

            var children = _scrollBase.Children;
            for (var i = 0; i < children.Count; i++)
            {
                var child = children[i];
                
                var childExactHeight = child.Size.Y * child.Scale.Y * _exactScale.Y;

                var childYTop = child.ScenePosition.Y - childExactHeight * child.Origin.Y;
                var childYBottom = childYTop + childExactHeight;

                var childHeight = childYBottom - childYTop;

                if (childYBottom < yTop || childYTop > yBottom)
                {
                    child.Hidden = true;
                    child.Alpha = 0;
                }
                else if (childYTop < yTop)
                {
                    child.Alpha = 1 - (yTop - childYTop) / childHeight;
                    child.Hidden = false;
                }
                else if (childYBottom > yBottom)
                {
                    child.Alpha = 1 - (childYBottom - yBottom) / childHeight;
                    child.Hidden = false;
                }
                else
                {
                    child.Alpha = 1;
                    child.Hidden = false;
                }
            }
        }

        /// <summary>
        /// Inertia runs only while _touchCount is zero. Once the delay has counted down, each frame
        /// removes 3 * dt of it, about 5% per frame at 60 frames per second; below magnitude 1 it
        /// stops. Each frame scrolls by inertia * dt, and ScrollTo clamps the result.
        /// </summary>
        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            if (_inertia != 0 && _touchCount == 0)
            {
                if ((_inertiaDecayDelay -= time.ElapsedSec) <= 0)
                {
                    _inertia -= _inertia * time.ElapsedSec * 3;
                }

                if (Math.Abs(_inertia) <= 1)
                {
                    _inertia = 0;
                }
                else
                {
                    ScrollBy(_inertia * time.ElapsedSec);
                }
            }
        }

        /// <summary>
        /// Empties the content and returns to offset 0 with no inertia. _contentHeight is set
        /// directly, so the setter's bar resizing and hiding do not run and the scroll base keeps
        /// its old height.
        /// </summary>
        public void Reset()
        {
            _scrollBase.RemoveAllChildren();
            _scrollBase.Position.Y = 0;
            _inertia = 0;
            _contentHeight = 0;
        }
    }
}
