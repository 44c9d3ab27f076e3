/*
 * Runs the root node of one screen: it owns four overlay layers (UI, TooltipLayer, Screens and the
 * static Alerts) beside its own children, and it drives input, update and drawing for all of them.
 * Begin must run first, because it builds the tooltip layer and the debug label, subscribes to the
 * scroll option and routes the broker's callbacks to this scene. Each frame the host calls
 * PreUpdate to sample the mouse, keyboard and scroll wheel, then UpdateScene to tick actions,
 * hit-test input and update every layer, then the parameterless LateUpdate, which keeps this
 * frame's input as the previous state for edge detection. DrawScene renders the world pass and
 * then the UI pass. Keyboard and text input go to the single focused IFocusable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Darza.Game;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Nodes.Actions;
using FensaLia.Nodes.Interfaces;
using FensaLia.Data;
using FensaLia.Graphics;
using JalbeVia.Tools;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Color = Microsoft.Xna.Framework.Color;
using Keys = Microsoft.Xna.Framework.Input.Keys;

namespace FensaLia.Nodes
{
    public class Scene : Node
	{
        /// <summary>
        /// Multiplies the raw wheel delta in PreUpdate. It is loaded in Begin and kept in step with
        /// the option through the handler that End unsubscribes.
        /// </summary>
        public static float ScrollSensitivity;
        Option scrollSensitivityOption;
        /// <summary>
        /// Static, so every Scene shares one alert layer, and only the first Begin creates it.
        /// LateUpdate detects when a different scene is running, takes the layer over and drops
        /// alerts marked CloseOnSceneChange.
        /// </summary>
        public static Node Alerts;
        public Node Screens = new Node();
	    public bool Focused { get { return _currentFocus != null; } }
        public int MenuCount = 0;
        public CroppedObjectLayer TooltipLayer;
        public DarzaWindow Window;
        
		public Node UI = new Node();
        /// <summary>
        /// The overlay from the latest FadeIn or FadeOut. Replacing it removes the old one first,
        /// so two overlays never stack.
        /// </summary>
        private SpriteNode _currentFade;

	    /// <summary>
	    /// Scene-wide actions ticked by UpdateScene. An action is dropped as soon as its Update
	    /// returns false.
	    /// </summary>
	    readonly List<NodeAction> _actions = new List<NodeAction>();
	    /// <summary>
	    /// Maps a touch id to the node that took its press, so moves and the release reach that
	    /// node even after the pointer leaves it. The mouse uses id int.MaxValue.
	    /// </summary>
	    readonly Dictionary<int, Node> _currentTouches = new Dictionary<int, Node>();
	    
	    
	    private IFocusable _currentFocus;

	    /// <summary>
	    /// The node under the mouse in the last frame. It is compared with the new hit to fire
	    /// MouseExited and MouseEntered and to switch the cursor.
	    /// </summary>
	    private Node _hoveredNode;

	    /// <summary>
	    /// Current and previous keyboard snapshots. Every GetKey* query compares the two, so each
	    /// is valid only between PreUpdate and the parameterless LateUpdate.
	    /// </summary>
	    private KeyboardState _keyboard;
	    private KeyboardState _lastKeyboard;
	    private MouseState _lastMouse;
	    /// <summary>
	    /// The cumulative wheel value at the last PreUpdate. It starts at 0, so the first sampled
	    /// frame counts the whole accumulated value as delta.
	    /// </summary>
	    private float _lastScroll;

	    private MouseState _mouse;
	    public LabelNode DebugLabel;
	    public bool DrawingUI;
	    public Vector2 MousePosition;
	    public float ScrollDelta;
	    /// <summary>
	    /// Id of the most recent press. Only the release with this id changes focus, and -1 means
	    /// no press has happened yet.
	    /// </summary>
	    private int _lastPressId = -1;
        
        public Scene()
        {
        }
        
        /// <summary>
        /// Binds each layer to this scene at full size, with origin and anchor at zero and layer
        /// sorting, and builds the debug overlay. Calling End, SizeChanged or DrawScene before this
        /// would hit null fields.
        /// </summary>
        public virtual void Begin(DarzaWindow window)
        {
            Logger.Log("Scene", "Set to: " + GetType(), ConsoleColor.Gray);
            UI.Scene = this;
            UI.Size = Size;
            UI.Origin = new Vector2(0);
            UI.ParentAnchor = new Vector2(0);
            UI.SortFunction = SortFunction.Layer;
            Scene = this;

            // The shared alert layer is built once, bound to whichever scene begins first.
            if (Alerts == null)
            {
                Alerts = new Node();
                Alerts.Scene = this;
                Alerts.Size = Size;
                Alerts.Origin = new Vector2(0);
                Alerts.ParentAnchor = new Vector2(0);
                Alerts.SortFunction = SortFunction.Layer;
            }
            SortFunction = SortFunction.Layer;
            
            var fps = DarzaWindow.DebugInfo.FPS;
            var drawCalls = DarzaWindow.DebugInfo.DrawCalls;
            var triCount = DarzaWindow.DebugInfo.Triangles;
            var childCount = DarzaWindow.DebugInfo.ChildCount;
            var childParts = DarzaWindow.DebugInfo.ChildParticles;
            DarzaWindow.DebugInfo.GetDrawCallEnds();
            DebugLabel = new LabelNode();
            DebugLabel.ForceGameObjectDraw = true;
            DebugLabel.Font = GameFont.Jaunt32;
            DebugLabel.Text = string.Format("<c#87CEEB>{0}<c/> FPS: {1:n0} ", "5.0.0", fps);
            // Scene was set to this a few lines above, so this is this scene's own label.
            Scene.DebugLabel.Hidden = !Data.Prefs.show_debug;
            // Pins the label to corner (0,1) of its layer and offsets it by (20, -85) from there.
            DebugLabel.ParentAnchor = new Vector2(0, 1);
            DebugLabel.Origin = new Vector2(0, 1);
            DebugLabel.Position = new Vector3(20, -85, 0);
            GameObjectLayer debugLayer = new GameObjectLayer();
            debugLayer.ParentAnchor = new Vector2(0, 1);
            debugLayer.Origin = new Vector2(0, 1);
            debugLayer.AddChild(DebugLabel);
            UI.AddChild(debugLayer);
            TooltipLayer = new CroppedObjectLayer();
            TooltipLayer.Scene = this;
            TooltipLayer.Size = Size;
            TooltipLayer.Origin = new Vector2(0);
            TooltipLayer.ParentAnchor = new Vector2(0);
            TooltipLayer.SortFunction = SortFunction.Layer;
            TooltipLayer.DrawRealChildrenFirst = false;
            Origin = new Vector2(0, 0);
            
            Screens.Scene = this;
            Screens.Size = Size;
            Screens.Origin = new Vector2(0);
            Screens.ParentAnchor = new Vector2(0);
            Screens.SortFunction = SortFunction.Layer;
            Origin = new Vector2(0, 0);

            // Reads the option's starting value now. Later changes arrive through
            // ScrollSensitivityOption_OnValueChanged.
            scrollSensitivityOption = Prefs.LoadOption(Options.ScrollSensitivity);
            scrollSensitivityOption.OnValueChanged += ScrollSensitivityOption_OnValueChanged;
            ScrollSensitivity = scrollSensitivityOption.GetValue<float>();
            
            // Routes the broker's text, character, volume, unfocus, gold and platinum callbacks to
            // this instance's methods.
            DarzaWindow.Broker.SetHooks(OnTextInput, CharInput, PlatformVolumeChanged, Unfocus, AddGold, AddPlatinum);
            PostProcessing.SetAmbientLight(0xe6e6e6);
            PostProcessing.SetLightInfluence(0f);

            Alert.CloseCurrentOverrideAlert();
        }

        /// <summary>
        /// Unboxes the new value. If the option ever delivers something other than a boxed float,
        /// the cast throws InvalidCastException.
        /// </summary>
        private void ScrollSensitivityOption_OnValueChanged(object obj)
        {
            ScrollSensitivity = (float)obj;
        }

        /// <summary>
        /// Covers the scene with a fully opaque overlay at layer 1001, fades its alpha to 0 over
        /// 0.1 s and then removes it. Draw is disabled on the node, and DrawScene draws it
        /// explicitly after Alerts while it still has a parent.
        /// </summary>
        public void FadeIn()
        {
            _currentFade?.RemoveFromParent();
            _currentFade = new SpriteNode(TextureManager.LocalTextures.Fade);
            // Keeps the overlay full-screen when the window is resized.
            _currentFade.OnSceneResized = (width, height) =>
            {
                _currentFade.Size = new Vector2(width, height);
            };
            _currentFade.Size = Size;
            _currentFade.Layer = 1001;
            _currentFade.Alpha = 1;
            _currentFade.DisableDraw = true;
            AddChild(_currentFade);
            _currentFade.RunAction(NodeAction.Sequence(
                NodeAction.FadeOut(.1f, JalbeVia.Structures.StepModifier.EaseInOut),
                NodeAction.RemoveFromParent()
            ));
        }
        
        /// <summary>
        /// The reverse of FadeIn: the overlay goes from alpha 0 to 1 in 0.1 s, then callback runs.
        /// The overlay is not removed, so the screen stays covered until the next FadeIn replaces
        /// it.
        /// </summary>
        public void FadeOut(Action callback)
        {
            _currentFade?.RemoveFromParent();
            _currentFade = new SpriteNode(TextureManager.LocalTextures.Fade);
            _currentFade.OnSceneResized = (width, height) =>
            {
                _currentFade.Size = new Vector2(width, height);
            };
            _currentFade.Size = Size;
            _currentFade.Layer = 1001;
            _currentFade.Alpha = 0;
            _currentFade.DisableDraw = true;
            AddChild(_currentFade);
            _currentFade.RunAction(NodeAction.Sequence(
                NodeAction.FadeIn(.1f, JalbeVia.Structures.StepModifier.EaseInOut),
                NodeAction.RunAction(callback)
            ));
        }
	    
		/// <summary>
		/// Detaches this scene and the UI layer and unsubscribes from the option, so an ended scene
		/// no longer reacts to sensitivity changes. It assumes Begin ran, since the option field is
		/// only set there.
		/// </summary>
		public virtual void End()
		{
            Scene = null;
            UI.Scene = null;
            scrollSensitivityOption.OnValueChanged -= ScrollSensitivityOption_OnValueChanged;
		}
		
        /// <summary>
        /// Resizes the scene and then each layer in turn. Alerts is shared, so this also resizes
        /// alerts shown by other scenes.
        /// </summary>
        public virtual void SizeChanged(int width, int height)
        {
            SceneResized(width, height);
            UI.Size = Size;
            UI.SceneResized(width, height);
            TooltipLayer.Size = Size;
            TooltipLayer.SceneResized(width, height);
            Screens.Size = Size;
            Screens.SceneResized(width, height);
            Alerts.Size = Size;
            Alerts.SceneResized(width, height);
        }
        
        public virtual void PlatformVolumeChanged(float volume)
        {
            
        }

        /// <summary>
        /// Desktop-only input sampling, done once per frame before UpdateScene. Example: the wheel
        /// moves from 240 to 360 with sensitivity 0.5, giving delta 120 × 0.5 = 60, which is passed
        /// to Scroll. Any exception while reading input is swallowed, and the fields keep whatever
        /// values were already assigned.
        /// </summary>
        public void PreUpdate()
        {
            // On mobile or with the window inactive the states are not refreshed, so no new edges
            // appear.
            if (DarzaWindow.IsMobile || !DarzaWindow.Game.IsActive) return;
            
            try
            {
                _mouse = Mouse.GetState();
                _keyboard = Keyboard.GetState();
                MousePosition = GetMousePosition();
                var scroll = _mouse.ScrollWheelValue;
                ScrollDelta = (scroll - _lastScroll);
                _lastScroll = scroll;
                ScrollDelta *= ScrollSensitivity;
                if (ScrollDelta != 0)
                {
                    Scroll(scroll, ScrollDelta);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs after UpdateScene. The first time it runs in a scene other than the one that owns
        /// Alerts, it closes alerts flagged CloseOnSceneChange that sit inside CroppedObjectLayer
        /// children. These are collected first and removed afterwards, because removing them while
        /// enumerating Children would change the collection.
        /// </summary>
        public void LateUpdate()
        {
            if (Alerts.Scene != this)
            {
                List<Node> toRemove = new List<Node>();
                foreach (var child in Alerts.Children)
                {
                    var layer = child as CroppedObjectLayer;
                    if (layer != null)
                    {
                        foreach (var layerChild in layer.Children)
                        {
                            var alert = layerChild as Alert;
                            if (alert != null && alert.CloseOnSceneChange)
                            {
                                toRemove.Add(alert);
                            }
                        }
                    }
                }
                foreach (var child in toRemove)
                {
                    child.RemoveFromParent();
                }
                Alerts.Scene = this;
            }
            
            if (!DarzaWindow.IsMobile)
            {
                _lastMouse = _mouse;
                _lastKeyboard = _keyboard;
            }
        }
        
        /// <summary>
        /// Per-frame order: scene actions, input routing, Update on the scene and then each layer,
        /// LateUpdate in the same order, and finally the Delete key.
        /// </summary>
        public virtual void UpdateScene(ClientTime time)
        {
            // Update actions
            for (var i = 0; i < _actions.Count; i++)
            {
                var action = _actions[i];
                // Stepping i back keeps the loop on the element that shifted into the removed
                // slot. Remove drops the first matching entry.
                if (!action.Update(time.ElapsedSec))
                {
                    _actions.Remove(action);
                    i--;
                }
            }
            
            // Deal with mouse/touch input
            if (DarzaWindow.IsMobile)
            {
                var touches = TouchPanel.GetState();
                foreach (var touch in touches)
                {
                    Vector2 topRight = touch.Position;
                    // Flips Y so that y counts up from the bottom, matching GetMousePosition.
                    // Example: height 720 and touch y 100 give 620.
                    ProcessTouch(new TouchLocation(touch.Id, touch.State, new Vector2(topRight.X, Size.Y - topRight.Y)));
                }
            }
            else
            {
                if (DarzaWindow.Game.IsActive)
                {
                    // The left button is replayed as touch id int.MaxValue. Held needs the button
                    // pressed in both frames, so the first pressed frame sends only Pressed and
                    // the next frames send Moved.
                    if (GetMouseHeld(0))
                    {
                        var touch = new TouchLocation(int.MaxValue, TouchLocationState.Moved, MousePosition);
                        ProcessTouch(touch);
                    }
                    if (GetMouseDown(0))
                    {
                        var touch = new TouchLocation(int.MaxValue, TouchLocationState.Pressed, MousePosition);
                        ProcessTouch(touch);
                    }
                    if (GetMouseUp(0))
                    {
                        var touch = new TouchLocation(int.MaxValue, TouchLocationState.Released, MousePosition);
                        ProcessTouch(touch);
                    }
                    // Hover uses the same priority as presses: Alerts, Screens, TooltipLayer, UI,
                    // then the scene's own children. The first hit wins.
                    var hovering = Alerts.TouchableAtLocation(Vec3(MousePosition));
                    if (hovering == null)
                        hovering = Screens.TouchableAtLocation(Vec3(MousePosition));
                    if (hovering == null)
                        hovering = TooltipLayer.TouchableAtLocation(Vec3(MousePosition));
                    if (hovering == null)
                        hovering = UI.TouchableAtLocation(Vec3(MousePosition));
                    if (hovering == null)
                        hovering = TouchableAtLocation(Vec3(MousePosition));
                    if (hovering != _hoveredNode)
                    {
                        // The property pattern also rejects null. A hoverable node gets the cursor
                        // whose enum value is 50 above the preferred one, so a preference of 2
                        // gives 52.
                        if (Data.Prefs.cursor != CursorType.None && hovering is { UseHoverCursor: true })
                        {
                            Scene.Window.SetCursor((CursorType)((int)Data.Prefs.cursor + 50));
                        }
                        else
                        {
                            Scene.Window.SetCursor(Data.Prefs.cursor);
                        }
                        // The old node is told it was exited before the new one is told it was
                        // entered.
                        _hoveredNode?.MouseExited();
                        hovering?.MouseEntered();
                        _hoveredNode = hovering;
                    }
                }
            }
             
            
            // LateUpdate(time) here is the Node overload on each layer, not this class's
            // parameterless LateUpdate.
            Update(time);
            UI.Update(time);
            TooltipLayer.Update(time);
            Screens.Update(time);
            Alerts.Update(time);
            
            LateUpdate(time);
            UI.LateUpdate(time);
            TooltipLayer.LateUpdate(time);
            Screens.LateUpdate(time);
            Alerts.LateUpdate(time);

            // Deal with delete
            if (_currentFocus is TextFieldNode field && GetKeyDown(Keys.Delete))
            {
                field.CharInput(Keys.Delete, '\0');
            }
        }

         
        /// <summary>
        /// Only the scene's direct children, UI and Screens get scroll events. TooltipLayer and
        /// Alerts never receive them.
        /// </summary>
        private void Scroll(float scroll, float delta)
        {
            foreach (var child in Children)
            {
                child.OnScroll(scroll, delta);
            }
            UI.OnScroll(scroll, delta);
            Screens.OnScroll(scroll, delta);
        }
        private void ProcessTouch(TouchLocation touch)
        {
            var point = Vec3(touch.Position);
            switch (touch.State)
            {
                // The first node hit in priority order gets TouchBegan and owns the id until
                // release. When nothing is hit, the id is not tracked, its moves are ignored, and
                // focus changes only when it is released.
                case TouchLocationState.Pressed:
                    _lastPressId = touch.Id;
                    var pressNode = Alerts.TouchableAtLocation(point);
                    if (pressNode == null)
                        pressNode = Screens.TouchableAtLocation(point);
                    if (pressNode == null)
                        pressNode = TooltipLayer.TouchableAtLocation(point);
                    if (pressNode == null)
                        pressNode = UI.TouchableAtLocation(point);
                    if (pressNode == null)
                        pressNode = TouchableAtLocation(point);
                    
                    if (pressNode == null)
                        return;
                    pressNode.TouchBegan(touch);
                    _currentTouches[touch.Id] = pressNode;
                    break;
                case TouchLocationState.Moved:
                    if (_currentTouches.TryGetValue(touch.Id, out Node node))
                    {
                        node.TouchMoved(touch);
                    }
                    break;
                // Only the release of the last press moves focus: a focusable owner gains focus
                // and anything else calls Unfocus. A tracked release from an earlier press still
                // ends its own touch but leaves focus alone.
                case TouchLocationState.Released:
                    var cont = false;
                    if (_currentTouches.TryGetValue(touch.Id, out Node node2))
                    {
                        if (touch.Id == _lastPressId)
                        {
                            if (node2 is IFocusable focusableNode)
                                Focus(focusableNode);
                            else
                                Unfocus();
                        }
                        // cont is true when the owner has been detached or the release point,
                        // converted into its parent's space, lies inside it. Example: press a
                        // button, drag off it and release, and cont is false.
                        cont = node2.Parent == null || node2.Contains(node2.FromSceneParent(point));
                        node2.TouchEnded(touch, cont);
                        _currentTouches.Remove(touch.Id);
                    }
                    else if (touch.Id == _lastPressId)
                    {
                        if (_currentFocus != null)
                        {
                            _currentFocus.Focused = false;
                            _currentFocus = null;
                        }
                    }
                    
                    // For children flagged TouchEndOnNextTap, the first release only arms
                    // ShouldCallTouchEnd and later releases invoke OnTouchEnd. The ToArray
                    // snapshot lets handlers add or remove children during the loop.
                    foreach (var child in TooltipLayer.Children.Concat(UI.Children).ToArray())
                    {
                        if (child.TouchEndOnNextTap)
                        {
                            if (!child.ShouldCallTouchEnd)
                                child.ShouldCallTouchEnd = true;
                            else
                                child.OnTouchEnd?.Invoke(child, touch, cont);
                        }
                    }
                    break;
                // A cancelled touch ends its owner the same way a release does, but it never
                // touches focus or the next-tap handlers.
                case TouchLocationState.Invalid:
                    if (_currentTouches.TryGetValue(touch.Id, out Node node3))
                    {
                        node3.TouchEnded(touch, node3.Parent == null || node3.Contains(node3.FromSceneParent(point)));
                        _currentTouches.Remove(touch.Id);
                    }
                    break;
            }
        }

        /// <summary>
        /// Refocusing the same target does nothing. Otherwise the old target loses its flag, and
        /// the platform keyboard starts with the new target's text and its Secure setting.
        /// </summary>
        public void Focus(IFocusable focusable)
        {
            if (_currentFocus == focusable) return;
            
            if (_currentFocus != null)
                _currentFocus.Focused = false;
            _currentFocus = focusable;
            focusable.Focused = true;
            DarzaWindow.Broker.StartKeyboardInput(focusable.Text, focusable.Secure);
        }

        /// <summary>
        /// Only ends keyboard input when something was focused, so repeated calls are harmless.
        /// </summary>
        public void Unfocus()
        {
            if (_currentFocus != null)
            {
                _currentFocus.Focused = false;
                _currentFocus = null;
                DarzaWindow.Broker.EndKeyboardInput();
            }
        }

        /// <summary>
        /// The balance change is queued onto the main thread instead of being applied on the
        /// caller's thread.
        /// </summary>
        public void AddGold(int gold)
        {
            DarzaWindow.RunOnMainThread(() =>
            {
                Player.MyGold += gold;
            });
        }
        
        public void AddPlatinum(int platinum)
        {
            DarzaWindow.RunOnMainThread(() =>
            {
                Player.MyPlatinum += platinum;
            });
        }

        private Vector3 Vec3(Vector2 vec)
        {
         
            return new Vector3(vec.X, vec.Y, 0);
        }

        

        /// <summary>
        /// The world pass draws the children into RenderTargetPre, and also into BloomMap when MRT
        /// is supported, then the lights and post-processing. The UI pass then draws UI,
        /// TooltipLayer, Screens, Alerts and the fade in that order, so later layers cover earlier
        /// ones. This is the reverse of the hit-test order, so the layer drawn on top receives
        /// input first.
        /// </summary>
        public void DrawScene(GameRenderer renderer)
        {
            var fps = DarzaWindow.DebugInfo.FPS;
            var drawCalls = DarzaWindow.DebugInfo.DrawCalls;
            var triCount = DarzaWindow.DebugInfo.Triangles;
            var vertCount = DarzaWindow.DebugInfo.Vertices;
            var childCount = DarzaWindow.DebugInfo.ChildCount;
            var childParts = DarzaWindow.DebugInfo.ChildParticles;
            DarzaWindow.DebugInfo.GetDrawCallEnds();
            // Memory is read before the draw-call ends are cleared.
            var memory = DebugInformation.GetMemory(DarzaWindow.DebugInfo.Memory);
            DarzaWindow.DebugInfo.ClearDrawCallEnds();

            // Begin set Origin to (0,0), so the scene is placed at the world origin.
            var position = Origin * Size;
            var vec3 = new Vector3(position.X, position.Y, 0);

            DarzaWindow.Graphics.GraphicsDevice.RasterizerState = GameRenderer.State;
            RenderTargetBinding[] renderTargets;
            if (DarzaWindow.SupportsMRT)
            {
                renderTargets = new RenderTargetBinding[] {DarzaWindow.RenderTargetPre, PostProcessing.BloomMap};
            }
            else
            {
                renderTargets = new RenderTargetBinding[] {DarzaWindow.RenderTargetPre};
            }
            DarzaWindow.Graphics.GraphicsDevice.SetRenderTargets(renderTargets);
            DarzaWindow.Graphics.GraphicsDevice.Clear(Color.Transparent);
            SetPosition(vec3, 0, 0, 1, Vector3.One);
            DrawChildren(renderer, Alpha);
            PostProcessing.SetBloomMap(PostProcessing.BloomMap);
            DrawLights(renderer);
            Lights.DrawLights();
            
            PostProcessing.Apply();
            // The space backdrop is drawn only on desktop and only while the shared world is
            // flagged Space.
            if (DarzaWindow.Desktop)
            {
                var world = World.Shared;
                if (world != null && world.Space)
                {
                    PostProcessing.DrawSpace();
                }
            }
            DarzaWindow.Graphics.GraphicsDevice.SetRenderTargets(DarzaWindow.RenderTargetUI2D);
            DarzaWindow.Graphics.GraphicsDevice.Clear(Color.Transparent);
            
            DrawingUI = true;
            UI.SetPosition(Vector3.Zero, 0, 0, 1, Vector3.One);
            UI.Draw(renderer, 1f);
            TooltipLayer.SetPosition(Vector3.Zero, 0, 0, 1, Vector3.One);
            TooltipLayer.Draw(renderer, 1f);
            Screens.SetPosition(Vector3.Zero, 0, 0, 1, Vector3.One);
            Screens.Draw(renderer, 1f);
            Alerts.SetPosition(Vector3.Zero, 0, 0, 1, Vector3.One);
            Alerts.Draw(renderer, 1f);
            if (_currentFade.Parent != null)
            {
                _currentFade?.Draw(renderer, 1);   
            }
            
            DrawingUI = false;
            // The label was already drawn in the UI pass above, so this text appears in the next
            // frame.
            DebugLabel.Text = string.Format("FPS: {0:n0}, Time: {1} {2:n0}, Renderer: {3}, M: {4}, L: {5}T: {6}, V: {7}, C: {8}, P:{9}, DC: {10}",
                fps, DarzaWindow.DarzaTime.GetTimeOfDay(DarzaWindow.DarzaTime.Time), DarzaWindow.DarzaTime.Time, DarzaWindow.OpenGL ? "OpenGL" : "Direct X", memory, Lights.LightCount, triCount, vertCount, childCount, childParts, drawCalls);
            DebugLabel.Scale = GameUI.GetUiScale(Size.Y) * .7f;
            if (DarzaWindow.IsMobile)
            {
                DebugLabel.Scale = GameUI.GetUiScale(Size.Y) * .8f;
            }
            // Resets the light counter so the next frame counts afresh. The value was read for the
            // label just above.
            Lights.LightCount = 0;
        }

        /// <summary>
        /// Damage reaches every layer before the scene's own base handling.
        /// </summary>
        public override void OnDamage()
        {
            UI.OnDamage();
            TooltipLayer.OnDamage();
            Screens.OnDamage();
            Alerts.OnDamage();
            base.OnDamage();
        }

        public bool ContainsAction(NodeAction action)
        {
            return _actions.Contains(action);
        }

        public void AddAction(NodeAction action)
        {
            _actions.Add(action);
        }

        public void RemoveAction(NodeAction action)
        {
            _actions.Remove(action);
        }

        /// <summary>
        /// Converts to bottom-up Y. Example: a 720-tall scene with the mouse 20 px from the top
        /// gives y 700.
        /// </summary>
        public Vector2 GetMousePosition()
        {
            return new Vector2(_mouse.X, Size.Y - _mouse.Y);
        }

        /// <summary>
        /// Button 1 is right, 2 is middle, 3 and 4 are the X buttons, and 0 or any other value
        /// falls back to left.
        /// </summary>
        private void GetMouseState(int button, out ButtonState current, out ButtonState last)
        {
            switch (button)
            {
                case 1:
                    current = _mouse.RightButton;
                    last = _lastMouse.RightButton;
                    break;
                case 2:
                    current = _mouse.MiddleButton;
                    last = _lastMouse.MiddleButton;
                    break;
                case 3:
                    current = _mouse.XButton1;
                    last = _lastMouse.XButton1;
                    break;
                case 4:
                    current = _mouse.XButton2;
                    last = _lastMouse.XButton2;
                    break;
                default:
                    current = _mouse.LeftButton;
                    last = _lastMouse.LeftButton;
                    break;
            }
        }

        public TouchLocation[] GetMobileTouches()
        {
            List<TouchLocation> touches = new List<TouchLocation>();
            var currentTouches = TouchPanel.GetState();
            foreach (TouchLocation t in currentTouches)
                touches.Add(t);
            return touches.ToArray();
        }
        
        /// <summary>
        /// Only true in the first frame the button is down.
        /// </summary>
        public bool GetMouseDown(int button)
        {
            GetMouseState(button, out ButtonState current, out ButtonState last);
            return current == ButtonState.Pressed && last == ButtonState.Released;
        }
        /// <summary>
        /// Only true in the frame the button comes up.
        /// </summary>
        public bool GetMouseUp(int button)
        {
            GetMouseState(button, out ButtonState current, out ButtonState last);
            return current == ButtonState.Released && last == ButtonState.Pressed;
        }
        public bool GetMouseHeld(int button)
        {
            GetMouseState(button, out ButtonState current, out ButtonState last);
            return current == ButtonState.Pressed && last == ButtonState.Pressed;
        }

        public bool GetKeyDown(Keys key)
        {
            return _keyboard.IsKeyDown(key) && _lastKeyboard.IsKeyUp(key);
        }

        public Keys[] GetKeysPressed()
        {
            return _keyboard.GetPressedKeys();
        }

        public bool GetKeyUp(Keys key)
        {
            return _keyboard.IsKeyUp(key) && _lastKeyboard.IsKeyDown(key);
        }
        public bool GetKeyHeld(Keys key)
        {
            return _keyboard.IsKeyDown(key) && _lastKeyboard.IsKeyDown(key);
        }

        /// <summary>
        /// Caps Lock inverts Shift. Shift relies on GetKeyHeld, so a Shift key pressed this very
        /// frame does not count yet.
        /// </summary>
        public bool IsUppercase()
        {
            return _keyboard.CapsLock ? !Shift() : Shift();
        }

        public bool Shift()
        {
            return GetKeyHeld(Keys.LeftShift) || GetKeyHeld(Keys.RightShift);
        }
        
        /// <summary>
        /// Text that arrives while nothing is focused is discarded.
        /// </summary>
        private void OnTextInput(string text)
        {
            if (_currentFocus == null) return;
            _currentFocus.TextUpdated(text);
            
        }

        public static void CharInputBroker(Keys key, char character)
        {
        }

        /// <summary>
        /// Enter goes to the focused target's Enter and is never forwarded as a character. Tab
        /// moves focus inside its group and returns, whether or not the current target is found
        /// there.
        /// </summary>
        public void CharInput(Keys key, char character)
        {
            if (key == Keys.Enter)
            {
                _currentFocus?.Enter();
                return;
            }

            if (character == '\t' && _currentFocus != null)
            {
                // The UI layer's group is tried before the scene's own.
                var focusGroup = UI.GetFocusableGroup(ref _currentFocus); // Use UI group for priority
                if (focusGroup == null)
                    focusGroup = GetFocusableGroup(ref _currentFocus);
                if (focusGroup == null) return;
                var shift = Shift();
                for (var i = 0; i < focusGroup.Length; i++)
                {
                    if (focusGroup[i] != _currentFocus) continue;

                    // Wraps around the group. Example: with 3 entries, Tab from index 2 gives 3 −
                    // 3 = 0, and Shift+Tab from 0 gives −1 + 3 = 2. Unlike Focus, this does not
                    // restart platform keyboard input.
                    var index = i + (shift ? -1 : 1);
                    if (index >= focusGroup.Length)
                        index -= focusGroup.Length;
                    if (index < 0)
                        index += focusGroup.Length;

                    var newFocus = focusGroup[index];
                    _currentFocus.Focused = false;
                    _currentFocus = newFocus;
                    newFocus.Focused = true;
                    
                    return;
                }
                return;
            }

            _currentFocus?.CharInput(key, character);
        }
    }
}
