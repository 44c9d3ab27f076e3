/*
 * Shows a countdown number that stays hidden until Reset gives it a duration. Update subtracts
 * frame time from the remaining duration, and LateUpdate then reads it. At zero or below
 * LateUpdate hides the layer; otherwise it compares the rounded-up seconds with the last value
 * shown and, when they differ, rewrites the text and plays a pulse.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using System;

namespace FensaLia.Darza.Game.UI
{
    public class AbilityCooldown : GameObjectLayer
    {
        public LabelNode _label;
        public float _duration = 0f;
        /// <summary>
        /// Last whole-second value written to the label; starting at 0 lets the first positive
        /// ceiling after Reset count as a change.
        /// </summary>
        public int _currentSecond = 0;

        public AbilityCooldown()
        {
            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            _label.SampleState = SampleStates.Linear;
            _label.Outlined = true;
            // _duration is still 0 here, so the text starts as "0" while the layer is hidden.
            _label.Text = GetSeconds().ToString();
            _label.Scale = new Microsoft.Xna.Framework.Vector3(0.45f, 0.45f, 0.45f);
            _label.Position = new Microsoft.Xna.Framework.Vector3(1f, -3f, 0f);
            AddChild(_label);
            Hidden = true;
        }


        public void Reset(float duration)
        {
            _duration = duration;
            Hidden = false;
        }

        /// <summary>
        /// Rounds up, so 2.3 seconds left shows 3 and 0.01 shows 1; the label never reads 0 while
        /// visible.
        /// </summary>
        public int GetSeconds() => (int)Math.Ceiling(_duration);
         

        public override void Update(ClientTime time)
        {
            // No clamp: the value keeps dropping below zero after expiry, which LateUpdate treats
            // as finished.
            _duration -= time.ElapsedSec;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            if (_duration <= 0)
            {
                Hidden = true;
                return;
            }

            int currentSecCache = GetSeconds();
            // 2.9 and 2.1 both give 3, so the text and animation only refresh when the ceiling
            // steps, e.g. from 3 to 2.
            if (currentSecCache != _currentSecond)
            {
                _currentSecond = currentSecCache;
                _label.Text = currentSecCache.ToString();
                DoAnimation();
            }
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            base.Draw(renderer, alpha);
        }

        private void DoAnimation()
        {
            void AnimationDone() { }
            // Scaling by 2.4 then by 1/2.4 returns to the starting scale after 0.45 s; the fade
            // sequence below runs alongside with the same 0.15 s and 0.3 s timing.
            RunAction(NodeAction.Sequence(
                NodeAction.ScaleBy(2.4f, JalbeVia.Structures.StepModifier.EaseOut, 0.15f), 
                NodeAction.ScaleBy(1f / 2.4f, JalbeVia.Structures.StepModifier.EaseIn, (float)0.3)));

            RunAction(NodeAction.Sequence(
                NodeAction.FadeIn(0.15f, JalbeVia.Structures.StepModifier.EaseOut, 1f),
                NodeAction.FadeOut((float)0.3, JalbeVia.Structures.StepModifier.EaseIn, 1f),
                NodeAction.RunAction(AnimationDone)
            ));
        }

    }
}
