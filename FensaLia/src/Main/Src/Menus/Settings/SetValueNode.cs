/*
 * A slider built from a ProgressBar and a draggable knob sprite. Dragging clamps the knob to the
 * bar, sets the bar's fill from the knob's x and reports the value through update with false.
 * Releasing reports the value again with true.
 */
using System;
using System.Linq;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.CustomNodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.Menus.Settings
{
    // value from 0 <-> 1 of the set value
    /// <summary>
    /// Horizontal slider with a knob; value stays between 0 and 1 of the bar's width.
    /// </summary>
    public class SetValueNode : Node
    {
        /// <summary>
        /// Read back from bar after each drag, so it holds whatever bar.set stored.
        /// </summary>
        public float value;

        public SetValueNode(float width, float value, UpdateValueDelegate update)
        {
            this.value = value;
            ProgressBar bar = new ProgressBar(width, Color.White);
            // Centering the bar at width / 2 lines its span up with knob positions from 0 to
            // width, where position.X is value * width.
            bar.position.X = width / 2.0f;
            bar.set(value);
            addChild(bar);

            SpriteNode btn = new SpriteNode(TextureLibrary.Button);
            btn.scale = new Vector2(bar.size.Y * 1.2f / btn.texture.Height);
            btn.position.X = value * width;
            btn.touchable = true;
            btn.color = Color.LightGray;
            btn.onTouchBegan = (Node n, TouchLocation t) =>
            {
                btn.scale = new Vector2(bar.size.Y * 1.4f / btn.texture.Height);
            };
            btn.onTouchMoved = (Node n, TouchLocation t) =>
            {
                // The touch is mapped with fromScene and clamped to 0..bar width. With a width of
                // 200, a touch at 250 pins the knob at 200 and the value becomes 1.
                btn.position.X = Math.Min(Math.Max(fromScene(t.Position).X, 0), bar.size.X);
                bar.set((btn.position.X / bar.size.X));
                this.value = bar.value;
                update(this.value, false);
            };
            btn.onTouchEnd = (Node n, TouchLocation t, bool c) =>
            {
                btn.scale = new Vector2(bar.size.Y * 1.2f / btn.texture.Height);
                update(this.value, true);
            };
            addChild(btn);
        }
    }
}
