/*
 * Shows a player title as an icon plus coloured text. Both come from the GameData.Shared.Titles
 * entry for the short title id and sit inside a GameObjectLayer whose size follows the layout. Set
 * swaps icon, text and colour only when the id changes, then resizes.
 */
using JalbeVia.Data;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI;

public class PlayerTitle : Node {

	private short _type;
	private readonly float _height;

	private readonly ItemObject _shield;
	private readonly LabelNode _name;

	private readonly GameObjectLayer _gol;

	public PlayerTitle(short type, float height) {
		_type = type;
		_height = height;
		_gol = new GameObjectLayer();

		// Icon name, text and colour all come from this single entry.
		TitleData td = GameData.Shared.Titles[type];

		_shield = new ItemObject(TextureManager.GetSprite(td.Icon));
		_shield.Origin = new Vector2(0, 0.5f);
		_shield.ParentAnchor = new Vector2(0, 0.5f);
		_shield.SampleState = SampleStates.Point;
		_shield.ScaleAspectHeight(height);
		_gol.AddChild(_shield);

		_name = new LabelNode();
		_name.Font = GameFont.Jaunt32;
		_name.Bold = true;
		_name.Outlined = true;
		_name.ScaleTo(height);
		_name.Origin = new Vector2(1, 0.5f);
		_name.ParentAnchor = new Vector2(1, 0.5f);
		_name.Text = td.Id;
		_name.SampleState = SampleStates.Point;
		_name.Position = new Vector3(0, -2f, 0);
		// The colour number is formatted as six upper-case hex digits for ColorUtils, so 255
		// becomes "0000FF".
		_name.Color = ColorUtils.GetColor(td.Color.ToString("X6"), 1);
		_gol.AddChild(_name);

		AddChild(_gol);

		Resize();
	}

	/// <summary>
	/// The label is rebuilt for the new font before rescaling to the stored height, then the width
	/// is refitted.
	/// </summary>
	public void SetFont(GameFont font) {
		_name.Font = font;
		_name.UpdateLabel();
		_name.ScaleTo(_height);
		Resize();
	}

	public void SetTextColor(Color color) {
		_name.Color = color;
	}

	public void SetTextHeightPercent(float percent) {
		// Only the label is rescaled; Size keeps the width from the last Resize.
		_name.ScaleTo(_height * percent);
	}

	public LabelNode GetTextLabel() {
		return _name;
	}

	/// <summary>
	/// An equal id returns early, so a colour set through SetTextColor stays until the id actually
	/// changes.
	/// </summary>
	public void Set(short title) {
		if (_type == title)
			return;

		TitleData td = GameData.Shared.Titles[title];

		_shield.SetSprite(TextureManager.GetSprite(td.Icon), false);

		_type = title;
		_name.Text = td.Id;
		_name.Color = ColorUtils.GetColor(td.Color.ToString("X6"), 1);
		Resize();
	}

	private void Resize() {
		// There is always an icon here, so width is the scaled text width plus 1.2 × the scaled
		// icon width.
		Size = new Vector2(_name.Size.X * _name.Scale.X + (_shield.Size.X * _shield.Scale.X * 1.2f), _height);
		_gol.Size = Size;
	}
}
