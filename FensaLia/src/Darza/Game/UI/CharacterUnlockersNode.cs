/*
 * Shows a "Spirit" icon followed by a numeric count, both sized to a given height. The icon and
 * label are children of this node and are also registered with labelParent through AddDrawOnly.
 * UpdateCharcterUnlockers changes the text and widens Size to fit it. Every late update, the
 * label's Hidden flag is copied from this node.
 */
namespace FensaLia.Darza.Game.UI
{
    using Data;
    using Graphics;
    using Nodes;
    using Nodes.Actions;
    using FensaLia;
    using FensaLia.Darza.Game.Objects;
    using JalbeVia.Structures;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Input.Touch;

    public class CharacterUnlockersNode : Node
    {
        private readonly LabelNode label;

        public CharacterUnlockersNode(float height, Node labelParent)
        {
            var sprite = new ItemObject(TextureManager.GetSprite("Spirit"));
            sprite.ParentAnchor = new Vector2(0, 0.5f);
            sprite.Origin = new Vector2(0, 0.5f);
            sprite.SampleState = SampleStates.Point;
            sprite.ScaleAspectHeight(height);
            this.AddChild(sprite);

            // The icon and label are handed to labelParent as draw-only entries as well as being
            // children here.
            labelParent.AddDrawOnly(sprite);

            // The gap between icon and label is 4 units of the icon's vertical scale.
            var xOffset = 4 * sprite.Scale.Y;

            this.label = new LabelNode();
            this.label.Font = GameFont.Jaunt;
            this.label.ScaleTo(height);
            this.label.Origin = new Vector2(0, 0.5f);
            // The label starts after the icon plus the gap, raised by 6 label-scale units to line
            // up with the icon.
            this.label.Position = new Vector3(sprite.ScaledSize.X + xOffset, -6 * this.label.Scale.Y, 0);
            this.label.ParentAnchor = new Vector2(0, 0.5f);
            this.label.Text = "0";
            this.label.ForceGameObjectDraw = true;
            this.AddChild(this.label);

            labelParent.AddDrawOnly(this.label);

            // Size spans from the icon's left edge to the label's right edge at the given height;
            // UpdateSize keeps this height and only changes the width.
            this.Size = new Vector2(this.label.Position.X + this.label.ScaledSize.X, height);
        }

        public void UpdateCharcterUnlockers(string value)
        {
            this.label.Text = value;
            this.UpdateSize();
        }

        private void UpdateSize()
        {
            this.Size = new Vector2(this.label.Position.X + this.label.ScaledSize.X, this.Size.Y);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // Copying Hidden makes the label disappear together with this node.
            this.label.Hidden = this.Hidden;
        }
    }
}
