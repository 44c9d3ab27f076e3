/*
 * Implements a small info button that swaps to a pressed sprite while touched. On release it
 * either opens a tooltip for an object at the touch point or adds a text to MouseInfo, depending
 * on which constructor built it. Its two sprites are static and loaded once for all instances, and
 * any MouseInfo text is removed again when the button leaves the scene.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Darza.Networking;
using FensaLia.Darza.Scenes;
using FensaLia.Nodes;
using FensaLia.Graphics;
using WelleMex.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using static FensaLia.Data.TextureManager;
using FensaLia.Darza.Game.UI.Desktop;

namespace FensaLia.Darza.Game.UI
{
    public class InfoButton : ItemObject
    {
        /// <summary>
        /// Shared by all instances: the first constructor call loads both sprites and later ones
        /// reuse them.
        /// </summary>
        private static Sprite Button;
        private static Sprite Pressed;

        private readonly string _mouseInfo;
        private readonly object _tooltipObject;

        private bool _showingTooltip = false;

        public InfoButton(string tooltip)
        {
            _mouseInfo = tooltip;
            if (Button == null)
                Button = GetInfo();
            if (Pressed == null)
                Pressed = GetInfo(true);

            Touchable = true;
            TouchColorShift = true;

            SetSprite(Button);
        }
        /// <summary>
        /// Object variant: on release a tooltip for this object is created instead of MouseInfo
        /// text.
        /// </summary>
        public InfoButton(object tooltip)
        {
            _tooltipObject = tooltip;
            if (Button == null)
                Button = GetInfo();
            if (Pressed == null)
                Pressed = GetInfo(true);

            Touchable = true;
            TouchColorShift = true;

            SetSprite(Button);
        }

        private void ShowTooltip()
        {
            if (World.Shared == null)
                return;
            _showingTooltip = true;
            World.Shared.ShowTooltip(_tooltipObject);
        }
        public void CloseTooltip()
        {
            _showingTooltip = false;
            World.Shared.CloseTooltip();
        }
        public override void MouseEntered()
        {
            base.MouseEntered();
            if (DarzaWindow.IsMobile)
                return;
        }
        public override void MouseExited()
        {
            base.MouseExited();
            if (DarzaWindow.IsMobile)
                return;
        }
        public override void TouchBegan(TouchLocation touch)
        {
            base.TouchBegan(touch);

            // Size is saved and restored around SetSprite so swapping sprites keeps the button's
            // current size; TouchEnded does the same when swapping back.
            var z = Size;
            SetSprite(Pressed);
            Size = z;
        }
        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);

            var z = Size;
            SetSprite(Button);
            Size = z;

            // Runs whatever contains is, so a release outside the button still opens the tooltip.
            if (_tooltipObject != null)
            {
                // Opened at the touch position on layer 1001 with TouchEndOnNextTap set, doubled
                // in scale, and removed from its parent when its own touch ends.
                var tooltip = World.Shared.CreateTooltipNoMouse(_tooltipObject, touch.Position);
                tooltip.Layer = 1001;
                tooltip.Open();
                tooltip.TouchEndOnNextTap = true;
                tooltip.OnTouchEnd = (n, t, c) =>
                {
                    n.RemoveFromParent();
                };
                tooltip.Scale *= 2;
                Scene.TooltipLayer.AddChild(tooltip);
            }
            if (!string.IsNullOrEmpty(_mouseInfo))
            {
                MouseInfo.AddText(_mouseInfo);
            }
        }
        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            // Undoes the AddText made on release, using the same string.
            if (!string.IsNullOrEmpty(_mouseInfo))
            {
                MouseInfo.RemoveText(_mouseInfo);
            }
        }
    }
}
