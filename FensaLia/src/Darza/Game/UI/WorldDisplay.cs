/*
 * Shows a world's name, level range and quote as three glowing labels that fade in one after
 * another, hold, and finish fading out together. Each label starts transparent, 25 units below its
 * resting Y, and runs two actions side by side: a timed fade sequence that ends by calling the
 * callback, and a move to its resting Y. SetPosition replaces the inherited placement: it ignores
 * rotation and uses an origin based on the window size plus a clamped UI scale.
 */
using System;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Data.Entities;
using Microsoft.Xna.Framework;
using FensaLia.Darza.Game.Objects.Entities;
using JalbeVia.Structures;
using JalbeVia.Tools;
using JalbeVia.Geometry;

namespace FensaLia.Darza.Game.UI
{
    public class WorldDisplay : GameObjectLayer
    {
        private GlowLabel _label;
        private GlowLabel _levels;
        private GlowLabel _quote;

        private const float Label_Offset = 25f;
        private const float Levels_Offset = 25f;
        private const float Quote_Offset = 25f;
        Vector3 _moveVec;

        bool _shouldMoveLevels;

        public WorldDisplay(Scene scene, string name, string levelsText, string quote, Action callback)
        {
            Size = scene.Size;

            _label = new GlowLabel(scene, name, Color.White);
            _label.Origin = new Vector2(0.5f, 1);
            // This is the resting Y minus the offset; the move action below raises the label by
            // Label_Offset.
            _label.Position.Y = scene.Size.Y * 0.375f -  Label_Offset;
            _label.SortFunction = SortFunction.Layer;

            _label.Alpha = 0;
            AddChild(_label);

            Color lvlColor = new Color(192, 192, 192, 255);
            _levels = new GlowLabel(scene, levelsText, lvlColor, 0.4f);
            _levels.Origin = new Vector2(0.5f, 1);
            // Each lower label sits below the one above it by half the upper label's height plus a
            // fixed share of the scene height.
            _levels.Position.Y = _label.Position.Y - _label.GetLabelHeight() * 0.5f - scene.Size.Y * 0.03f - Levels_Offset;
            _levels.SortFunction = SortFunction.Layer;
            _levels.Alpha = 0;

            AddChild(_levels);

            _quote = new GlowLabel(scene, quote, UIColors.DungeonText, 0.7f);

            _quote.Origin = new Vector2(0.5f, 1);
            _quote.Position.Y = _levels.Position.Y - _levels.GetLabelHeight() * 0.5f - scene.Size.Y * 0.4375f - Quote_Offset;
            _quote.SortFunction = SortFunction.Layer;
            _quote.Alpha = 0;

            AddChild(_quote);
            
            var dir = new Angle((float)Math.PI / 2, true);

            var calc= new Vector3(dir.Position.X, dir.Position.Y * 15, 0);
            _moveVec = calc;

            // The full timeline is 0.4 + 0.4 + 3.8 + 0.4 = 5 seconds. The other two labels use
            // 0.8/3.4 and 1.0/3.2, so all three finish fading at 5 seconds.
            _label.RunAction(NodeAction.Sequence(
                NodeAction.Wait(0.4f),
                NodeAction.FadeIn(0.4f, StepModifier.EaseOut),
                NodeAction.Wait(3.8f),
                NodeAction.FadeOut(0.4f, StepModifier.EaseIn),
                NodeAction.RunAction(callback)));

            _label.RunAction(NodeAction.Sequence(
                NodeAction.Wait(0.4f),
                NodeAction.MoveYTo(_label.Position.Y + Label_Offset, StepModifier.EaseOut)));


            // This sequence also ends by running callback, so callback is called once per label,
            // three times in all.
            _levels.RunAction(NodeAction.Sequence(
                NodeAction.Wait(0.8f),
                NodeAction.FadeIn(0.4f, StepModifier.EaseOut),
                NodeAction.Wait(3.4f),
                NodeAction.FadeOut(0.4f, StepModifier.EaseIn),
                NodeAction.RunAction(callback)));
        _levels.RunAction(NodeAction.Sequence(
                NodeAction.Wait(0.8f),
                NodeAction.MoveYTo(_levels.Position.Y + Levels_Offset, StepModifier.EaseOut)));

            _quote.RunAction(NodeAction.Sequence(
                NodeAction.Wait(1f),
                NodeAction.FadeIn(0.4f, StepModifier.EaseOut),
                NodeAction.Wait(3.2f),
                NodeAction.FadeOut(0.4f, StepModifier.EaseIn),
                NodeAction.RunAction(callback)));
        _quote.RunAction(NodeAction.Sequence(
                NodeAction.Wait(1f),
                NodeAction.MoveYTo(_quote.Position.Y + Quote_Offset, StepModifier.EaseOut)));
        }

        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
        {
            // The UI scale is limited to the range 0.8 to 1: a UI scale of 0.6 becomes 0.8, and
            // 1.3 becomes 1.
            var scaleVec = GameUI.GetUiScale(DarzaWindow.Height);
            var dungScaleMod = Utils.Clamp(scaleVec.X, .8f, 1f);
		    
            Scale = new Vector3(dungScaleMod);
            
            // The anchor is the window's horizontal center at 47.5% of its height, then rotated
            // and scaled by the parent's values.
            Vector3 origin = new Vector3(DarzaWindow.Width * 0.5f, DarzaWindow.Height * 0.475f, 0f);

            ExactPosition = position + RotateXYOrigin(origin, rotateSin, rotateCos) * scale;

            _exactScale = scale * Scale;

            for (int index = 0, length = _children.Count; index < length; ++index)
            {
                Node child = _children[index];
                // Children receive sin 0 and cos 1, so none of them inherit rotation.
                child.SetPosition(ExactPosition, 0f, 0f, 1f, _exactScale);
            }
        }
    }

}
