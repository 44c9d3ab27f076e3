/*
 * Displays a chest icon followed by a count label on one line. Both are children of this node and
 * are also registered as draw-only on the given parent. The node's width is kept equal to the
 * label's right edge, and UpdateVaultUnlockers recomputes it after each text change so callers can
 * lay the node out.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using WelleMex.Structures.Guilds;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia;

namespace FensaLia.Darza.Game.UI
{
    	public class VaultUnlockersNode : Node
	{
        private readonly LabelNode label;

        public VaultUnlockersNode(float height, Node labelParent)
        {
            var gchest = new ItemObject(TextureManager.GetSprite("Opened Chest"));
            gchest.ParentAnchor = new Vector2(0,0.5f);
            gchest.Origin = new Vector2(0, 0.5f);
            gchest.SampleState = SampleStates.Point;

            gchest.ScaleAspectHeight(height);
            AddChild(gchest);
            labelParent.AddDrawOnly(gchest);

            // The gap between icon and label grows with the icon's scale; for example, a scale of
            // 2 gives a gap of 8 units.
            var offset = 4 * gchest.Scale.Y;

            label = new LabelNode();
            label.Font = GameFont.Jaunt;
            label.ScaleTo(height);
            label.Origin = new Vector2(0,0.5f);
            // The label is placed after the icon and gap, and its Y is shifted by -6 times its own
            // scale.
            label.Position = new Vector3(gchest.ScaledSize.X + offset, -6 * label.Scale.Y, 0);
            label.ParentAnchor = new Vector2(0,0.5f);
            label.Text = "0";
            label.ForceGameObjectDraw = true;
            AddChild(label);
            labelParent.AddDrawOnly(label);

            // The width covers the icon, the gap and the label, and the height is the value passed
            // in.
            Size = new Vector2(label.Position.X + label.ScaledSize.X, height);
        }

        public void UpdateVaultUnlockers(string value)
        {
            label.Text = value;
            UpdateSize();
        }

        private void UpdateSize()
        {
            Size = new Vector2(label.Position.X + label.ScaledSize.X, Size.Y);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // Because the label is drawn through the other parent, it copies this node's Hidden
            // flag every frame.
            label.Hidden = Hidden;
        }
    }
}
