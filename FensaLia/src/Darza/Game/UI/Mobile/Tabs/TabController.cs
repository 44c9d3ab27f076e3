/*
 * Owns five tabs and a column of buttons along the right edge, with each button mapped to its tab.
 * At most one tab is current at a time, and _opening and _closing block overlapping transitions.
 * Opening a different tab stores it in _nextTab and closes the current one, and the close callback
 * CurrentTabClosed then opens the stored tab. While a tab is open, the other buttons fade out and
 * the active button slides beside the panel; closing reverses this, and OnHideButtons and
 * OnShowButtons report both changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Mobile.Tabs
{
    public class TabController : Node
    {
        /// <summary>
        /// Button animations use 0.3 seconds, the same slide time that Tab uses.
        /// </summary>
        public const float Tab_Animation_Time = .3f;

        private Tab _currentTab;
        private Tab _nextTab;

        private bool _opening;
        private bool _closing;
        /// <summary>
        /// A button's slot in the column is the dictionary count at the time SetupTab runs, so the
        /// order of the constructor calls sets the order of the buttons.
        /// </summary>
        private readonly Dictionary<Node, Tab> _buttonToTabs = new Dictionary<Node, Tab>();

        public Action OnHideButtons;
        public Action OnShowButtons;

        public TabController(Vector2 size, GameUI ui)
        {
            Size = size;
            SortFunction = SortFunction.Layer;

            SetupTab(new InventoryTab(size, ui));
            SetupTab(new StatsTab(size));
            SetupTab(new CharactersTab(size));
            SetupTab(new CurrencyTab(size));
            SetupTab(new MapTab(size));
        }

        private void SetupTab(Tab tab)
        {
            tab.Size.Y = Size.Y;
            AddChild(tab);

            var button = tab.CreateButton();
            float button_size = Size.Y * .17f * .5f;
            float button_padding = button_size * .2f;

            button.Size = new Vector2(button_size, button_size);
            button.ParentAnchor = new Vector2(1f, 1f);
            // For a height of 1000, buttons are 85 tall with 17 padding. The first sits at Y -17 -
            // 85*1.15*0.5 = -65.875, and each later one is 97.75 lower.
            button.Position = new Vector3(-button_size * .8f, -button_padding - button_size * 1.15f * (_buttonToTabs.Count + .5f), 0);
            // With layer sorting, buttons sit under the tabs at layer -1; HideButtons raises the
            // active tab's button to layer 1.
            button.Layer = -1;
            button.Touchable = true;
            button.TouchColorShift = true;
            button.OnTouchEnd = ButtonTouchEnded;
            button.SampleState = SampleStates.Point;
            AddChild(button);

            _buttonToTabs.Add(button, tab);
        }

        private void ButtonTouchEnded(Node n, TouchLocation t, bool c)
        {
            if (!c)
                return;

            ButtonTouched(n);
        }

        private void ButtonTouched(Node button)
        {
            var tab = _buttonToTabs[button];

            // Pressing the button of the tab that is already open closes it.
            if (tab == _currentTab)
            {
                CloseTab();
                return;
            }

            OpenTab(tab);
        }

        /// <summary>
        /// Runs both as the Close callback and directly from OpenTab when no tab is open; it opens
        /// the queued tab, if any.
        /// </summary>
        private void CurrentTabClosed()
        {
            _currentTab = null;
            _closing = false;

            if (_nextTab == null)
                return;

            _currentTab = _nextTab;
            _nextTab = null;

            _currentTab.Open(CurrentTabOpened);
            _opening = true;
            HideButtons();
        }

        private void CurrentTabOpened()
        {
            _opening = false;
        }

        private void HideButtons()
        {
            foreach (var button in _buttonToTabs)
            {
                // Stops any earlier show or hide animation before the new one starts.
                button.Key.RemoveAllActions();

                if (button.Value == _currentTab)
                {
                    float scale = button.Value.ButtonScale;
                    float widthMult = button.Value is MapTab ? 2f : 1f;
                    // The map tab's button moves by twice its BackgroundOffset, and every other
                    // button by 15% of its tab's width.
                    float offset = button.Value is MapTab ? button.Value.BackgroundOffset : button.Value.Width * .15f;
                    // Takes the less negative of the two positions. For a non-map tab with Width
                    // 400, a button of 85, scale 1 and a screen width of 1280, these are -425 and
                    // -1169, so -425 is used.
                    float maxPos = Math.Max(
                            -button.Value.Width - button.Key.Size.X + offset * widthMult,
                            -Size.X + button.Key.Size.X * scale * .6f + offset * widthMult);
                    button.Key.RunAction(NodeAction.MoveXTo(
                            maxPos,
                            StepModifier.SmoothStop,
                            Tab_Animation_Time));
                    button.Key.RunAction(NodeAction.ScaleTo(scale, StepModifier.SmoothStop, Tab_Animation_Time));
                    button.Key.Layer = 1;
                }
                else
                {
                    button.Key.RunAction(NodeAction.FadeOut(Tab_Animation_Time * .8f, StepModifier.Linear));
                    // Faded buttons are made untouchable so they cannot be pressed while hidden.
                    button.Key.Touchable = false;
                }
            }

            OnHideButtons?.Invoke();
        }

        private void ShowButtons()
        {
            foreach (var button in _buttonToTabs)
            {
                button.Key.RemoveAllActions();

                if (button.Value == _currentTab)
                {
                    button.Key.RunAction(NodeAction.MoveXTo(-button.Key.Size.X * .8f, StepModifier.SmoothStop, Tab_Animation_Time));
                    button.Key.RunAction(NodeAction.ScaleTo(1, StepModifier.SmoothStop, Tab_Animation_Time));
                    button.Key.Layer = -1;
                }
                else
                {
                    button.Key.RunAction(NodeAction.FadeIn(Tab_Animation_Time * .8f, StepModifier.Linear));
                    button.Key.Touchable = true;
                }
            }

            OnShowButtons?.Invoke();
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);

            // Only the tabs' heights follow a resize; their widths come from each tab's Width.
            Size = new Vector2(width, height);
            foreach (Tab tab in _buttonToTabs.Values)
                tab.Size.Y = height;
        }

        public override void OnDamage()
        {
            // An open inventory tab stays open when damage happens, and base.OnDamage is not
            // called in that case.
            if (_currentTab is InventoryTab)
                return;

            CloseTab();
            base.OnDamage();
        }

        public void CloseTab()
        {
            if (_currentTab == null || _closing)
                return;

            // Clearing _opening lets a tab that is closed partway through opening be opened again.
            _opening = false;
            _closing = true;
            _currentTab.Close(CurrentTabClosed);
            ShowButtons();
        }

        public void OpenTab(Tab tab)
        {
            // Requests made during an opening are dropped. During a closing, only _nextTab is
            // replaced, so the latest request wins.
            if (_opening)
                return;

            _nextTab = tab;

            if (_currentTab != null)
            {
                CloseTab();
                return;
            }

            CurrentTabClosed();
        }

        public void SetBackgroundOffset(float offset)
        {
            // Iterates over a copy of the tab collection.
            foreach (var tab in _buttonToTabs.Values.ToArray())
                tab.SetBackgroundOffset(offset);
        }
    }
}
