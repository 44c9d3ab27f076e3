/*
 * Lays out a platinum icon with a text amount to its right. It keeps the node's width, and the
 * GameObjectLayer's size, matched to the label whenever the amount text changes.
 */
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI;

public class PlatinumDisplay : Node {

	private readonly LabelNode platinumLabel;

	private readonly GameObjectLayer gol = new();

	public PlatinumDisplay(float height, Node labelParent) {
		SpriteNode platinumSprite = new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Platinum));
		platinumSprite.ParentAnchor = new Vector2(0f, 0.5f);
		platinumSprite.Origin = new Vector2(0f, 0.5f);
		platinumSprite.SampleState = SampleStates.Point;
		platinumSprite.ScaleAspectHeight(height);
		AddChild(platinumSprite);

		// The gap between icon and text scales with the icon: four units times the icon's vertical
		// scale.
		float padding = 4 * platinumSprite.Scale.Y;

		platinumLabel = new LabelNode();
		platinumLabel.Font = GameFont.Jaunt;
		platinumLabel.ScaleTo(height);
		platinumLabel.Origin = new Vector2(0f, 0.5f);
		// The label starts to the right of the icon plus the padding. It is offset vertically by
		// -6 units times its own scale.
		platinumLabel.Position = new Vector3((platinumSprite.ScaledSize.X + padding), -6f * platinumLabel.Scale.Y, 0f);
		platinumLabel.ParentAnchor = new Vector2(0f, 0.5f);
		platinumLabel.Text = "0";
		platinumLabel.ForceGameObjectDraw = true;
		AddChild(platinumLabel);

		// The label stays a child here but is also handed to labelParent for drawing.
		labelParent.AddDrawOnly(platinumLabel);

		// Width runs from the icon's left edge to the label's right end, and height is the
		// requested height.
		Size = new Vector2(platinumLabel.Position.X + platinumLabel.ScaledSize.X, height);
		gol.Size = Size;
	}

	/// <summary>
	/// Callers pass already formatted text. Width is recomputed because the label's size follows
	/// its text.
	/// </summary>
	public void UpdatePlatinum(string value) {
		platinumLabel.Text = value;
		UpdateSize();
	}

	private void UpdateSize() {
		// Height stays fixed, so only the width grows or shrinks.
		Size = new Vector2(platinumLabel.Position.X + platinumLabel.ScaledSize.X, Size.Y);
		gol.Size = Size;
	}
}
