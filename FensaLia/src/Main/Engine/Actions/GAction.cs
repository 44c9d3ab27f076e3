/*
 * Builds time-based animations for scene nodes from small stateful actions. A caller steps an
 * action by calling run with the elapsed step. run adds the step to the action's own clock and
 * passes the total elapsed time to the delegate, which returns true when the action is finished.
 * reset zeroes the clock and runs the optional reset delegate, which restores state captured by
 * the factory. Composite actions such as sequence, group and repeatForever turn that total back
 * into per-tick steps for their children and reset the children themselves. Because the state
 * lives in closures, one GAction instance holds the progress of one run.
 */
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FensaLia.Main.Engine.Actions
{
    public class GAction
    {
        RunAction func;
        ResetAction res;
        /// <summary>
        /// Total time accumulated since the last reset. Delegates receive this total, not the step.
        /// </summary>
        float time;

        public GAction(RunAction func, ResetAction res = null)
        {
            this.func = func;
            this.res = res;
        }

        public void reset(Node node)
        {
            time = 0;
            if(res != null)
                res(node);
        }

        /// <summary>
        /// Returns true on the call that finishes the action; resetting it afterwards is up to the
        /// caller.
        /// </summary>
        public bool run(Node node, float step)
        {
            time += step;
            return func(node, time);
        }

        /// <summary>
        /// Finishes on the first run where elapsed time reaches duration; a duration of 0 finishes
        /// on the first call.
        /// </summary>
        public static GAction wait(float duration)
        {
            return new GAction((n, s) =>
            {
                return s >= duration;
            });
        }
        
        /// <summary>
        /// The removal is queued on DispatchQueue rather than done during the node update, and the
        /// action reports done at once. With dispose true the node is disposed instead of only
        /// being detached.
        /// </summary>
        public static GAction removeFromParent(bool dispose = false)
        {
            return new GAction((n, s) =>
            {
                DispatchQueue.dispatch(new QueueBlock(() =>
                {
                    if (dispose)
                        n.dispose();
                    else
                        n.removeFromParent();
                }));
                return true;
            });
        }

        /// <summary>
        /// Emits once, then waits until the particle list is empty. The reset delegate re-arms the
        /// single emit.
        /// </summary>
        public static GAction emit(ParticleSystem sys)
        {
            bool first = true;
            return new GAction((n, s) =>
            {
                if (first)
                {
                    first = false;
                    sys.emit();
                }
                return sys.particles.Count == 0;
            }, (n) => first = true);
        }

        /// <summary>
        /// Start X is read on the first run, not when the action is built, so the move starts
        /// wherever the node is at that moment. Once the eased step reaches 1, X snaps to the
        /// target. Example: moving from 0 to 100 over 2 with linear easing, elapsed 0.5 puts X at
        /// 25.
        /// </summary>
        public static GAction moveToX(float to, float duration, StepType type = StepType.linear)
        {
            float startX = 0.0f;
            bool first = true;
            return new GAction((n, s) =>
            {
                if (first)
                {
                    first = false;
                    startX = n.position.X;
                }
                float range = (to - startX);
                float step = processStep((s / duration), type);
                n.position.X = startX + (range * step);
                if (step >= 1.0f)
                {
                    n.position.X = to;
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Works like moveToX, but on the Y axis.
        /// </summary>
        public static GAction moveToY(float to, float duration, StepType type = StepType.linear)
        {
            float startY = 0.0f;
            bool first = true;
            return new GAction((n, s) =>
            {
                if (first)
                {
                    first = false;
                    startY = n.position.Y;
                }
                float range = (to - startY);
                float step = processStep((s / duration), type);
                n.position.Y = startY + (range * step);
                if (step >= 1.0f)
                {
                    n.position.Y = to;
                    return true;
                }
                return false;
            });
        }

        /// <summary>
        /// Each child gets the time since the previous tick, because each child adds steps to its
        /// own clock. Example: totals of 0.1 and then 0.3 pass steps of 0.1 and 0.2. A finished
        /// child is reset, and the next child starts on the following tick; time left over in that
        /// tick is not passed on. With no actions, the sequence finishes on the first run.
        /// </summary>
        public static GAction sequence(params GAction[] actions)
        {
            int curAction = 0;
            float time = 0.0f;
            return new GAction((n, s) =>
            {
                float ss = (s - time);
                if (curAction < actions.Length)
                {
                    if (actions[curAction].run(n, ss))
                    {
                        actions[curAction].reset(n);
                        curAction++;
                    }
                }
                time = s;
                return curAction == actions.Length;
            }, (n) =>
            {
                curAction = 0;
                time = 0;
            });
        }

        /// <summary>
        /// Every unfinished child gets the same step each tick, and done records the indices of
        /// finished children so they are not run again. The group finishes when every child has
        /// finished; reset restarts all of them.
        /// </summary>
        public static GAction group(params GAction[] actions)
        {
            List<int> done = new List<int>();
            return new GAction((n, s) =>
            {
                for (int i = 0; i < actions.Length; i++)
                {
                    if (!done.Contains(i))
                    {
                        var act = actions[i];
                        if (act.run(n, s))
                        {
                            done.Add(i);
                        }
                    }
                }

                return done.Count == actions.Length;
            }, (n) =>
            {
                done = new List<int>();
                foreach (var act in actions)
                    act.reset(n);
            });
        }

        /// <summary>
        /// Never finishes. off turns the total time into a per-tick step, and the child is reset
        /// each time it completes so that it starts over.
        /// </summary>
        public static GAction repeatForever(GAction action)
        {
            float off = 0.0f;
            return new GAction((n, s) =>
            {
                if (action.run(n, (s - off)))
                {
                    action.reset(n);
                }
                off = s;
                return false;
            }, (n) => off = 0.0f);
        }

        /// <summary>
        /// Alpha follows the eased fraction of duration, so the node ends fully opaque.
        /// </summary>
        public static GAction fadeIn(float duration, StepType type = StepType.linear)
        {
            return new GAction((n, s) =>
            {
                n.alpha = processStep(s / duration, type);
                return n.alpha >= 1.0f;
            });
        }

        public static GAction fadeOut(float duration, StepType type = StepType.linear)
        {
            return new GAction((n, s) =>
            {
                // The fraction is reversed before easing, so with linear easing alpha goes from 1
                // down to 0.
                n.alpha = processStep(1.0f - s / duration, type);
                return n.alpha <= 0.0f;
            });
        }

        /// <summary>
        /// Turns at a constant rate of angle divided by duration, applied to each tick's step; for
        /// example, an angle of 90 over 2 turns 45 per unit of time. Clockwise adds to rotation;
        /// otherwise the turn is subtracted.
        /// </summary>
        public static GAction rotateBy(float angle, float duration, bool clockwise)
        {
            float lastTime = 0.0f;
            return new GAction((n, s) =>
            {
                processStep(s / duration, StepType.linear);
                float dt = (s - lastTime);
                float speed = (angle / duration);
                lastTime = s;
                if (clockwise)
                {
                    n.rotation += (dt * speed);
                }
                else
                {
                    n.rotation -= (dt * speed);
                }
                return s >= duration;
            }, (n) => lastTime = 0.0f);
        }

        public static GAction flash(Color color, float duration)
        {
            // rD, gD and bD are each channel's distance from white, as a fraction of 255.
            float rD = (255 - color.R)/255f;
            float gD = (255 - color.G) / 255f;
            float bD = (255 - color.B) / 255f;
            return new GAction((n, s) =>
            {
                float p = s / duration;
                float d;
                // d rises from 0 to 1 over the first half of the duration and falls back to 0 over
                // the second half.
                if (p < 0.5)
                    d = s / (duration / 2);
                else
                    d = 1 - (s - (duration / 2)) / (duration / 2);
                // The node starts white, reaches the given colour at the midpoint and returns to
                // white. Example: red (255, 0, 0) gives rD 0 and gD, bD 1, so the midpoint colour
                // is (1, 0, 0).
                n.color = new Color(1- (rD * d), 1- (gD * d), 1-(bD * d));
                return p >= 1.0f;
            });
        }

        /// <summary>
        /// The block runs later through DispatchQueue, and the action finishes on its first tick.
        /// </summary>
        public static GAction run(ActionBlock block)
        {
            return new GAction((n,s) =>
            {
                DispatchQueue.dispatch(new QueueBlock(() =>
                {
                    block();
                }));
                return true;
            });
        }

        /// <summary>
        /// The angle is in radians. Radius and start angle are taken from the node's position on
        /// the first run, measured from the origin of its coordinate space. A node without a parent
        /// ends the action at once.
        /// </summary>
        public static GAction orbit(float angle, float duration, bool clockwise = false)
        {
            float start = 0.0f;
            float radius = 0.0f;
            bool first = true;
            return new GAction((n, s) =>
            {
                if (n.parent == null)
                    return true;
                if (first)
                {
                    first = false;
                    radius = n.position.Length();
                    start = (float)Math.Atan2(n.position.Y, n.position.X);
                }
                float p = s / duration;
                // Clockwise subtracts the angle, turning the position the other way around the
                // origin.
                n.position = new Vector2((float)Math.Cos(start + (clockwise ? -angle : angle) * p) * radius,
                    (float)Math.Sin(start + (clockwise ? -angle : angle) * p) * radius);
                return p >= 1.0;
            }, (n) => first = true);
        }

        /// <summary>
        /// Only the X scale changes; Y keeps its current value on every tick.
        /// </summary>
        public static GAction scaleToX(float to, float duration, StepType type = StepType.linear)
        {
            float startScale = 1.0f;
            bool first = true;
            return new GAction((n, s) =>
            {
                if (first)
                {
                    first = false;
                    startScale = n.scale.X;
                }
                float step = processStep(s / duration, type);
                n.scale = new Vector2(startScale + (to - startScale) * step, n.scale.Y);
                return s >= duration;
            }, (n) => first = true);
        }

        /// <summary>
        /// Both axes move to the same target, each from its own starting value.
        /// </summary>
        public static GAction scaleTo(float to, float duration, StepType type = StepType.linear)
        {
            float startXScale = 1.0f;
            float startYScale = 1.0f;
            bool first = true;
            return new GAction((n, s) =>
            {
                if (first)
                {
                    first = false;
                    startXScale = n.scale.X;
                    startYScale = n.scale.Y;
                }
                float step = processStep(s / duration, type);
                n.scale = new Vector2(startXScale + (to - startXScale) * step, startYScale + (to - startYScale) * step);
                return s >= duration;
            }, (n) => first = true);
        }

        /// <summary>
        /// The step is clamped to 0..1 before easing. At 0.5, easeInSin gives about 0.707;
        /// easeOutSin gives about 0.293, since it equals 1 minus cos(step·π/2); easeInOutSin gives
        /// 0.5, since it equals 0.5 minus cos(step·π)/2. All three map 0 to 0 and 1 to 1.
        /// </summary>
        public static float processStep(float step, StepType type)
        {
            if (step < 0.0f)
                step = 0.0f;
            if (step > 1.0f)
                step = 1.0f;
            switch (type)
            {
                case StepType.linear:
                    return step;
                case StepType.easeInSin:
                    return (float)Math.Sin(step * (Math.PI * 0.5));
                case StepType.easeOutSin:
                    return 1.0f + (float)Math.Sin((step * (Math.PI * 0.5)) + (Math.PI * 1.5));
                case StepType.easeInOutSin:
                    return 0.5f + (float)Math.Sin((step * Math.PI) - (Math.PI * 0.5)) / 2.0f;
            }
            // Any other StepType returns the clamped step unchanged.
            return step;
        }
    }
}
