/*
 * Plays a one-time title card across the whole scene: a large biome name and a smaller levels line
 * both start transparent and offset, fade in while sliding to their resting spots, hold, then fade
 * out. The levels line starts 0.4 s later and holds 0.4 s less, so both fade sequences end
 * together at 3.3 s. The supplied callback is placed at the end of each of the two fade sequences.
 */
using JalbeVia.Geometry;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using System;
using FensaLia.Nodes.Actions;

namespace FensaLia.Darza.Game.UI
{
    public class BiomeDisplay : GameObjectLayer
    {
        GlowLabel _label;
        GlowLabel _levels;
        float _labelOffset;
        float _levelsOffset;
        private Vector3 _moveVec;

        bool _shouldMoveLevels;

        public BiomeDisplay(Scene scene, string biome, String levelsText, Action callback)
        {
            Size = scene.Size;

            // Start offsets on Y: each label is placed this much lower in Y than its resting spot
            // and MoveYTo adds it back. For example, with a scene 800 high the name starts at 175
            // and ends at 200.
            _labelOffset = 25;
            _levelsOffset = 25;

            _label = new GlowLabel(scene, biome, Color.White, 1);
            _label.Origin = new Vector2(0.5f, 1f);
            _label.Position.Y = scene.Size.Y * 0.25f - _labelOffset;
            _label.SortFunction = SortFunction.Layer;
            // Starts invisible; the fade sequence below brings it in after 0.3 s.
            _label.Alpha = 0;
            AddChild(_label);

            Color glowColor = new Color(192, 192, 192, 255);

            _levels = new GlowLabel(scene, levelsText, glowColor, 0.4f);
            _levels.Origin = new Vector2(0.5f, 1f);
            // The levels line sits half the name's height plus a 25-unit gap lower in Y than the
            // name, minus its own start offset.
            _levels.Position.Y = _label.Position.Y - _label.GetLabelHeight() * 0.5f - 25 - _levelsOffset;
            _levels.SortFunction = SortFunction.Layer;
            _levels.Alpha = 0;
            AddChild(_levels);

            #region Animations
            Angle angle = new Angle(MathHelper.Pi / 2, true);
            _moveVec = new Vector3(angle.Position.X, angle.Position.Y * 15, 0);

            //Label
            _label.RunAction(NodeAction.Sequence(NodeAction.Wait(0.3f),
                                                 NodeAction.FadeIn(0.4f, StepModifier.EaseOut, 1f),
                                                 NodeAction.Wait(2.2f),
                                                 NodeAction.FadeOut(0.4f, StepModifier.EaseIn, 1f),
                                                 NodeAction.RunAction(callback)
                                                 ));
            // The slide runs after the 0.3 s delay for 1 s, ending at 1.3 s, while the fade
            // sequence above lasts 0.3 + 0.4 + 2.2 + 0.4 = 3.3 s.
            _label.RunAction(NodeAction.Sequence(NodeAction.Wait(0.3f),
                                                 NodeAction.MoveYTo(_label.Position.Y + _labelOffset, StepModifier.EaseOut, 1.0f),
                                                 NodeAction.Wait(1.8f)
                                                 ));

            //Levels
            _levels.RunAction(NodeAction.Sequence(NodeAction.Wait(0.3f),
                                                  NodeAction.Wait(0.4f),
                                                  NodeAction.FadeIn(0.4f, StepModifier.EaseOut, 1f),
                                                  NodeAction.Wait(1.8f),
                                                  NodeAction.FadeOut(0.4f, StepModifier.EaseIn, 1f),
                                                  NodeAction.RunAction(callback)
                                                  ));
            // Same slide as the name, delayed to 0.7 s so it ends at 1.7 s; the fade sequence
            // above lasts 0.7 + 0.4 + 1.8 + 0.4 = 3.3 s.
            _levels.RunAction(NodeAction.Sequence(NodeAction.Wait(0.3f),
                                                  NodeAction.Wait(0.4f),
                                                  NodeAction.MoveYTo(_levels.Position.Y + _levelsOffset, StepModifier.EaseOut, 1.0f),
                                                  NodeAction.Wait(1.8f)
                                                  ));
            #endregion


        }
    }
}
