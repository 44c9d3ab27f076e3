/*
 * Shows a radial menu of up to eight emotes around a dark, translucent backdrop. Build reads the
 * eight saved emote slots, skips empty (-1) or unknown ids, and animates each emote from the
 * centre out to a point on a circle. Close plays these animations in reverse, marks each node Dead
 * so hover scaling stops, shrinks the backdrop and removes the wheel after a short delay; leaving
 * the scene fires OnClose. Closing and SentCommand are read and set by EmoteWheelNode, so the
 * wheel closes once and sends at most one emote command.
 */
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using System;
using XnaVector2 = Microsoft.Xna.Framework.Vector2;
using XnaVector3 = Microsoft.Xna.Framework.Vector3;

namespace FensaLia.Darza.Game.UI.Menus.Emotes
{
    public class EmoteWheel : Node
    {
        /// <summary>
        /// Indexed by slot number minus one; entries stay null for slots Build skips, so every
        /// reader checks for null.
        /// </summary>
        public EmoteWheelNode[] Emotes;
        public Action OnClose;
        public bool Closing, SentCommand;
        private GameObjectLayer _gol;
        private SpriteNode _background;
        private LabelNode _emotesLabel;

        public EmoteWheel(XnaVector2 size) : base()
        {
            // The initial scale applies a 1.5 factor to the UI scale for this height; SceneResized
            // later recomputes it with a 1.25 factor.
            Scale = GameUI.GetUiScale(size.Y) * 1.5f;
            Size = size;
            Emotes = new EmoteWheelNode[8];
            _background = new(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Ground_Shadow);
            _background.ScaleAspectHeight(250);
            // GrowScale keeps the full-size scale so the backdrop can start at zero and animate up
            // to it in Build.
            _background.GrowScale = _background.Scale.X;
            _background.Color = Color.Black * 0.7f;
            _background.Scale = XnaVector3.Zero;
            AddChild(_background);

            _gol = new();
            _gol.Layer = 100000;
            AddChild(_gol);

            _emotesLabel = new();
            _emotesLabel.Font = GameFont.Jaunt;
            _emotesLabel.Text = "Emotes";
            _emotesLabel.ForceGameObjectDraw = true;
            _emotesLabel.ScaleAspectHeight(size.Y * 0.005f);
            _emotesLabel.Origin = new(0.5f, 0);
            _background.AddChild(_emotesLabel);
            // The label is a child of the backdrop, so it scales with it, and it is also
            // registered with the layer through AddDrawOnly.
            _gol.AddDrawOnly(_emotesLabel);

            Build();
            ParentAnchor = new XnaVector2(0.5f, 0.5f);
        }

        public void Build()
        {
            for (int i = 0; i < Emotes.Length; i++)
            {
                // Saved emote slots are numbered from 1, so loop index 0 reads slot 1.
                var id = Prefs.get_emote(i + 1);
                if(id != -1 && GameData.Shared.Items.ContainsKey((short)id))
                {
                    var item = GameData.Shared.Items[(short)id];
                    var emote = new EmoteWheelNode(this, (short)id, new Animation(item.File, item.Textures[0], item, false));
                    // The angle starts at π/2 and steps back by π/4 per slot: i=0 is 90°, i=2 is
                    // 0°, i=4 is -90°, and eight slots cover the full circle.
                    var angle = MathHelper.PiOver2 - MathHelper.PiOver4 * i;
                    var length = 75;
                    // Target offset on a radius of 75, e.g. i=2 gives (75, 0, 0) and i=0 gives
                    // about (0, 75, 0).
                    var final = new XnaVector3(MathF.Cos(angle), MathF.Sin(angle), 0) * length;
                    emote.ScaleAspectHeight(40);
                    emote.GrowScale = emote.Scale.X;
                    emote.Scale = new XnaVector3(0);
                    emote.Alpha = 1;
                    // Each emote starts at scale zero and pops up to GrowScale in 0.2 s, while X
                    // and Y move to the target separately over 0.4 s, all with bounce easing.
                    emote.RunAction(NodeAction.Sequence(
                        NodeAction.Wait(i * 0),
                        NodeAction.ScaleTo(emote.GrowScale, StepModifier.EaseOutBounce, 0.2f)));
                    emote.RunAction(NodeAction.Sequence(
                        NodeAction.Wait(i * 0),
                        NodeAction.MoveYTo(final.Y, StepModifier.EaseOutBounce, 0.4f)));
                    emote.RunAction(NodeAction.Sequence(
                        NodeAction.Wait(i * 0),
                        NodeAction.MoveXTo(final.X, StepModifier.EaseOutBounce, 0.4f)));
                    _gol.AddChild(emote);
                    Emotes[i] = emote;
                }
            }
            
            // Clears any running backdrop action, such as a close shrink, before growing it to
            // full size.
            _background.RemoveAllActions();
            _background.RunAction(NodeAction.ScaleTo(_background.GrowScale, StepModifier.EaseOutBounce, 0.2f));
        }

        protected override void OnRemoveFromScene(Scene scene)
        {
            base.OnRemoveFromScene(scene);
            // OnClose fires whenever the wheel leaves the scene, including after the delayed
            // removal that Close schedules.
            OnClose?.Invoke();
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }

        public void Close()
        {
            // The guard makes repeated calls do nothing; EmoteWheelNode also checks Closing to
            // ignore touches during the collapse.
            if (Closing) return;
            Closing = true;

            for (int i = 0; i < Emotes.Length; i++)
            {
                var emote = Emotes[i];
                if(emote != null)
                {
                    // Dead turns Grow and Shrink into no-ops, so hover events cannot replace the
                    // collapse animation.
                    emote.Dead = true;
                    emote.RemoveAllActions();
                    emote.RunAction(NodeAction.Sequence(
                        NodeAction.Wait(i * 0),
                        NodeAction.ScaleTo(0, StepModifier.EaseInBounce, 0.2f)));
                    emote.RunAction(NodeAction.Sequence(
                        NodeAction.Wait(i * 0),
                        NodeAction.MoveYTo(-emote.Position.Y, StepModifier.EaseInBounce, 0.4f)));
                    emote.RunAction(NodeAction.Sequence(
                        NodeAction.Wait(i * 0),
                        NodeAction.MoveXTo(-emote.Position.X, StepModifier.EaseInBounce, 0.4f)));
                }
            }

            _background.RemoveAllActions();
            _background.RunAction(NodeAction.Sequence(
                NodeAction.ScaleTo(0, StepModifier.EaseInBounce, 0.2f),
                NodeAction.RemoveFromParent()));

            // The wheel removes itself after 0.25 s, which triggers OnRemoveFromScene and then
            // OnClose.
            RunAction(NodeAction.Sequence(
                NodeAction.Wait(0.25f),
                NodeAction.RemoveFromParent()));
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
            Scale = GameUI.GetUiScale(height) * 1.25f;
        }
    }
}
