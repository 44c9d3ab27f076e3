/*
 * Shows a chat bubble above a game object for about 10.4 seconds. The constructor picks a label
 * colour pair from the message prefix or the speaker kind, then runs a fade-in, hold, fade-out and
 * self-removal sequence. SetPosition anchors the node above the followed object on every frame.
 * SizeTo scales the text to the scene height. LateUpdate pulses or cycles the label colour between
 * the pair. Remove clears the followed object's ChatBox reference once the bubble is gone.
 */
using WelleMex.Packets;
using WelleMex.Structures;

using FensaLia.Data;
using JalbeVia.Geometry;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI;
using FensaLia.Darza.Networking;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

using System;
using System.Linq;

using static FensaLia.Graphics.DarzaWindow;

namespace FensaLia.Darza.Game.Objects.Components
{
    public class ChatBox : Node
    {
        private readonly GameObject follow;
        private readonly LabelNode label;
        private Color labelColor;
        private Color labelLerpColor;
        private bool rainbow;
        private int rainbowIndex;
        /// <summary>
        /// Colour cycle for rainbow mode: each step fades from one entry to the next, and the last
        /// entry wraps back to the first.
        /// </summary>
        private static Color[] Rainbow_Colors = new Color[]
        {
            Color.Red,
            Color.Magenta,
            Color.Blue,
            Color.Turquoise,
            Color.Green,
            Color.Yellow
        };

        /// <summary>
        /// Only its X value (11) is used, as padding: it offsets the label and adds 22 to each
        /// dimension of Size.
        /// </summary>
        private readonly Rectangle CenterRect = new Rectangle(11, 11, 2, 2);
        /// <summary>
        /// Colour-cycle clock in seconds. It starts at 1, so the first rainbow step fires after one
        /// second.
        /// </summary>
        private float time = 1f;

        public ChatBox(GameObject follow, string text)
        {
            DisableDraw = true;

            this.follow = follow;
            // Rainbow mode is switched on only for the object whose data id equals this literal,
            // and the prefix and speaker branches below can switch it off again.
            if (follow.Data.Id == "Chad, the Frog")
            {
                rainbow = true;
            }
            label = new LabelNode
            {
                Font = GameFont.Jaunt32,
                Bold = true,
                AllowFormatting = false,
                AllowNewLineCharacter = false,
                Origin = new Vector2(0f, 1f),
                ParentAnchor = new Vector2(0f, 1f),
                Position = new Vector3(CenterRect.X + 4, -CenterRect.X - 13, 0),
                Alignment = Alignment.Center,
                Color = Color.White
            };
            labelColor = Color.White;
            labelLerpColor = UIColors.TextLerp;

            if (rainbow)
            {
                labelColor = Rainbow_Colors[0];
                labelLerpColor = Rainbow_Colors[1];
            }

            Origin = new Vector2(0.5f, 0f);
            if (follow is Entity entity)
            {
                // Only entity speakers are checked here. The party ("/p") and guild ("/g")
                // prefixes are stripped, the remainder is re-split on spaces through StringUtils,
                // and rainbow mode is turned off.
                if (text.StartsWith("/p"))
                {
                    rainbow = false;
                    text = text.Substring(2);
                    text = StringUtils.ToElementsSplitByCharacter(StringUtils.FromElementsSplitByCharacter(text, ' ', a => a).ToArray(), ' ', 1);
                    labelColor = new Color(59, 169, 191);
                    labelLerpColor = new Color(0, 213, 255);
                    label.Color = labelColor;
                }
                else if (text.StartsWith("/g"))
                {
                    rainbow = false;
                    text = text.Substring(2);
                    text = StringUtils.ToElementsSplitByCharacter(StringUtils.FromElementsSplitByCharacter(text, ' ', a => a).ToArray(), ' ', 1);

                    labelColor = ColorUtils.GetColor(8388479);
                    labelLerpColor = ColorUtils.DarkenColor(labelColor, 0.7f);
                    label.Color = labelColor;
                }
                else if (entity.Npc)
                {
                    rainbow = false;
                    Color = new Color(178, 111, 161);
                    labelColor = new Color(255, 165, 231);
                    labelLerpColor = new Color(230, 140, 220);
                    label.Color = labelColor;
                }
                else if (entity is Enemy)
                {
                    rainbow = false;
                    Color = new Color(100, 8, 31);
                    label.Color = new Color(255, 80, 88);
                    labelColor = label.Color;
                    labelLerpColor = new Color(255, 50, 50);
                }
            }

            label.Text = text;
            label.Alpha = 0f;
            label.ForceGameObjectDraw = true;
            AddChild(label);
            // Timeline: fade in over 0.4 s, hold for 9.7 s, fade out over 0.3 s, then Remove,
            // about 10.4 s in all.
            label.RunAction(NodeAction.Sequence(
                NodeAction.FadeIn(0.4f, StepModifier.EaseIn, 1f),
                NodeAction.Wait(9.7f),
                NodeAction.FadeOut(0.3f, StepModifier.EaseOut, 1f),
                NodeAction.RunAction(Remove)
            ));

            // At the same time the label slides 10 units along Y over the 0.4 s of the fade-in.
            label.RunAction(NodeAction.Sequence(
                NodeAction.MoveYTo(label.Position.Y + 10, StepModifier.EaseIn, 0.4f)
            ));
        }

        /// <summary>
        /// Sizes the label to the scene when the node is attached, and SceneResized repeats this on
        /// every resize.
        /// </summary>
        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);
            SizeTo(scene.Size.X, scene.Size.Y);
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
            SizeTo(width, height);
        }

        /// <summary>
        /// Text scale is 2% of the scene height but at least 15, so 1080 gives 21.6 and 600 gives
        /// 15. Paragraphs wrap at 20% of the width, and on mobile the scale is doubled afterwards.
        /// </summary>
        private void SizeTo(float width, float height)
        {
            if (IsMobile)
            {
                label.ScaleTo(System.Math.Max(height * 0.02f, 15));
                label.ScaledParagraphWidth = width * 0.2f;
                label.Scale *= 2;
            }
            else
            {
                label.ScaleTo(System.Math.Max(height * 0.02f, 15));
                label.ScaledParagraphWidth = width * 0.2f;
            }
            label.UpdateLabel();
        }

        /// <summary>
        /// Positions from the followed object rather than from the parent. Its position is rotated
        /// into view, then lifted by the scaled object height, its Z plus behaviour height, and a
        /// small margin.
        /// </summary>
        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
        {
            ExactPosition = position + RotateXYOrigin(follow.Position, rotateSin, rotateCos) * scale;
            ExactPosition.Y += (scale.Z * follow.ObjSize * follow.Data.ObjectHeight) +
                                (follow.Position.Z + follow.BehaviorZHeight) * scale.Y +
                                (scale.Z * 0.1f); //Height guesstimate (+ little bit more so not clipping bars

            _exactScale = Scale;

            var childCount = _children.Count;
            // Size is the label's scaled size plus 11 of padding on each side.
            Size = new Vector2(CenterRect.X * 2 + label.Size.X * label.Scale.X, CenterRect.X * 2 + label.Size.Y * label.Scale.Y);

            for (int i = 0; i < childCount; i++)
            {
                // Children are given no rotation, so the text stays upright.
                _children[i].SetPosition(ExactPosition, 0, 0, 1, _exactScale);
            }
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            var opacity = alpha * Alpha;

            if (Hidden)
                return;

            DrawChildren(renderer, opacity);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // No colour animation runs when the two colours are equal.
            if (labelColor == labelLerpColor)
                return;

            this.time -= time.ElapsedSec;
            // In rainbow mode the clock resets to 0.99 on each step, so it stays within (0, 0.99]
            // while the pair advances. With index 5, the step wraps to 0 and lerps toward index 1.
            if (rainbow && this.time <= 0)
            {
                this.time = 0.99f;
                rainbowIndex++;
                if (rainbowIndex == Rainbow_Colors.Length)
                    rainbowIndex = 0;
                labelColor = Rainbow_Colors[rainbowIndex];
                if (rainbowIndex + 1 == Rainbow_Colors.Length)
                    labelLerpColor = Rainbow_Colors[0];
                else
                    labelLerpColor = Rainbow_Colors[rainbowIndex + 1];
            }

            Color newColor;
            // n is the fractional part of the clock. For non-rainbow text the clock keeps running
            // below zero, and the absolute value keeps n within [0, 1).
            float n = Math.Abs(this.time % 1);
            // Rainbow mode fades one way: the weight 1 − n climbs from about 0.01 to 1, reaching
            // labelLerpColor just before the index advances and makes it the new labelColor.
            if (rainbow)
            {
                //Smooth transition
                newColor = LerpColor(labelColor, labelLerpColor, 1 - n);
            }
            else if (n > 0.5f)
            {
                // Other speakers pulse: the label is fully labelColor at n = 0.5 and moves toward
                // labelLerpColor as n nears 0 or 1. For n = 0.75 the weight is (0.75 − 0.5) × 2 =
                // 0.5.
                newColor = LerpColor(labelColor, labelLerpColor, ((n - 0.5f) * 2));
            }
            else
            {
                newColor = LerpColor(labelLerpColor, labelColor, n * 2);
            }

            label.Color = newColor;
        }

        /// <summary>
        /// Clearing the owner's reference tells the owner that no bubble is showing.
        /// </summary>
        private void Remove()
        {
            RemoveFromParent();
            follow.ChatBox = null;
        }
    }
}
