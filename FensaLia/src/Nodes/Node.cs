/*
 * Implements a scene-graph node that owns three child lists (regular, behind-parent and
 * draw-only), a list of lights, node actions and timed callbacks. Each frame, SetPosition pushes
 * the accumulated position, rotation and scale down the tree. Update and LateUpdate then recurse
 * through the children, and Draw sorts and recurses to render them. Assigning Scene spreads the
 * scene through every descendant and registers the node's actions with it. Touch and mouse
 * handlers track pressed and hover state, and UpdateInteractiveColor turns that state into the
 * color used when drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FensaLia.Nodes.Actions;
using JalbeVia.Tools;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Graphics;
using FensaLia.Nodes.Interfaces;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Nodes
{
    public class Node
    {
        /// <summary>
        /// Regular children. They are positioned, updated, drawn by DrawChildren and hit-tested by
        /// TouchableAtLocation; of the child lists, only this one is searched for touches and focus
        /// groups.
        /// </summary>
        protected List<Node> _children = new List<Node>();

        /// <summary>
        /// Children that had BehindParent set when added. They get scene, position and updates like
        /// regular children but are drawn only through DrawBehindChildren and are never hit-tested.
        /// </summary>
        protected List<Node> _behindChildren = new List<Node>();
        /// <summary>
        /// Cached cosine of _exactRotation. It starts at 1 and _sin starts at 0, matching a
        /// rotation of 0, so SetPosition only recomputes them when the rotation changes.
        /// </summary>
        protected float _cos = 1;
        /// <summary>
        /// Own Scale multiplied by every ancestor's scale; written by SetPosition and
        /// SetExactScale.
        /// </summary>
        protected Vector3 _exactScale = Vector3.One;
        protected float _sin;
        /// <summary>
        /// Nodes this node draws without owning them. AddDrawOnly sets their DisableDraw, so their
        /// real parent skips drawing them and only this node renders them.
        /// </summary>
        protected List<Node> _drawOnlyChildren = new List<Node>();
        /// <summary>
        /// Color actually used for drawing. UpdateInteractiveColor derives it from _defaultColor,
        /// so a value written here directly lasts only until the next state change.
        /// </summary>
        public Color CurrentColor = Color.White;
        private Color _defaultColor = Color.White;
        private string _hoverText = "";

        /// <summary>
        /// Maps a key to the action running under it, so RunAction with an existing key replaces
        /// the earlier action.
        /// </summary>
        private Dictionary<string, NodeAction> _keyedNodeActions;
        /// <summary>
        /// Per-parent counter. AddChild hands its next value to each added child and never resets
        /// it, so ids keep rising after removals.
        /// </summary>
        private int _nextChildId;
        private List<NodeAction> _nodeActions;
        /// <summary>
        /// Order in which this node was added to its parent; used as the tie-breaker in the sort
        /// comparers.
        /// </summary>
        private int _nodeId;
        private Scene _scene;

        public float Alpha = 1;

        public const float Float_Tolerance = 1e-45f;

        /// <summary>
        /// Accumulated rotation in radians (it is passed to Math.Sin and Math.Cos).
        /// </summary>
        protected float _exactRotation;

        /// <summary>
        /// Multiplied channel by channel onto the default color while hovered; 170/255 is about
        /// 0.67, which darkens the color.
        /// </summary>
        public Color HoveredColorShift = new Color(170, 170, 170);
        public Color NormalColorShift = Color.White;

        protected bool _mouseOver;

        protected bool _pressed;
        /// <summary>
        /// Sort key for SortFunction.TextureId.
        /// </summary>
        protected int _textureId;
        /// <summary>
        /// Number of touches currently down on this node; _pressed stays true while it is above
        /// zero.
        /// </summary>
        protected int _touchCount;

        /// <summary>
        /// Consulted only when DisableDraw is set; then the node's children are skipped as well.
        /// </summary>
        public bool DisableChildrenDraw;

        /// <summary>
        /// When set, the parent skips this node's Draw but still draws its children, unless
        /// DisableChildrenDraw is also set.
        /// </summary>
        public bool DisableDraw;

        public bool DrawCropped;

        /// <summary>
        /// When true, regular children are drawn before draw-only children, so draw-only children
        /// end up on top.
        /// </summary>
        public bool DrawRealChildrenFirst = true;

        /// <summary>
        /// After a node's position is processed, this
        /// holds the position.
        /// </summary>
        public Vector3 ExactPosition;

        /// <summary>
        /// If this node is part of a group of Focusables,
        /// then iterate this and focus the next from
        /// this array.
        /// </summary>
        public IFocusable[] FocusableGroup;

        /// <summary>
        /// Skips drawing, hit-testing and LateUpdate for the whole subtree, and skips Update unless
        /// UpdateOnHidden is set.
        /// </summary>
        public bool Hidden;

        /// <summary>
        /// If hidden, we can still update the node.
        /// </summary>
        public bool UpdateOnHidden;

        /// <summary>
        ///     This is the layer this and all of its children
        ///     will draw in. Layer AND SortFunction must be
        ///     in use to draw by layer.
        /// </summary>
        public int Layer;

        /// <summary>
        ///     Determines whether the rotation of this node
        ///     will be overtaken by its parent node(s).
        /// </summary>
        public bool LockRotation;

        public Action<Node> OnMouseEntered;

        public Action<Node> OnMouseExited;

        public Action OnRemoveFromParent;

        public Action<int, int> OnSceneResized;

        /// <summary>
        /// Fraction of this node's own size that Position refers to; (0.5, 0.5) is the center.
        /// Contains uses it, and children use it to find their anchor offset.
        /// </summary>
        public Vector2 Origin = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Point on the parent, as a fraction of the parent's size, that Position is measured from.
        /// The offset is Parent.Size * (ParentAnchor - Parent.Origin); for a 100x50 parent with a
        /// centered origin, an anchor of (0, 0) gives (-50, -25).
        /// </summary>
        public Vector2 ParentAnchor = new Vector2(0.5f, 0.5f);

        /// <summary>
        ///     Original position relative to its parent node
        /// </summary>
        public Vector3 Position = new Vector3(0, 0, 0);

        public float GrowScale;

        public Color PressedColorShift = Color.Gray;

        public Action<Node, TouchLocation> OnTouchBegan;

        public Action<Node, TouchLocation, bool> OnTouchEnd;

        public Action<Node, TouchLocation> OnTouchMoved;

        public Node Owner;

        public Node Parent;

        public Node DrawOnlyParent;

        /// <summary>
        /// Added to the inherited rotation in SetPosition unless LockRotation is set.
        /// </summary>
        public float Rotation;

        public SampleStates SampleState;

        /// <summary>
        /// Chooses the comparer DrawChildren and DrawBehindChildren use to sort the lists in place
        /// before drawing.
        /// </summary>
        public SortFunction SortFunction;

        /// <summary>
        ///     Scale of the object.
        /// </summary>
        public Vector3 Scale = new Vector3(1, 1, 1);

        /// <summary>
        ///     Size, and by extension, location and scale rotation around this point, in pixels.
        /// </summary>
        public Vector2 Size = new Vector2(1, 1);

        /// <summary>
        ///     Indicates whether this node should respond to touch.
        /// </summary>
        public bool Touchable;

        /// <summary>
        ///     Indicates whether this node should respond to touch
        /// </summary>
        public bool Clickable = true;

        /// <summary>
        ///     Displays the cursor when hovering over the node.
        /// </summary>
        public bool UseHoverCursor;

        /// <summary>
        ///     DO NOT PUT CONTENT IN THIS; USE AN IUpdatable
        ///     AND ASSIGN TO THIS TO UPDATE EVERY FRAME!
        /// </summary>
        public Action<ClientTime> OnUpdateAction;

        /// <summary>
        /// When false, CurrentColor is always the plain default color, with no pressed or hover
        /// shift.
        /// </summary>
        public bool TouchColorShift;

        /// <summary>
        /// Read only inside AddChild, so changing it after the node is added does not move it
        /// between lists.
        /// </summary>
        public bool BehindParent;

        /// <summary>
        /// Lights attached with AddLight. They are positioned and updated with this node;
        /// DrawLights draws them.
        /// </summary>
        public List<LightNode> ChildrenLights = new List<LightNode>();

        /// <summary>
        /// Pending one-shot callbacks, counted down in Update.
        /// </summary>
        private List<DelayedAction> _delayedActions = new List<DelayedAction>();

        public bool TouchEndOnNextTap;

        public bool ShouldCallTouchEnd;

        public Vector3 ScenePosition => ExactPosition;

        /// <summary>
        /// Uses only this node's own Scale; ExactScaledSize uses the accumulated scale.
        /// </summary>
        public Vector2 ScaledSize => new Vector2(Size.X * Scale.X, Size.Y * Scale.Y);

        public Vector2 ExactScaledSize => new Vector2(Size.X * ExactScale.X, Size.Y * ExactScale.Y);

        public List<Node> Children => _children;

        public Color Color
        {
            // Returns the shifted current color, not the value last set.
            get => CurrentColor;
            set
            {
                // Setting the same default color again skips the color refresh.
                if (_defaultColor == value) return;
                _defaultColor = value;
                UpdateInteractiveColor();
            }
        }

        public Scene Scene
        {
            get => _scene;
            set
            {
                // Joining a scene for the first time calls OnAddToScene and runs each existing
                // action.
                if (_scene == null && value != null)
                {
                    _scene = value;
                    OnAddToScene(value);

                    if (_nodeActions != null)
                    {
                        foreach (var action in _nodeActions) action.Run(value);
                    }
                }

                // Leaving a scene calls OnRemoveFromScene with the old scene and detaches each
                // action from this node.
                if (_scene != null && value == null)
                {
                    OnRemoveFromScene(_scene);
                    _scene = value;

                    if (_nodeActions != null)
                    {
                        foreach (var action in _nodeActions) action.RemoveFromNode(this);
                    }
                }

                _scene = value;

                // The recursion carries the scene through the whole subtree of regular and behind
                // children; draw-only children and lights are not included.
                for (var i = 0; i < _children.Count; i++)
                {
                    var child = _children[i];
                    child.Scene = value;
                }

                for (var i = 0; i < _behindChildren.Count; i++)
                {
                    var child = _behindChildren[i];
                    child.Scene = value;
                }

                // Runs on every non-null assignment, including one equal to the current scene, and
                // hands each action to the scene via AddAction.
                if (_nodeActions != null && value != null)
                {
                    foreach (var action in _nodeActions)
                    {
                        action.Scene = value;
                        value.AddAction(action);
                    }
                }
            }
        }

        public Vector3 ExactScale => _exactScale;

        public string HoverText
        {
            get => _hoverText;
            set
            {
                // The old text is withdrawn from MouseInfo whenever it was non-empty. The new text
                // is shown only if the mouse is over the node; otherwise MouseEntered shows it
                // later.
                if (!string.IsNullOrEmpty(_hoverText)) MouseInfo.RemoveText(_hoverText);
                if (_mouseOver) MouseInfo.AddText(value);

                _hoverText = value;
            }
        }

        public List<Node> GetChildren() => _children;

        /// <summary>
        /// Rotates X and Y about the origin and leaves Z alone. With a 90 degree angle (sin 1, cos
        /// 0), the point (1, 0, z) becomes (0, 1, z).
        /// </summary>
        public static Vector3 RotateXYOrigin(Vector3 position, float rotateSin, float rotateCos)
        {
            return new Vector3(
                position.X * rotateCos - position.Y * rotateSin,
                position.X * rotateSin + position.Y * rotateCos,
                position.Z);
        }

        protected virtual void OnAddToScene(Scene scene)
        {
        }

        protected virtual void OnRemoveFromScene(Scene scene)
        {
        }

        public virtual void OnScroll(float scroll, float delta)
        {
            // Propagates only to regular children.
            foreach (var child in Children) child.OnScroll(scroll, delta);
        }

        /// <summary>
        /// Orders by Layer ascending, then by Y descending, then by add order. For two nodes on the
        /// same layer with Y 20 and Y 10, the one at 20 sorts first, so the one at 10 draws later
        /// and on top.
        /// </summary>
        private static int CompareYPos(Node a, Node b)
        {
            if (a.Layer != b.Layer) return a.Layer.CompareTo(b.Layer);

            var aY = a.ExactPosition.Y;
            var bY = b.ExactPosition.Y;
            if (!Utils.Equals(aY, bY))
                // top on top, bottom below
                return bY.CompareTo(aY);

            return a._nodeId.CompareTo(b._nodeId);
        }

        /// <summary>
        /// Layer ascending, with add order breaking ties.
        /// </summary>
        private static int CompareLayer(Node a, Node b)
        {
            if (a.Layer != b.Layer) return a.Layer.CompareTo(b.Layer);

            return a._nodeId.CompareTo(b._nodeId);
        }

        private static int CompareAddOrder(Node a, Node b)
        {
            return a._nodeId.CompareTo(b._nodeId);
        }

        /// <summary>
        /// Newest-added first.
        /// </summary>
        private static int CompareReverseAddOrder(Node a, Node b)
        {
            return a._nodeId.CompareTo(b._nodeId) * -1;
        }

        private static int CompareTextureId(Node a, Node b)
        {
            return a._textureId.CompareTo(b._textureId);
        }

        /// <summary>
        /// Lights receive no node id and no scene; SetPosition and Update reach them through
        /// ChildrenLights.
        /// </summary>
        public void AddLight(LightNode light)
        {
            light.Parent = this;
            ChildrenLights.Add(light);
        }

        public void RemoveLight(LightNode light)
        {
            light.Parent = this;
            ChildrenLights.Remove(light);
        }

        public void RemoveAllLights()
        {
            ChildrenLights.Clear();
        }

        /// <summary>
        /// Separate pass from Draw: each light is drawn with alpha 1, then the pass recurses into
        /// regular and behind children. Draw-only children are not visited.
        /// </summary>
        protected virtual void DrawLights(GameRenderer renderer)
        {
            foreach (var light in ChildrenLights)
                light.Draw(renderer, 1);

            foreach (var child in _children)
                child.DrawLights(renderer);

            foreach (var child in _behindChildren)
                child.DrawLights(renderer);
        }

        /// <summary>
        ///     Draws all child nodes behind this node
        /// </summary>
        /// <param name="renderer">GameRenderer used in the scene</param>
        /// <param name="alpha">Alpha of the child node</param>
        protected virtual void DrawBehindChildren(GameRenderer renderer, float alpha)
        {
            // Sorting happens in place on every call, so the list keeps the sorted order. Any
            // other SortFunction value leaves the current order.
            switch (SortFunction)
            {
                case SortFunction.Layer:
                    _behindChildren.Sort(CompareLayer);
                    break;
                case SortFunction.YPos:
                    _behindChildren.Sort(CompareYPos);
                    break;
                case SortFunction.ReverseAddOrder:
                    _behindChildren.Sort(CompareReverseAddOrder);
                    break;
                case SortFunction.AddOrder:
                    _behindChildren.Sort(CompareAddOrder);
                    break;
                case SortFunction.TextureId:
                    _behindChildren.Sort(CompareTextureId);
                    break;
            }

            foreach (var child in _behindChildren)
            {
                // Each child's alpha includes the Alpha of its real parent. For example, alpha 0.5
                // and a parent Alpha of 0.8 pass 0.4 to Draw, which then applies the child's own
                // Alpha.
                if (child.Hidden) continue;

                var parentAlpha = 1f;
                if (child.Parent != null) parentAlpha = child.Parent.Alpha;
                // Draw is skipped here, so the child's own Alpha is folded in by hand before its
                // children are drawn.
                if (child.DisableDraw)
                {
                    if (!child.DisableChildrenDraw)
                        child.DrawChildren(renderer, child.Alpha * alpha * parentAlpha);
                }
                else
                    child.Draw(renderer, alpha * parentAlpha);
            }
        }

        protected virtual void DrawChildren(GameRenderer renderer, float alpha)
        {
            // Regular and draw-only children are sorted with the same comparer.
            switch (SortFunction)
            {
                case SortFunction.Layer:
                    _children.Sort(CompareLayer);
                    _drawOnlyChildren.Sort(CompareLayer);
                    break;
                case SortFunction.YPos:
                    _children.Sort(CompareYPos);
                    _drawOnlyChildren.Sort(CompareYPos);
                    break;
                case SortFunction.ReverseAddOrder:
                    _children.Sort(CompareReverseAddOrder);
                    _drawOnlyChildren.Sort(CompareReverseAddOrder);
                    break;
                case SortFunction.AddOrder:
                    _children.Sort(CompareAddOrder);
                    _drawOnlyChildren.Sort(CompareAddOrder);
                    break;
                case SortFunction.TextureId:
                    _children.Sort(CompareTextureId);
                    _drawOnlyChildren.Sort(CompareTextureId);
                    break;
            }

            if (DrawRealChildrenFirst)
            {
                foreach (var child in _children)
                {
                    if (child.Hidden) continue;

                    // Draw is not called for such a child, so its own Alpha is multiplied in here,
                    // where Draw would otherwise have applied it.
                    if (child.DisableDraw)
                    {
                        if (!child.DisableChildrenDraw)
                            child.DrawChildren(renderer, child.Alpha * alpha);
                    }
                    else
                        child.Draw(renderer, alpha);
                }

                // Draw-only children have DisableDraw set, so their real parent skips them and
                // this loop draws them. It draws each one's children before the node itself, so
                // the node appears over them. The alpha combines the node's own Alpha, its real
                // parent's Alpha and this node's alpha.
                foreach (var child in _drawOnlyChildren)
                {
                    if (child.Hidden) continue;

                    var parentAlpha = 1f;
                    if (child.Parent != null) parentAlpha = child.Parent.Alpha;
                    child.DrawChildren(renderer, child.Alpha * alpha * parentAlpha);
                    child.Draw(renderer, child.Alpha * alpha * parentAlpha);
                }
            }
            else
            {
                foreach (var child in _drawOnlyChildren)
                {
                    if (child.Hidden) continue;

                    var parentAlpha = 1f;
                    if (child.Parent != null) parentAlpha = child.Parent.Alpha;
                    child.DrawChildren(renderer, child.Alpha * alpha * parentAlpha);
                    child.Draw(renderer, child.Alpha * alpha * parentAlpha);
                }

                foreach (var child in _children)
                {
                    if (child.Hidden) continue;

                    if (child.DisableDraw)
                    {
                        if (!child.DisableChildrenDraw)
                            child.DrawChildren(renderer, child.Alpha * alpha);
                    }
                    else
                        child.Draw(renderer, alpha);
                }
            }
        }

        public virtual void OnDamage()
        {
            // Iterates backwards so a child that removes itself during OnDamage does not cause a
            // sibling to be skipped. Only regular children are notified.
            for (var i = _children.Count - 1; i >= 0; i--) _children[i].OnDamage();
        }

        /// <summary>
        /// The base version draws nothing itself, only its regular children with Alpha multiplied
        /// in; it does not call DrawBehindChildren or DrawLights.
        /// </summary>
        public virtual void Draw(GameRenderer renderer, float alpha)
        {
            if (Hidden) return;

            DrawChildren(renderer, alpha * Alpha);
        }

        /// <summary>
        ///     Sets the final exact position and scale of
        ///     this node to be drawn. This should be fed
        ///     into Draw, but bypass the Draw of this specific
        ///     class. This may be modified by its parent node.
        /// </summary>
        public virtual void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos,
            Vector3 scale)
        {
            // The anchor offset and Position are rotated by the inherited rotation and multiplied
            // by the inherited scale, not this node's scale. For example: parent exact position
            // (100, 100), no rotation, scale 1, parent Size 200x100 with a centered origin,
            // ParentAnchor (1, 0.5). The offset is (100, 0); with Position (10, 0) the result is
            // (210, 100), and with an inherited scale of 2 it is (320, 100).
            Vector2 additionalPos = Vector2.Zero;
            if (Parent != null)
            {
                additionalPos = Parent.Size * ParentAnchor - Parent.Size * Parent.Origin;
            }
            ExactPosition = position +
                            RotateXYOrigin(Position + new Vector3(additionalPos.X, additionalPos.Y, 0), rotateSin, rotateCos) *
                            scale;

            _exactScale = scale * Scale;

            // With LockRotation set, _exactRotation, _sin and _cos keep their previous values, so
            // this node and its children keep that rotation whatever the parent does.
            if (!LockRotation)
            {
                var newRotation = rotation + Rotation;

                // Sine and cosine are recomputed only when the summed rotation actually changes.
                if (newRotation != _exactRotation)
                {
                    _exactRotation = newRotation;
                    _sin = (float)Math.Sin(newRotation);
                    _cos = (float)Math.Cos(newRotation);
                }
            }

            // Regular children, behind children and lights all receive this node's exact frame.
            // Draw-only children are positioned by their real parent, not here.
            foreach (var child in _children)
                child.SetPosition(ExactPosition, _exactRotation, _sin, _cos, _exactScale);

            foreach (var child in _behindChildren)
                child.SetPosition(ExactPosition, _exactRotation, _sin, _cos, _exactScale);

            foreach (var child in ChildrenLights)
                child.SetPosition(ExactPosition, _exactRotation, _sin, _cos, _exactScale);
        }

        public virtual void AddChild(Node child)
        {
            // A node that already has a parent is ignored; it must be removed from that parent
            // first.
            if (child.Parent != null) return;

            child.Parent = this;
            // Each add takes a fresh, increasing id, so a removed and re-added node moves to the
            // end in AddOrder sorting.
            child._nodeId = _nextChildId++;
            child.Scene = _scene;

            // A Scene's own _scene may be null, so children of a Scene are given the Scene itself;
            // the setter then spreads it through their subtree.
            if (this is Scene scene) child.Scene = scene;

            if (child.BehindParent)
                _behindChildren.Add(child);
            else
                _children.Add(child);
        }

        public virtual void AddDrawOnly(Node child)
        {
            // DisableDraw is set even when the node is already in the list; duplicates are not
            // added twice. Parent is unchanged, so the real parent still positions and updates the
            // node.
            child.DisableDraw = true;

            if (_drawOnlyChildren.Contains(child))
                return;

            child.DrawOnlyParent = this;
            _drawOnlyChildren.Add(child);
        }

        public virtual void RemoveDrawOnly(Node child)
        {
            // Only takes the node out of the list; its DisableDraw and DrawOnlyParent stay as they
            // are.
            _drawOnlyChildren.Remove(child);
        }

        public virtual void RemoveChild(Node child)
        {
            // Only works when this node is the child's parent. Setting Scene to null fires
            // OnRemoveFromScene and detaches actions throughout the child's subtree.
            if (child.Parent != this) return;

            child.Parent = null;
            child.Scene = null;

            // The child is removed from both lists because it may be in either one.
            _children.Remove(child);
            _behindChildren.Remove(child);
        }

        /// <summary>
        /// Each loop runs backwards because RemoveFromParent takes the child out of the list being
        /// walked. Every child gets its OnRemoveFromParent callback; lights are simply dropped from
        /// the list.
        /// </summary>
        public void RemoveAllChildren()
        {
            // Children
            for (var i = _children.Count - 1; i >= 0; i--) _children[i].RemoveFromParent();

            // Behind Children
            for (var i = _behindChildren.Count - 1; i >= 0; i--) _behindChildren[i].RemoveFromParent();

            // Lights
            for (var i = ChildrenLights.Count - 1; i >= 0; i--)
                ChildrenLights.Remove(ChildrenLights[i]);
        }

        public void RemoveAllDrawOnlyChildren()
        {
            for (var i = _drawOnlyChildren.Count - 1; i >= 0; i--) _drawOnlyChildren.RemoveAt(i);
        }

        public void RemoveFromParent()
        {
            // The callback runs while Parent and DrawOnlyParent are still set.
            OnRemoveFromParent?.Invoke();

            Parent?.RemoveChild(this);
            DrawOnlyParent?.RemoveDrawOnly(this);

            if (this is LightNode) Parent?.ChildrenLights.Remove(this as LightNode);
        }

        /// <summary>
        ///     Returns the amount of all descendant nodes,
        ///     including those behind the parent.
        /// </summary>
        public virtual int GetChildCount()
        {
            // Counts every descendant in regular and behind lists, excluding draw-only children
            // and lights. For example, two children that each have three leaf children give 2 + 6
            // = 8.
            var childrenCount = 0;
            var childCount = _children.Count;

            for (var i = 0; i < childCount; i++) childrenCount += _children[i].GetChildCount();

            var behindChildCount = _behindChildren.Count;
            var behindChildrenCount = 0;

            for (var i = 0; i < behindChildCount; i++) behindChildrenCount += _behindChildren[i].GetChildCount();

            return childrenCount + childCount + behindChildCount + behindChildrenCount;
        }

        public virtual int GetChildParticles()
        {
            // Sums over regular children only, so a node with no children and no override returns
            // 0.
            var childrenCount = 0;
            for (int childCount = _children.Count, i = 0; i < childCount; i++)
                childrenCount += _children[i].GetChildParticles();

            return childrenCount;
        }

        public void RunAction(NodeAction action)
        {
            RunAction(action, null);
        }

        public void RunAction(NodeAction action, string key)
        {
            // A key already in use has its previous action removed first. That call passes a null
            // key and leaves the dictionary entry, which the next line then overwrites.
            if (key != null)
            {
                if (_keyedNodeActions == null)
                    _keyedNodeActions = new Dictionary<string, NodeAction>();
                else if (_keyedNodeActions.TryGetValue(key, out var removedAction)) RemoveAction(removedAction, null);

                _keyedNodeActions[key] = action;
            }

            if (_nodeActions == null) _nodeActions = new List<NodeAction>();

            // The Scene setter runs the action and registers it with a scene when the node joins
            // one, or when this node's Scene is assigned again.
            action.AddToNode(this, key);
            _nodeActions.Add(action);
        }

        public void RemoveAllActions()
        {
            // Clears both collections, so the next RunAction recreates them. Every listed action
            // gets RemoveFromNode first.
            _keyedNodeActions = null;

            if (_nodeActions == null)
                return;

            foreach (var action in _nodeActions) action.RemoveFromNode(this);
            _nodeActions = null;
        }

        public void RemoveAction(NodeAction action, string key)
        {
            if (_nodeActions == null)
                return;

            // Only the node's own bookkeeping changes here; the action's RemoveFromNode is not
            // called.
            if (key != null) _keyedNodeActions?.Remove(key);

            _nodeActions.Remove(action);
        }

        public void RemoveAction(string key)
        {
            if (_nodeActions == null)
                return;

            if (_keyedNodeActions == null)
                return;

            // An unknown or null key does nothing.
            if (key != null && _keyedNodeActions.ContainsKey(key))
            {
                var action = _keyedNodeActions[key];
                _keyedNodeActions?.Remove(key);
                _nodeActions.Remove(action);
            }
        }

        public Node TouchableAtLocation(Vector3 point)
        {
            // The point is expected in the parent's coordinates. A hidden node hides its whole
            // subtree from touch.
            if (Hidden) return null;

            var childCount = _children.Count;

            // The point is brought into this node's frame by subtracting Position and the anchor
            // offset, then dividing by Scale; rotation is not undone. With Position (50, 0) and
            // Scale 2, the point (70, 10) reaches the children as (10, 5).
            var additionalPos = Parent == null ? Vector2.Zero : Parent.Size * ParentAnchor - Parent.Size * Parent.Origin;
            var nodePos = Position + new Vector3(additionalPos.X, additionalPos.Y, 0);
            // Children are tried from last to first, so with add-order sorting the most recently
            // drawn, topmost child wins. Behind children are not tested.
            for (var j = childCount - 1; j >= 0; j--)
            {
                var touched = _children[j].TouchableAtLocation((point - nodePos) / Scale);

                if (touched != null)
                    return touched;
            }

            // Both flags must be set; Clickable defaults to true and Touchable to false. The
            // untransformed point is used, since Contains works in parent coordinates.
            if (Clickable && Touchable && Contains(point))
                return this;

            return null;
        }

        /// <summary>
        ///     Determines whether the specified point is contained within
        ///     this node's physical world.
        /// </summary>
        /// <param name="point">The point to check if it exists within the node</param>
        /// <returns></returns>
        public virtual bool Contains(Vector3 point)
        {
            // Tests an axis-aligned rectangle in the parent's coordinates, with exclusive bounds
            // and no rotation. Z pushes the rectangle down by half its value. With Size 100x40,
            // Scale 1, a centered Origin and no parent, the rectangle spans x -50 to 50 and y -20
            // to 20.
            var parentOffset = Vector2.Zero;
            if (Parent != null)
            {
                parentOffset = Parent.Size * ParentAnchor - Parent.Size * Parent.Origin;
            }
            var size = Size * new Vector2(Scale.X, Scale.Y);
            var pos = new Vector2(Position.X + parentOffset.X, Position.Y + parentOffset.Y + Position.Z / 2) -
                      Origin * size;

            if (point.X > pos.X && point.X < pos.X + size.X) return point.Y > pos.Y && point.Y < pos.Y + size.Y;

            return false;
        }

        public Vector3 FromSceneSelf(Vector3 position)
        {
            var nodesToSearch = new List<Node>();
            var next = Parent;
            var parentOffset = Vector2.Zero;
            // Ancestors below the Scene are collected from the outermost down, so they are undone
            // in the same order SetPosition applied them.
            while (next != null && !(next is Scene))
            {
                nodesToSearch.Insert(0, next);
                next = next.Parent;
            }

            foreach (var node in nodesToSearch)
            {
                if (node.Parent != null)
                {
                    parentOffset = node.Parent.Size * node.ParentAnchor - node.Parent.Size * node.Parent.Origin;
                }

                // Each ancestor's translation and anchor offset are subtracted, then its scale and
                // rotation are undone.
                position = (position - (node.Position + new Vector3(parentOffset.X, parentOffset.Y, 0))) / node.Scale;
                if (node.Rotation != 0)
                    position = RotateXYOrigin(position, (float)Math.Sin(-node.Rotation), (float)Math.Cos(-node.Rotation));
            }

            parentOffset = Vector2.Zero;
            if (Parent != null)
            {
                parentOffset = Parent.Size * ParentAnchor - Parent.Size * Parent.Origin;
            }
            // The result is relative to this node's Position and anchor; this node's own scale and
            // rotation are not removed.
            return position - new Vector3(parentOffset.X, parentOffset.Y, 0) - Position;
        }

        /// <summary>
        /// Same walk as FromSceneSelf, but without undoing rotation and without subtracting this
        /// node's offset. The result is in the parent's frame, as TouchableAtLocation and Contains
        /// expect.
        /// </summary>
        public Vector3 FromSceneParent(Vector3 position)
        {
            var nextNode = Parent;
            var nodesToSearch = new List<Node>();
            while (nextNode != null && !(nextNode is Scene))
            {
                nodesToSearch.Insert(0, nextNode);
                nextNode = nextNode.Parent;
            }

            foreach (var node in nodesToSearch)
            {
                var parentOffset = Vector2.Zero;
                if (node.Parent != null)
                {
                    parentOffset = node.Parent.Size * node.ParentAnchor - node.Parent.Size * node.Parent.Origin;
                }

                position = (position - (node.Position + new Vector3(parentOffset.X, parentOffset.Y, 0))) / node.Scale;
            }

            return position;
        }

        /// <summary>
        /// Like FromSceneParent, but also subtracts this node's own anchor offset, so the result
        /// can be compared directly with Position.
        /// </summary>
        public Vector3 FromSceneParentAnchor(Vector3 pos)
        {
            var nextNode = Parent;
            var nodesToSearch = new List<Node>();
            var parentOffset = Vector2.Zero;
            while (nextNode != null && !(nextNode is Scene))
            {
                nodesToSearch.Insert(0, nextNode);
                nextNode = nextNode.Parent;
            }

            foreach (var node in nodesToSearch)
            {
                if (node.Parent != null)
                {
                    parentOffset = node.Parent.Size * node.ParentAnchor - node.Parent.Size * node.Parent.Origin;
                }

                pos = (pos - (node.Position + new Vector3(parentOffset.X, parentOffset.Y, 0))) / node.Scale;
            }
            parentOffset = Vector2.Zero;
            if (Parent != null)
            {
                parentOffset = Parent.Size * ParentAnchor - Parent.Size * Parent.Origin;
            }
            pos -= new Vector3(parentOffset.X, parentOffset.Y, 0);
            return pos;
        }

        /// <summary>
        ///     Occurs when the first touch registers on this node.
        /// </summary>
        /// <param name="touch"></param>
        public virtual void TouchBegan(TouchLocation touch)
        {
            // The counter allows several touches at once; the callback fires before the pressed
            // color is applied.
            _touchCount++;
            OnTouchBegan?.Invoke(this, touch);

            _pressed = true;
            UpdateInteractiveColor();
        }

        /// <summary>
        ///     Occurs when any touch moves on this node, even
        ///     if none of its touches began from within the node.
        /// </summary>
        /// <param name="touch"></param>
        public virtual void TouchMoved(TouchLocation touch)
        {
            OnTouchMoved?.Invoke(this, touch);
        }

        /// <summary>
        ///     Occurs when a touch ends on this node.
        /// </summary>
        /// <param name="touch"></param>
        /// <param name="contains"></param>
        public virtual void TouchEnded(TouchLocation touch, bool contains)
        {
            // The node stays pressed while other touches remain; after two touches begin and one
            // ends, the count is 1 and the node is still pressed.
            _touchCount--;
            OnTouchEnd?.Invoke(this, touch, contains);

            _pressed = _touchCount > 0;
            UpdateInteractiveColor();
        }

        /// <summary>
        ///     Occurs when the mouse first enters this node.
        /// </summary>
        public virtual void MouseEntered()
        {
            // The callback runs before _mouseOver changes, so the color refresh happens after it.
            OnMouseEntered?.Invoke(this);
            _mouseOver = true;
            UpdateInteractiveColor();

            if (!string.IsNullOrWhiteSpace(HoverText)) MouseInfo.AddText(HoverText);
        }

        /// <summary>
        ///     Occurs when the mouse exits this node.
        /// </summary>
        public virtual void MouseExited()
        {
            OnMouseExited?.Invoke(this);
            _mouseOver = false;
            UpdateInteractiveColor();

            if (!string.IsNullOrWhiteSpace(HoverText)) MouseInfo.RemoveText(HoverText);
        }

        /// <summary>
        /// Pressed takes priority over hovered, and hovered over normal.
        /// </summary>
        protected virtual void UpdateInteractiveColor()
        {
            if (!TouchColorShift)
            {
                CurrentColor = _defaultColor;
            }
            else
            {
                if (_pressed) CurrentColor = ShiftColor(_defaultColor, PressedColorShift);
                else if (_mouseOver) CurrentColor = ShiftColor(_defaultColor, HoveredColorShift);
                else CurrentColor = ShiftColor(_defaultColor, NormalColorShift);
            }

            // Labels rebuild their rendering whenever the color may have changed.
            if (this is LabelNode cast) cast.UpdateLabel();
        }

        /// <summary>
        /// Multiplies channel by channel and keeps the original alpha. For example, (200, 100, 50)
        /// shifted by Color.Gray (128, 128, 128) gives roughly (100, 50, 25).
        /// </summary>
        protected Color ShiftColor(Color color, Color shift)
        {
            var r = color.R / 255f * (shift.R / 255f);
            var g = color.G / 255f * (shift.G / 255f);
            var b = color.B / 255f * (shift.B / 255f);

            return new Color(r, g, b, color.A / 255f);
        }

        public virtual void SceneResized(int width, int height)
        {
            OnSceneResized?.Invoke(width, height);

            int count;
            {
                // Counts are taken before each loop, so children added during a resize callback
                // are not visited in this pass. Lights and draw-only children get no resize
                // notice.
                count = _children.Count;
                for (var i = 0; i < count; i++)
                {
                    var child = _children[i];
                    child.SceneResized(width, height);
                }
            }
            {
                count = _behindChildren.Count;
                for (var i = 0; i < count; i++)
                {
                    var child = _behindChildren[i];
                    child.SceneResized(width, height);
                }
            }
        }

        public virtual void Update(ClientTime time)
        {
            if (Hidden && !UpdateOnHidden) return;

            OnUpdateAction?.Invoke(time);

            // Each pending callback counts down by the frame time and fires once when it reaches
            // zero or below; it is then removed, and i is stepped back so the next entry is not
            // skipped. A delay of 0.5 with 0.2-second frames goes 0.3, 0.1, -0.1 and fires on the
            // third frame. Callbacks do not advance while the node is skipped as hidden.
            for (var i = 0; i < _delayedActions.Count; i++)
            {
                var delayed = _delayedActions[i];
                delayed.Time -= time.ElapsedSec;
                if (delayed.Time <= 0)
                {
                    delayed.Action.Invoke();
                    _delayedActions.RemoveAt(i);
                    i--;
                }
            }

            {
                // The count is re-read on every iteration, so children added during this update
                // are updated in the same pass.
                for (var i = 0; i < _children.Count; i++)
                {
                    var child = _children[i];
                    child.Update(time);
                }
            }
            {
                for (var i = 0; i < _behindChildren.Count; i++)
                {
                    var child = _behindChildren[i];
                    child.Update(time);
                }
            }
            {
                for (var i = 0; i < ChildrenLights.Count; i++)
                {
                    var child = ChildrenLights[i];
                    child.Update(time);

                    // RemoveChild clears a light's Parent when the light leaves through
                    // RemoveFromParent, and this check drops such lights from the list during the
                    // next update.
                    if (child.Parent == null)
                    {
                        ChildrenLights.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        public virtual void LateUpdate(ClientTime time)
        {
            // Unlike Update, this returns for a hidden node even when UpdateOnHidden is set.
            if (Hidden)
                return;

            {
                for (var i = 0; i < _children.Count; i++)
                {
                    var child = _children[i];
                    child.LateUpdate(time);
                }
            }
            {
                for (var i = 0; i < _behindChildren.Count; i++)
                {
                    var child = _behindChildren[i];
                    child.LateUpdate(time);
                }
            }
            {
                for (var i = 0; i < ChildrenLights.Count; i++)
                {
                    var child = ChildrenLights[i];
                    child.LateUpdate(time);
                }
            }
        }

        public IFocusable[] GetFocusableGroup(ref IFocusable current)
        {
            // Depth-first through regular children only, returning the first group that contains
            // current. The ref argument is only read.
            if (FocusableGroup != null)
                if (FocusableGroup.Contains(current))
                    return FocusableGroup;

            {
                var count = _children.Count;
                for (var i = 0; i < count; i++)
                {
                    var child = _children[i];
                    var foundGroup = child.GetFocusableGroup(ref current);
                    if (foundGroup != null)
                        return foundGroup;
                }
            }
            return null;
        }
        /// <summary>
        ///     AddDelayedAction will execute the specified action after "delay" seconds. AddDelayedAction will only execute
        ///     the action once and then discard the delayed action.
        /// </summary>
        /// <param name="delay">In seconds, how long until the execution of the action.</param>
        /// <param name="callback">The action that you wish to execute.</param>
        public void AddDelayedAction(float delay, Action callback)
        {
            // A delay of zero or less fires on the next Update.
            var delayedAction = new DelayedAction(delay, callback);
            _delayedActions.Add(delayedAction);
        }

        public void ScaleAspectHeight(float value)
        {
            // Sets a uniform scale so the scaled height equals value; Size.Y 50 and value 100 give
            // 2. A zero size gives an infinite or NaN scale, because float division does not
            // throw.
            var ratio = value / Size.Y;
            Scale = new Vector3(ratio, ratio, ratio);
        }

        public void ScaleAspectWidth(float value)
        {
            // Same as ScaleAspectHeight, based on width.
            var ratio = value / Size.X;
            Scale = new Vector3(ratio, ratio, ratio);
        }

        public static Color LerpColor(Color a, Color b, float scalar)
        {
            var aR = a.R / 255f;
            var aG = a.G / 255f;
            var aB = a.B / 255f;
            var aA = a.A / 255f;

            var bR = b.R / 255f;
            var bG = b.G / 255f;
            var bB = b.B / 255f;
            var bA = b.A / 255f;


            // Scalar 0 gives a and 1 gives b; halfway between black and white gives about 128 in
            // each channel.
            return new Color(aR + (bR - aR) * scalar, aG + (bG - aG) * scalar, aB + (bB - aB) * scalar,
                aA + (bA - aA) * scalar);
        }

        public void SetExactPosition(Vector3 exactPos)
        {
            // The next SetPosition pass overwrites this value.
            ExactPosition = exactPos;
        }

        public void SetExactScale(Vector3 scale)
        {
            _exactScale = scale;
        }

        public string GetParentsHierarchy()
        {
            var def = new List<string>();
            // The node's own type name goes in plain, and each ancestor's name is wrapped in the
            // color markup tags. The list is reversed so the root comes first.
            def.Add(GetType().Name);
            var parent = Parent;
            while (true)
            {
                if (parent == null)
                {
                    break;
                }
                def.Add("<c#999999>" + parent.GetType().Name + "<c/>");
                parent = parent.Parent;
            }
            def.Reverse();

            var sb = new StringBuilder();
            for (var i = 0;i < def.Count;i++)
            {
                var dis = "";
                // Each level is indented two more spaces, and the last line has no trailing
                // newline. A Scene, Panel, Button chain gives "- Scene", "  - Panel", "    -
                // Button".
                for (var j = 0; j < i * 2; j++)
                {
                    dis += " ";
                }

                if (i == def.Count - 1)
                {
                    sb.Append(dis + "- " + def[i]);
                }
                else
                {
                    sb.AppendLine(dis + "- " + def[i]);
                }
            }

            return sb.ToString();
        }

        private class DelayedAction
        {
            /// <summary>
            /// Remaining seconds; Update decrements it and fires Action when it reaches zero or
            /// below.
            /// </summary>
            public float Time { get; set; }

            public Action Action { get; set; }

            public DelayedAction(float time, Action action)
            {
                Time = time;
                Action = action;
            }
        }
    }
}
