/*
 * A label that flips between on and off text when a touch ends with c true, reporting 1 or 0 with
 * true through the delegate.
 */
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.Menus.Settings
{
    public class SwitchNode : LabelNode
    {
        public bool enabled = true;

        public string on = "On";
        public string off = "Off";

        public SwitchNode(float height, bool enabled, UpdateValueDelegate del)
        {
            this.enabled = enabled;
            hAlign = HorizontalAlignment.Left;
            textSize = height;
            touchable = true;
            bold = true;
            text = enabled ? on : off;
            onTouchEnd = (Node n, TouchLocation t, bool c) =>
            {
                if (c)
                {
                    this.enabled = !this.enabled;
                    text = this.enabled ? on : off;
                    del(this.enabled ? 1 : 0, true);
                }
            };
        }

        /// <summary>
        /// Replaces both captions and redraws the current one immediately. The touch handler reads
        /// these fields, so later toggles use the new text.
        /// </summary>
        public void setText(string on, string off)
        {
            this.on = on;
            this.off = off;
            text = enabled ? on : off;
        }
    }
}
