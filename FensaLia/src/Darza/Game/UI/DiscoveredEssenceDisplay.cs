/*
 * Plays a short announcement when an essence type is discovered. A centred caption and the
 * essence's sprite fade in one after the other, hold, and fade out, while the sprite is
 * repositioned against the caption each frame. All sizes come from the scene passed in, so the
 * display is built for that scene's size.
 */
using JalbeVia.Data;
using JalbeVia.Structures;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class DiscoveredEssenceDisplay : Node
    {
        private readonly ItemObject _essence;
        private readonly LabelNode _label;

        public DiscoveredEssenceDisplay(Scene scene, EssenceType essenceType)
        {
            _label = new LabelNode();
            _label.Font = GameFont.Jaunt;
            // The caption is offset by 30% of the scene height from its anchor and is scaled to
            // 7.5% of the scene height.
            _label.Position.Y = scene.Size.Y * 0.30f;
            _label.SortFunction = SortFunction.Layer;
            _label.Alpha = 0;
            _label.ParentAnchor = new Vector2(0.5f, 0.45f);
            _label.Alignment = Alignment.Center;
            _label.ScaledParagraphWidth = scene.Size.X * 0.75f;
            _label.Text = "Discovered\n" + Utils.GetEssenceName(essenceType) + " Essence";
            _label.ScaleTo(scene.Size.Y * 0.075f);

            var layer = new GameObjectLayer();
            layer.ParentAnchor = new Vector2(0.5f, 0f);
            layer.Size = scene.Size;
            AddChild(layer);

            layer.AddChild(_label);

            _essence = new ItemObject();
            _essence.ParentAnchor = new Vector2(0.5f, 0.95f);
            _essence.SetSprite(TextureManager.GetEssence(essenceType), false);
            _essence.ScaleAspectHeight(200);
            _essence.Alpha = 0;
            _essence.AlphaOutline = true;
            layer.AddChild(_essence);

            // The caption waits 0.4 s, fades in, holds for 1.8 s, fades out, then removes itself
            // from the layer, taking 3 s in all. The sprite starts 0.4 s later and holds 0.4 s
            // less, so both finish fading at the 3 s mark.
            _label.RunAction(NodeAction.Sequence(
                NodeAction.Wait(0.4f),
                NodeAction.FadeIn(0.4f, StepModifier.EaseIn),
                NodeAction.Wait(1.8f),
                NodeAction.FadeOut(0.4f, StepModifier.EaseOut),
                NodeAction.RemoveFromParent()
            ));

            _essence.RunAction(NodeAction.Sequence(
                NodeAction.Wait(0.8f),
                NodeAction.FadeIn(0.4f, StepModifier.EaseIn),
                NodeAction.Wait(1.4f),
                NodeAction.FadeOut(0.4f, StepModifier.EaseOut)
            ));
        }

        public override void LateUpdate(ClientTime time)
        {
            // This is recomputed every frame from the caption's current size and offset: Y is
            // minus half the caption's height minus its Y offset.
            if (_essence != null)
            {
                _essence.Position = new Vector3(0,
                    -_label.Size.Y / 2 - _label.Position.Y, 0);
            }
        }
    }
}
