/*
 * Tweens node properties over time: each action has a duration, an easing modifier and a callback
 * that takes an eased step from 0 to 1 and a node. AddToNode records nodes and registers the
 * action once with a node's scene. Update advances one clock shared by all nodes, eases it through
 * ModifyStep and calls the callback per node, ending with step 1 and asking each node to drop the
 * action. Factories build colour, alpha, scale, position and value tweens, several keeping start
 * values in closures that their reset delegate clears. Sequence and RepeatForever drive child
 * callbacks from one outer step.
 */
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using System;
using System.Collections.Generic;

namespace FensaLia.Nodes.Actions
{
    public class NodeAction
    {
        public Scene Scene;

        private static readonly float PI = 3.14159265f;
        /// <summary>
        /// Seconds the action runs; with zero, the first Update already finishes it and sends only
        /// step 1.
        /// </summary>
        private readonly float _duration;
        private readonly Action<float, Node> _action;
        private readonly Action _reset;
        private readonly StepModifier _modifier;
        public string Name;
        private readonly List<NodeInfo> _nodes = new List<NodeInfo>();
        private bool _running = false;
        /// <summary>
        /// One clock for all nodes, so a node attached mid-run starts at the current progress, not
        /// at zero.
        /// </summary>
        private float _time = 0;

        public NodeAction(float duration, StepModifier modifier, Action<float, Node> action, Action reset = null)
        {
            _duration = duration;
            _modifier = modifier;
            _action = action;
            _reset = reset;
        }

        /// <summary>
        /// Clock, nodes and running flag start fresh, but the delegates, and any state they
        /// capture, are shared with the source.
        /// </summary>
        public NodeAction Clone() => new NodeAction(_duration, _modifier, _action, _reset);

        /// <summary>
        /// The node is always recorded; the action is scheduled only when not already running and
        /// the node has a scene that doesn't hold it yet.
        /// </summary>
        public void AddToNode(Node node, string key = null)
        {
            _nodes.Add(new NodeInfo { Key = key, Node = node });
            if (_running)
                return;
            var scene = node.Scene;
            if (scene != null && !scene.ContainsAction(this))
            {
                _running = true;
                scene.AddAction(this);
                Scene = scene;
            }
        }

        /// <summary>
        /// Schedules without attaching a node; until nodes are added, Update advances time but
        /// calls nothing.
        /// </summary>
        public void Run(Scene scene)
        {
            if (_running)
                return;
            Scene = scene;
            scene.AddAction(this);
            _running = true;
        }

        /// <summary>
        /// Rewinds the clock and clears captured state through the reset delegate; attached nodes
        /// and the running flag stay.
        /// </summary>
        public void Reset()
        {
            _time = 0;
            _reset?.Invoke();
        }

        /// <summary>
        /// Removes the first entry for the node and stops; removing the last one also takes the
        /// action out of its scene.
        /// </summary>
        public void RemoveFromNode(Node node)
        {
            for (int i = 0; i < _nodes.Count; i++)
            {
                var n = _nodes[i];
                // Casting to object forces a reference comparison, bypassing any == overload on
                // Node.
                if ((object)n.Node == node)
                {
                    _nodes.RemoveAt(i);
                    if (_nodes.Count == 0)
                    {
                        Scene?.RemoveAction(this);
                        Scene = null;
                        _running = false;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true while running. Example: duration 2 and 0.5 seconds accumulated give 0.25,
        /// eased and sent to every node; at 2 seconds each node gets step 1 and drops the action.
        /// </summary>
        public bool Update(float elapsed)
        {
            _time += elapsed;
            if (_time < _duration)
            {
                float time = ModifyStep(_time / _duration, _modifier);
                for (int i = 0; i < _nodes.Count; i++)
                {
                    var nd = _nodes[i];
                    _action(time, nd.Node);
                }
                return true;
            }
            else
            {
                for (int i = 0; i < _nodes.Count; i++)
                {
                    var nd = _nodes[i];
                    _action(1, nd.Node);
                    nd.Node.RemoveAction(this, nd.Key);
                }
                Scene = null;
                _running = false;
                return false;
            }
        }

        /// <summary>
        /// Maps linear progress onto a curve; every listed curve gives 0 at 0 and 1 at 1. At s =
        /// 0.5, EaseIn, sin(π/2·s), gives about 0.707, EaseOut, 1 − cos(π/2·s), about 0.293, and
        /// EaseInOut 0.5.
        /// </summary>
        public static float ModifyStep(float step, StepModifier modifer)
        {
            switch (modifer)
            {
                case StepModifier.EaseIn:
                    return (float)Math.Sin((PI * 0.5f * step));
                case StepModifier.EaseOut:
                    return (float)Math.Sin((PI * 0.5f * step - PI * 0.5f)) + 1f;
                case StepModifier.EaseInOut:
                    return 0.5f + 0.5f * (float)Math.Sin(PI * step - PI * 0.5f);
                case StepModifier.BounceOut:
                    {
                        float n1 = 7.5625f;
                        float d1 = 2.75f;

                        // Four parabolas with n1 = d1², each equal to 1 at its ends: the first
                        // reaches 1 at s ≈ 0.364, the others dip to 0.75, 0.9375 and 0.984375 at
                        // their centres. The compound assignment runs before the second read of
                        // step, so each branch squares the shifted value.
                        if (step < 1 / d1)
                            return n1 * step * step;
                        else if (step < 2 / d1)
                            return n1 * (step -= 1.5f / d1) * step + 0.75f;
                        else if (step < 2.5f / d1)
                            return n1 * (step -= 2.25f / d1) * step + 0.9375f;
                        else
                            return n1 * (step -= 2.625f / d1) * step + 0.984375f;
                    }
                // Point-mirrors BounceOut, so the bounces come at the start.
                case StepModifier.BounceIn:
                    return 1f - ModifyStep(1f - step, StepModifier.BounceOut);
                case StepModifier.EaseSquared:
                    return step * step;
                case StepModifier.EaseCubed:
                    return step * step * step;
                case StepModifier.EaseOutSquared:
                    return 1 - (1 - step) * (1 - step);
                case StepModifier.EaseOutCubed:
                    return 1 - (1 - step) * (1 - step) * (1 - step);
                // Linear and any other value leave the step unchanged.
                default:
                    return step;
            }
        }

        public static NodeAction LerpTo(float duration, StepModifier modifier, Color startingColor, Color endColor)
        {
            return new NodeAction(duration, modifier, (step, node) => node.Color = Node.LerpColor(startingColor, endColor, step)) { Name = "LerpToColor" };
        }

        /// <summary>
        /// Hands the blended colour to the caller instead of setting node.Color.
        /// </summary>
        public static NodeAction LerpTo(float duration, StepModifier modifier, Color startingColor, Color endColor, Action<Color, Node> currentColor)
        {
            return new NodeAction(duration, modifier, (step, node) => currentColor(Node.LerpColor(startingColor, endColor, step), node)) { Name = "LerpToColor" };
        }

        /// <summary>
        /// One equal segment per end colour, the first starting from startingColor and each later
        /// one from the previous end colour; the node is unused. Example with three colours at step
        /// 0.5: index min(2, 1) = 1, local step 0.1667 / 0.3333 = 0.5, halfway from colour 0 to
        /// colour 1. An empty array gives index -1.
        /// </summary>
        public static NodeAction LerpTo(float duration, StepModifier modifier, Color startingColor, Color[] endColors, Action<Color> currentColor)
        {
            return new NodeAction(duration, modifier, (step, node) =>
            {
                var colorIndex = Math.Min((int)(endColors.Length - 1), (int)(step * endColors.Length));
                Color start = startingColor;
                var end = endColors[colorIndex];
                float maxStep = 1f / endColors.Length;
                if (colorIndex > 0 && endColors.Length > 1)
                {
                    start = endColors[colorIndex - 1];
                }
                // Step 1 skips the remainder, which would wrap back to the segment start; for
                // example 1 % 0.5 is 0.
                if (step != 1)
                    step = (step % maxStep) / maxStep;
                currentColor(Node.LerpColor(start, end, step));
            })
            { Name = "LerpToColorArray" };
        }

        public static NodeAction FadeIn(float duration = 0.4f, StepModifier modifier = StepModifier.Linear, float value = 1)
        {
            return new NodeAction(duration, modifier, (step, node) => node.Alpha = step * value) { Name = "FadeIn" };
        }

        /// <summary>
        /// Linear fade from alpha from up to full over duration seconds: a menu that comes in
        /// this way is as opaque as the one its FadeOut takes away.
        /// </summary>
        public static NodeAction FadeIn(float from, float duration) =>
            new NodeAction(duration, StepModifier.Linear, (step, node) => node.Alpha = from + step * (1 - from)) { Name = "FadeInFrom" };

        public static NodeAction FadeOut(float duration, StepModifier modifier = StepModifier.Linear, float value = 1)
        {
            return new NodeAction(duration, modifier, (step, node) => node.Alpha = (1 - step) * value) { Name = "FadeOut" };
        }

        /// <summary>
        /// Alpha goes from to·value down to 0. A three-argument call binds to the overload above,
        /// which needs no default filled in, so to must be passed to reach this one.
        /// </summary>
        public static NodeAction FadeOut(float duration, StepModifier modifier, float value, float to = 1)
        {
            return new NodeAction(duration, modifier, (step, node) => node.Alpha = (to - step * to) * value) { Name = "FadeOutWithTo" };
        }

        /// <summary>
        /// The callback gets the remaining fraction 1 − step before alpha is set from it.
        /// </summary>
        public static NodeAction FadeOut(float duration, StepModifier modifier, Action<float> callback, float value = 1)
        {
            return new NodeAction(duration, modifier, (step, node) => { callback(1 - step); node.Alpha = (1 - step) * value; }) { Name = "FadeOutCallback" };
        }

        public static NodeAction Wait(float duration) => new NodeAction(duration, StepModifier.Linear, (step, node) => { }) { Name = "Wait" };

        /// <summary>
        /// Zero duration, so the first Update completes it and the step-1 call runs the action once
        /// per attached node.
        /// </summary>
        public static NodeAction RunAction(Action action) => new NodeAction(0f, StepModifier.Linear, (step, node) => action?.Invoke());

        public static NodeAction RemoveFromParent() => new NodeAction(0f, StepModifier.Linear, (step, node) => { if (node.Parent == null) return; node.Parent.RemoveChild(node); });

        /// <summary>
        /// Runs children one after another under one linear action whose duration is their sum, so
        /// step times that sum is the elapsed seconds.
        /// </summary>
        public static NodeAction Sequence(params NodeAction[] actions)
        {
            // curAction and lastDur are the child in use and the second it started; nextAction and
            // nextDur are committed only when a new step value arrives, so repeated calls with one
            // step advance the counters once.
            int curAction = 0;
            int nextAction = 0;
            float lastDur = 0;
            float nextDur = 0;
            float duration = 0;
            float lastStep = -1;
            for (int i = 0; i < actions.Length; i++)
            {
                duration += actions[i]._duration;
            }
            return new NodeAction(duration, StepModifier.Linear, (step, node) =>
            {
                if (step != lastStep)
                {
                    curAction = nextAction;
                    lastDur = nextDur;
                }
                if (curAction >= actions.Length)
                    return;
                // Example with children of 1 and 2 seconds: step 0.5 is 1.5 s, so child 0 gets 1
                // and child 1 gets 0.5/2 = 0.25 eased; at step 0.6 child 1 starts from second 1
                // and gets 0.8/2 = 0.4.
                var time = step * duration - lastDur;
                var currentAction = actions[curAction];
                if (time >= currentAction._duration)
                {
                    currentAction._action(1, node);
                    if (step != lastStep)
                    {
                        lastStep = step;
                        nextDur += currentAction._duration;
                        nextAction++;
                    }
                    // Children the elapsed time has passed get step 1 in order and the first
                    // unfinished one gets its eased local step, so none misses its end state in a
                    // long frame; zero-length children always take the finished branch, never
                    // dividing by zero.
                    var i = curAction + 1;
                    var nextNextDur = nextDur;
                    for (; i < actions.Length; i++)
                    {
                        var nextDone = actions[i];
                        var nextTime = step * duration - nextNextDur;
                        if (nextTime >= nextDone._duration)
                        {
                            nextDone._action(1, node);
                            nextNextDur += nextDone._duration;
                        }
                        else
                        {
                            nextDone._action(ModifyStep(nextTime / nextDone._duration, nextDone._modifier), node);
                            break;
                        }
                    }
                    nextDur = nextNextDur;
                    nextAction = i;
                }
                else
                {
                    currentAction._action(ModifyStep(time / currentAction._duration, currentAction._modifier), node);
                }
            }, () =>
            {
                // Rewinds the counters and resets every child so captured start values are read
                // again.
                curAction = 0;
                nextAction = 0;
                lastDur = 0;
                nextDur = 0;
                lastStep = -1;
                for (int i = 0; i < actions.Length; i++)
                {
                    actions[i].Reset();
                }
            });
        }

        /// <summary>
        /// Clones share their delegates, and so their captured state; count 0 gives an empty
        /// sequence that completes at once, and a negative count throws when the array is created.
        /// </summary>
        public static NodeAction Repeat(int count, NodeAction action)
        {
            var actions = new NodeAction[count];
            for (int i = 0; i < count; i++)
            {
                actions[i] = action.Clone();
            }
            return Sequence(actions);
        }

        public static NodeAction RepeatForever(NodeAction action)
        {
            // Ten billion seconds, so the child keeps being called; step times this duration is
            // the elapsed seconds.
            float duration = 10000000000;
            float lastDur = 0;
            return new NodeAction(duration, StepModifier.Linear, (step, node) =>
            {
                var time = step * duration - lastDur;
                if (time < action._duration)
                {
                    action._action(ModifyStep(time / action._duration, action._modifier), node);
                }
                else
                {
                    // A finished cycle sends step 1, resets the child and moves the cycle start on
                    // by one child duration. With a 1-second child: at 1.2 s the start becomes 1,
                    // and a call at 1.3 s gives 0.3; after a long frame it catches up one cycle
                    // per call.
                    lastDur += action._duration;
                    action._action(1, node);
                    action.Reset();
                }
            })
            { Name = "RepeatForever" };
        }

        /// <summary>
        /// Scales relative to the node's current scale: each call divides out the factor applied
        /// last time to that node and multiplies by the new one, so other changes to Scale are
        /// kept. With factor 2: step 0.5 applies 1.5, then step 1 divides by 1.5 and multiplies by
        /// 2.
        /// </summary>
        public static NodeAction ScaleBy(float scale, StepModifier modifer, float duration)
        {
            var lastScaleBy = new Dictionary<Node, float>();
            return new NodeAction(duration, modifer, (step, node) =>
            {
                float last;
                if (!lastScaleBy.TryGetValue(node, out last))
                    last = 1;
                var originalScale = node.Scale / last;
                var current = 1 + (scale - 1) * step;
                lastScaleBy[node] = current;
                node.Scale = originalScale * current;
            }, () => lastScaleBy.Clear())
            { Name = "ScaleBy" };
        }

        /// <summary>
        /// The start scale and the distance to the target are captured on the first call and shared
        /// by later calls until reset; the callback gets the X scale after every step.
        /// </summary>
        public static NodeAction ScaleTo(float scale, StepModifier modifer, float duration, Action<float> callback)
        {
            Vector3? dif = null;
            Vector3? start = null;
            return new NodeAction(duration, modifer, (step, node) =>
            {
                if (dif == null)
                {
                    dif = new Vector3((scale), (scale), (scale)) - node.Scale;
                    start = node.Scale;
                }
                node.Scale = start.Value + dif.Value * step;
                // At completion the scale is set to the exact target so float rounding can't leave
                // it slightly off.
                if (step >= 1)
                {
                    node.Scale = new Vector3((scale), (scale), (scale));
                }
                callback(node.Scale.X);
            }, () => { dif = start = null; })
            { Name = "ScaleToCallback" };
        }

        /// <summary>
        /// Linear ScaleTo.
        /// </summary>
        public static NodeAction ScaleTo(float scale, float duration) => ScaleTo(scale, StepModifier.Linear, duration);

        public static NodeAction ScaleTo(float scale, StepModifier modifer, float duration)
        {
            Vector3? dif = null;
            Vector3? start = null;
            return new NodeAction(duration, modifer, (step, node) =>
            {
                if (dif == null)
                {
                    dif = new Vector3((scale), (scale), (scale)) - node.Scale;
                    start = node.Scale;
                }
                node.Scale = start.Value + dif.Value * step;
                if (step >= 1)
                {
                    node.Scale = new Vector3((scale), (scale), (scale));
                }
            }, () => { dif = start = null; })
            { Name = "ScaleTo" };
        }

        public static NodeAction MoveXTo(float x, StepModifier modifer, float duration)
        {
            // dif = -1 marks that the start position hasn't been read yet; the reset delegate
            // restores that mark.
            float dif = -1;
            float start = 0;
            return new NodeAction(duration, modifer, (step, node) =>
            {
                if (dif == -1)
                {
                    dif = x - node.Position.X;
                    start = node.Position.X;
                }
                node.Position.X = start + dif * step;
                if (step >= 1)
                {
                    node.Position.X = x;
                }
            }, () => { dif = -1f; start = 0; })
            { Name = "MoveXTo" };
        }

        /// <summary>
        /// Linear MoveYTo.
        /// </summary>
        public static NodeAction MoveYTo(float y, float duration) => MoveYTo(y, StepModifier.Linear, duration);

        public static NodeAction MoveYTo(float y, StepModifier modifer, float duration = 0.4f)
        {
            float dif = -1;
            float start = 0;
            return new NodeAction(duration, modifer, (step, node) =>
            {
                if (dif == -1)
                {
                    dif = y - node.Position.Y;
                    start = node.Position.Y;
                }
                node.Position.Y = start + dif * step;
                if (step >= 1)
                {
                    node.Position.Y = y;
                }
            }, () => { dif = -1f; start = 0; })
            { Name = "MoveYTo" };
        }

        public static NodeAction MoveOriginYTo(float y, StepModifier modifer, float duration)
        {
            float dif = -1;
            float start = 0;
            return new NodeAction(duration, modifer, (step, node) =>
            {
                if (dif == -1)
                {
                    dif = y - node.Origin.Y;
                    start = node.Origin.Y;
                }
                node.Origin.Y = start + dif * step;
                if (step >= 1)
                {
                    node.Origin.Y = y;
                }
            }, () => { dif = -1f; start = 0; })
            { Name = "MoveYOriginTo" };
        }

        /// <summary>
        /// The node is unused. At step 1 the callback runs twice, with the interpolated value and
        /// then with to.
        /// </summary>
        public static NodeAction AnimateValue(float from, float to, StepModifier modifer, float duration, Action<float> callback)
        {
            return new NodeAction(duration, modifer, (step, node) =>
            {
                // The step comes already shaped by the modifier; exactly the end value is sent at
                // completion.
                callback.Invoke(from + (to - from) * step);
                if (step >= 1)
                {
                    callback.Invoke(to);
                }
            }, () => { })
            { Name = "AnimateValue" };
        }

        private struct NodeInfo
        {
            public string Key;
            public Node Node;
        }
    }
}
