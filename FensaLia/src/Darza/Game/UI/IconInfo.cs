/*
 * Pairs a sprite looked up by id with a text label to its right, both vertically centred, and
 * keeps the node's Size covering both.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using FensaLia.Nodes;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;

namespace FensaLia.Darza.Game.UI
{
    public class IconInfo : Node
    {
        public ItemObject Icon;
        public LabelNode Label;


        public IconInfo(string id, float height)
        {
            Sprite sprite = TextureManager.GetSprite(id);
            Label = new LabelNode();
            Label.Font = GameFont.Jaunt32;
            // Label text is 80% of the icon height; e.g. height 20 gives a label scaled to 16
            // beside an icon 20 high.
            Label.ScaleTo(height * .8f);
            Label.ForceGameObjectDraw = true;
            Label.Origin = new Vector2(0, 0.5f);
            Label.ParentAnchor = new Vector2(0, 0.5f);
            AddChild(Label);

            Icon = new ItemObject(sprite);
            Icon.ScaleAspectHeight(height);
            Icon.Origin = new Vector2(0, 0.5f);
            Icon.ParentAnchor = new Vector2(0, 0.5f);
            AddChild(Icon);

            // Must follow the icon's creation because UpdateText positions the label from
            // Icon.ScaledSize; the label starts as "0".
            UpdateText("0");

        }

        public void UpdateText(string text)
        {
            Label.Text = text;
            // Re-run on every text change: the label sits 4 units right of the icon, raised by 4 ×
            // its scale, and Size is recomputed from the new label width.
            Label.Position = new Vector3(Icon.ScaledSize.X + 4f, Label.Scale.Y * -4f, 0f);
            Size = new Vector2(Label.Position.X + Label.Size.X, Icon.ScaledSize.Y);
        }
    }
}
