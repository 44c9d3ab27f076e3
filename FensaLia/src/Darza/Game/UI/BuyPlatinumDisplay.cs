/*
 * Shows the player's platinum amount as a fixed-height row: an icon, a numeric label and a plus
 * button. Layout runs left to right, and each element is placed from the scaled width of the one
 * before it. UpdateDisplay sets the text, then UpdateSize moves the button after the new label
 * width and recomputes Size. Pressing the button opens a PlatinumProducts screen on top of the
 * scene, but the constructor leaves the button hidden.
 */
namespace FensaLia.Darza.Game.UI
{
    using Data;
    using Graphics;
    using Nodes;
    using FensaLia;
    using FensaLia.Darza.Game.Objects;
    using FensaLia.Darza.Game.UI.Products;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input.Touch;

    public class BuyPlatinumDisplay : Node
    {
        private readonly ItemObject platinumSprite;
        private readonly LabelNode platinumLabel;
        private readonly SpriteNode buyPlatinumButton;
        private readonly GameObjectLayer gol;

        /// <summary>
        /// Horizontal gap used between the icon and the label, and between the label and the
        /// button; it is set once from the icon's scale and reused by UpdateSize.
        /// </summary>
        private float xOffset;

        public BuyPlatinumDisplay(float height)
        {
            this.gol = new GameObjectLayer();
            this.AddChild(this.gol);

            // The label is scaled to 92.8% of the row height, so a height of 40 gives a label
            // height of about 37.1.
            var itemHeight = height * 0.928f;

            this.platinumSprite = new ItemObject(TextureManager.GetSprite("Buy Platinum"));
            this.platinumSprite.ParentAnchor = new Vector2(0, 0.5f);
            this.platinumSprite.Origin = new Vector2(0, 0.5f);
            this.platinumSprite.SampleState = SampleStates.Point;
            this.platinumSprite.ScaleAspectHeight(height);
            this.gol.AddChild(this.platinumSprite);

            // The gap is one unit of the icon's vertical scale, so it grows and shrinks with the
            // row height.
            this.xOffset = 1f * this.platinumSprite.Scale.Y;

            this.platinumLabel = new LabelNode();
            this.platinumLabel.Font = GameFont.Jaunt;
            this.platinumLabel.ScaleTo(itemHeight);
            this.platinumLabel.Origin = new Vector2(0, 0.5f);
            // The label starts right after the icon plus the gap, and is nudged up by 6
            // label-scale units to line up with the icon.
            this.platinumLabel.Position = new Vector3(this.platinumSprite.ScaledSize.X + xOffset, -6 * this.platinumLabel.Scale.Y, 0);
            this.platinumLabel.ParentAnchor = new Vector2(0, 0.5f);
            this.platinumLabel.Text = "0";
            this.gol.AddChild(this.platinumLabel);

            this.buyPlatinumButton = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.PlusButton);
            this.buyPlatinumButton.Touchable = true;
            this.buyPlatinumButton.Origin = new Vector2(0, 0.5f);
            this.buyPlatinumButton.ParentAnchor = new Vector2(0, 0.5f);
            this.buyPlatinumButton.SampleState = SampleStates.Point;
            this.buyPlatinumButton.ScaleAspectHeight(height * 0.75f);
            // The button sits after the label's current scaled width; this is the same formula
            // UpdateSize uses whenever the text changes.
            this.buyPlatinumButton.Position.X = this.platinumLabel.Position.X + this.platinumLabel.ScaledSize.X + xOffset;
            this.buyPlatinumButton.OnMouseEntered += n => ((SpriteNode)n).SetCoords(TextureManager.LocalSprites.PlusButton_Highlighted);
            this.buyPlatinumButton.OnMouseExited += n => ((SpriteNode)n).SetCoords(TextureManager.LocalSprites.PlusButton);
            this.buyPlatinumButton.OnTouchEnd = (n, t, c) =>
            {
                // c is whether the touch ended inside the button; a release outside it opens
                // nothing.
                if (!c) return;

                var scene = new PlatinumProducts(this.Scene.Size);
                // Layer 1000 keeps the products screen above the other screens in Scene.Screens.
                scene.Layer = 1000;
                this.Scene.Screens.AddChild(scene);
            };
            this.AddChild(this.buyPlatinumButton);

            // The first Size stops at the label's right edge and leaves out the button; after the
            // first UpdateDisplay, Size reaches the button's right edge.
            this.Size = new Vector2(this.platinumLabel.Position.X + this.platinumLabel.ScaledSize.X, height);
            // The object layer is kept the same size as this node so its children anchor against
            // the same box.
            this.gol.Size = this.Size;

            // The button is still positioned and counted by UpdateSize while hidden, so it takes
            // up width even though it is not drawn.
            this.buyPlatinumButton.Hidden = true;
        }

        /// <summary>
        /// Call this each time the amount changes, because the label width depends on the text and
        /// everything to its right is laid out from it.
        /// </summary>
        public void UpdateDisplay(string value)
        {
            this.platinumLabel.Text = value;
            this.UpdateSize();
        }

        private void UpdateSize()
        {
            this.buyPlatinumButton.Position.X = this.platinumLabel.Position.X + this.platinumLabel.ScaledSize.X + xOffset;
            // Width runs to the end of the button; the height set in the constructor is kept.
            this.Size = new Vector2(this.buyPlatinumButton.Position.X + this.buyPlatinumButton.ScaledSize.X, this.Size.Y);
            this.gol.Size = this.Size;
        }
    }
}
