/*
 * Turns a single touch inside its rectangle into a direction. The first touch fixes a start point,
 * and later moves give value as the angle from that start to the finger. The anchor, line and
 * point nodes draw the stick when the settings allow it. active becomes true only after the finger
 * has moved more than 10 pixels from the start, and touchEnded resets everything when that same
 * touch lifts. Starting a touch also closes any open tab and tooltip in the GameScene.
 */
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Main.Src.GameScenes;

namespace FensaLia.Main.Src.CustomNodes
{
    public class JoyStick : Node
    {
        public Engine.Angle value;
        public Vector2 size;

        private SquareNode anchor;
        private SquareNode line;
        private SquareNode point;

        public bool active;

        private Vector2 start;

        /// <summary>
        /// -1 means no touch is being tracked. While a touch is tracked, any other touch is
        /// ignored.
        /// </summary>
        private int touchId = -1;

        public JoyStick(Vector2 size)
        {
            this.size = size;

            value = new Engine.Angle(0, false);

            touchable = true;
            // Both round parts are 5% of the screen width, and the line starts 8 units thick with
            // its origin at its left end.
            float cradius = MainGame.ScreenSize.X * 0.05f;
            var outerSize = new Vector2(cradius, cradius);
            anchor = new SquareNode(outerSize);
            anchor.hidden = true;
            addChild(anchor);
            point = new SquareNode(outerSize);
            anchor.addChild(point);
            line = new SquareNode(new Vector2(1, 8));
            line.anchorPoint = new Vector2(0, 0.5f);
            anchor.addChild(line);
        }

        public override void touchBegan(TouchLocation touch)
        {
            base.touchBegan(touch);

            if (touchId == -1)
            {
                touchId = touch.Id;
                start = touch.Position;

                // The anchor is placed where the finger went down, and later positions are taken
                // relative to it.
                anchor.position = fromScene(touch.Position);
                anchor.hidden = !Src.Menus.Settings.Settings.draw_joysticks;

                calculate(touch.Position);

                if (scene != null)
                {
                    // The scene is taken to be a GameScene whenever it is non-null.
                    GameScene s = scene as GameScene;
                    if (s.tabs.tabOpen)
                    {
                        s.tabs.closeTab(() => { });
                    }
                    s.closeTooltip();
                }
            }
        }

        public override void touchMoved(TouchLocation touch)
        {
            base.touchMoved(touch);

            if (touch.Id == touchId)
            {
                calculate(touch.Position);
                // The stick only counts as active once it has moved more than 10 pixels from the
                // start, so small taps do not move anything.
                active = Vector2.Distance(touch.Position, start) > 10;
            }
        }

        private void calculate(Vector2 cur)
        {
            point.position = anchor.fromScene(cur);

            Vector2 temp = cur - start;
            value = new Engine.Angle(temp);
            line.size.X = temp.Length();
            line.rotation = value.radians;
        }

        public override void touchEnded(TouchLocation touch, bool contains)
        {
            base.touchEnded(touch, contains);

            if (touch.Id == touchId)
            {
                touchId = -1;
                anchor.hidden = true;
                active = false;
            }
        }

        /// <summary>
        /// A plain axis-aligned box from position to position plus size times scale, ignoring the
        /// anchor point. Edges are excluded: with position (0,0) and size (100,200), the point
        /// (0,50) is outside.
        /// </summary>
        public override bool contains(Microsoft.Xna.Framework.Vector2 point)
        {
            Vector2 s = size * scale;

            if (point.X > position.X && point.X < position.X + s.X &&
                point.Y > position.Y && point.Y < position.Y + s.Y)
            {
                return true;
            }

            return false;
        }
    }
}
