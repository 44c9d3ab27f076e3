/*
 * Covers a scene with a dimmed layer drawn above everything else, showing four dots that fill in
 * from left to right in a repeating cycle. show makes it visible and restarts the dot loops.
 * dismiss hides it and stops them. When visible it takes touches, if blockTouch is set.
 */
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Scenes;

namespace FensaLia.Main.Src.CustomNodes
{
    public class LoadingOverlay : SquareNode
    {
        public bool blockTouch = true;

        private SquareNode[] dots;

        public LoadingOverlay(Scene sc) : base(sc.size)
        {
            color = Color.Black * 0.6f;
            layer = 999999;
            // Starts invisible, and show sets alpha to 1.
            alpha = 0;
            anchorPoint = Vector2.Zero;
            Vector2 center = sc.size * 0.5f;
            float gap = sc.size.X * 0.1f;
            // With gap at 10% of the width, the four dots sit at the centre minus 1.5 and 0.5 gaps
            // and plus 0.5 and 1.5 gaps.
            float xOrigin = center.X - (gap * 1.5f);
            float dotSize = sc.size.Y * 0.0500f;

            dots = new SquareNode[4];
            for (int i = 0; i < dots.Length; i++)
            {
                SquareNode s = new SquareNode(new Vector2(dotSize));
                s.position = new Vector2(xOrigin + (gap * i),
                    center.Y);
                addChild(s);

                dots[i] = s;
                s.alpha = 0;
            }
        }

        public void show()
        {
            // Read on each show, so a change to blockTouch takes effect the next time the overlay
            // is shown.
            touchable = blockTouch;
            alpha = 1;

            for (int i = 0; i < dots.Length; i++)
            {
                // Each loop lasts wait + notWait = 1. Dot i appears after i/4, so dot 0 is almost
                // always lit, dot 3 is lit for the last quarter, and all of them vanish together
                // at the end of the cycle.
                float wait = (float)i / dots.Length;
                float notWait = 1 - wait;

                // Clearing first stops repeated show calls from stacking several loops on one dot.
                dots[i].removeAllActions();
                dots[i].run(GAction.repeatForever(GAction.sequence(
                    GAction.wait(wait),
                    GAction.fadeIn(0, StepType.linear),
                    GAction.wait(notWait),
                    GAction.fadeOut(0, StepType.linear))));
            }
        }

        public void dismiss()
        {
            touchable = false;
            alpha = 0;

            for (int i = 0; i < dots.Length; i++)
            {
                dots[i].removeAllActions();
            }
        }
    }
}
