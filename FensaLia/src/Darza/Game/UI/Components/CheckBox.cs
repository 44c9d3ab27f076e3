/*
 * A touchable row showing a box sprite beside a text label, which flips its Checked flag each time
 * a touch ends inside it. The constructor sizes the sprite to the given height, puts the label to
 * its right and sizes the node to cover both. LateUpdate copies the node's current colour to the
 * label every frame, and TouchEnded swaps the sprite between the two shared box sprites.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Components
{
    public class CheckBox : Node
    {
        /// <summary>
        /// Both sprites are static and shared by every CheckBox; TouchEnded switches between them
        /// rather than building new ones.
        /// </summary>
        private static Sprite Empty = new Sprite(TextureManager.LocalSprites.CheckBoxEmpty,
            TextureManager.LocalTextures.UI, false);
        private static Sprite Filled = new Sprite(TextureManager.LocalSprites.CheckBoxFilled,
            TextureManager.LocalTextures.UI, false);

        public ItemObject CheckBoxSprite;
        public LabelNode Text;
        public bool Checked;

        public CheckBox(string text, float height)
        {
            Touchable = true;
            TouchColorShift = true;
            UseHoverCursor = true;

            CheckBoxSprite = new ItemObject(Empty);
            CheckBoxSprite.Size = new Vector2(height, height);
            CheckBoxSprite.Origin = new Vector2(0, 0.5f);
            CheckBoxSprite.ParentAnchor = new Vector2(0, 0.5f);
            AddChild(CheckBoxSprite);

            Text = new LabelNode();
            Text.Font = GameFont.Jaunt32;
            Text.Text = text;
            Text.Origin = new Vector2(0, 0.5f);
            Text.ParentAnchor = new Vector2(0,0.5f);
            Text.ScaleAspectHeight(height * 0.8f);
            // The label starts right of the box after a gap of 8 and is raised by 3, both
            // multiplied by the box's scale so the spacing follows it.
            Text.Position = new Vector3(CheckBoxSprite.ScaledSize.X + (CheckBoxSprite.Scale.X * 8), CheckBoxSprite.Scale.Y * -3, 0);
            Text.ForceGameObjectDraw = true;
            AddChild(Text);

            // Width runs from the node's left edge to the label's right end, at the given height.
            Size = new Vector2(Text.Position.X + Text.ScaledSize.X, height);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            Text.Color = CurrentColor;
            Text.UpdateLabel();
        }

        public override void TouchEnded(TouchLocation touch, bool contains)
        {
            base.TouchEnded(touch, contains);
            // Toggles only when the touch ends inside the box.
            if (!contains)
                return;
            // Setting Checked from outside leaves the sprite unchanged; only this path keeps the
            // two in step.
            Checked = !Checked;
            if (Checked)
                CheckBoxSprite.SetSprite(Filled, true);
            else
                CheckBoxSprite.SetSprite(Empty, true);
        }
    }
}
