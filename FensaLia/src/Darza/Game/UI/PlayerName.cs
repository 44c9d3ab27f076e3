/*
 * Displays a player's name label with an optional shield icon on its left, both inside a
 * GameObjectLayer, and fits the node's size to them. A tier of -1 at construction means no shield
 * is created. The admin flag shows tier 8 instead of the given tier. The Set overloads skip work
 * when nothing changed and resize when the name changes.
 */
using JalbeVia.Data;
using FensaLia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI;

public class PlayerName : Node {

	private string _lastName = "";
	/// <summary>
	/// -1 means no shield. Only the constructor checks it, and the Set methods use _shield
	/// directly, so they expect a shield to exist.
	/// </summary>
	private int _shieldTier = -1;
	private readonly float _height;

	private readonly ItemObject _shield;
	private readonly LabelNode _name;

	private GameObjectLayer gol;

	public PlayerName(string name, int shieldTier, float height, bool admin = false) {
		_height = height;
		_lastName = name;
		_shieldTier = shieldTier;
		gol = new GameObjectLayer();

		if (_shieldTier != -1) {
			var t = TextureManager.GetShieldTier(shieldTier);
			if (admin) {
				t = TextureManager.GetShieldTier(8);
			}
			_shield = new ItemObject(t);
			_shield.Origin = new Vector2(0, 0.5f);
			_shield.ParentAnchor = new Vector2(0, 0.5f);
			_shield.SampleState = SampleStates.Point;
			_shield.ScaleAspectHeight(height);
			gol.AddChild(_shield);
		}

		_name = new LabelNode();
		_name.Font = GameFont.Jaunt32;
		_name.Bold = true;
		_name.Outlined = true;
		_name.ScaleTo(height);
		// The name is anchored to the node's right edge and the shield to its left, so the width
		// from Resize is what separates them.
		_name.Origin = new Vector2(1, 0.5f);
		_name.ParentAnchor = new Vector2(1, 0.5f);
		_name.Text = name;
		_name.SampleState = SampleStates.Point;
		_name.Position = new Vector3(0, -2f, 0);
		gol.AddChild(_name);

		AddChild(gol);

		Resize();
	}

	/// <summary>
	/// The label is rebuilt for the new font before rescaling, so the layout uses the new glyph
	/// sizes.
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

	/// <summary>
	/// Only the label's scale changes; Size is not recomputed.
	/// </summary>
	public void SetTextHeightPercent(float percent) {
		_name.ScaleTo(_height * percent);
	}

	public LabelNode GetTextLabel() {
		return _name;
	}

	/// <summary>
	/// Set(shieldTier, admin) returns early on an unchanged tier, so the sprite is applied again
	/// here. That picks up an admin change on the same tier.
	/// </summary>
	public void Set(string name, int shieldTier, bool admin) {
		Set(shieldTier, admin);
		Set(name);

		var t = TextureManager.GetShieldTier(shieldTier);
		if (admin) {
			t = TextureManager.GetShieldTier(8);
		}

		_shield.SetSprite(t, false);

	}

	/// <summary>
	/// An equal tier returns early even if admin changed.
	/// </summary>
	public void Set(int shieldTier, bool admin) {
		if (_shieldTier == shieldTier)
			return;
		var t = TextureManager.GetShieldTier(shieldTier);

		if (admin) {
			t = TextureManager.GetShieldTier(8);
		}

		_shield.SetSprite(t, false);

		_shieldTier = shieldTier;
	}

	public void Set(string name) {
		if (_lastName == name)
			return;
		_name.Text = name;
		_lastName = name;
		Resize();
	}

	/// <summary>
	/// With a shield, width is the scaled name width plus 1.2 × the scaled shield width (e.g. 100 +
	/// 20 × 1.2 = 124). Without one, the name width × 1.2 leaves spacing.
	/// </summary>
	private void Resize() {
		if (_shieldTier != -1) {
			Size = new Vector2(_name.Size.X * _name.Scale.X + (_shield.Size.X * _shield.Scale.X * 1.2f), _height);
			gol.Size = Size;
			return;
		}
		Size = new Vector2(_name.Size.X * _name.Scale.X * 1.2f, _height);
		gol.Size = Size;
	}
}
