/*
 * Builds an option row with a name label and an On/Off switch that toggles a boolean Option when a
 * touch ends inside it. The Switch keeps its own _on copy of the state. On each toggle it writes
 * the negated state to the option and then updates that copy and the label. The text constructor
 * builds a labelled button with no option, which only shows its fixed text.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu.Components;

public class SwitchOption : Node
{
	private readonly Switch _switch;

	public SwitchOption(string name, Option option, Vector2 viewSize)
	{
		Size = viewSize;
		var text = new LabelNode
				   {
					   Font = GameFont.Jaunt32,
					   Bold = true,
					   Outlined = true
				   };
		text.ScaleTo(viewSize.Y * (DarzaWindow.IsMobile ? 0.55f : 0.4f));
		text.Origin = new Vector2(0, 0.5f);
		text.ParentAnchor = new Vector2(0.05f, 0.5f);
		text.Text = name;
		text.Position = new Vector3(0, -3, 0);
		text.SampleState = SampleStates.Point;
		AddChild(text);
		_switch = new Switch(viewSize.Y * 0.8f, option);
		_switch.ParentAnchor = new Vector2(0.95f, 0.5f);
		_switch.Origin = new Vector2(1, 0.5f);
		AddChild(_switch);
	}

	public class Switch : Sprite9SliceNode
	{
		private readonly LabelNode _label;
		private readonly Option _option;
		private bool _on;

		public Switch(float height, Option option) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background,
														  new Rectangle(16, 16, 5, 5))
		{
			_option = option;
			// _on starts as the inverse of the option, so the UpdateValue(!_on) call below sees a
			// change and sets the label. For example, a true option gives _on false, and
			// UpdateValue(true) then shows "On".
			_on = !option.GetValue<bool>();
			Size = new Vector2(height * 2, height);
			Touchable = true;
			TouchColorShift = true;
			Color = new Color(0.7f, 0.7f, 0.7f, 1);
			_label = new LabelNode
					 {
						 Font = GameFont.Jaunt32,
					 };
			_label.SampleState = SampleStates.Point;
			_label.ScaleTo(height * 0.5f);
			_label.Position = new Vector3(0, -4, 0);
			AddChild(_label);
			UpdateValue(!_on);
		}

		/// <summary>
		/// With no option, _option stays null, touches never toggle anything, and the label keeps
		/// the given text.
		/// </summary>
		public Switch(float height, string text) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background,
														new Rectangle(16, 16, 5, 5))
		{
			Size = new Vector2(height * 2, height);
			Touchable = true;
			TouchColorShift = true;
			Color = new Color(0.7f, 0.7f, 0.7f, 1);
			_label = new LabelNode
					 {
						 Font = GameFont.Jaunt32,
					 };
			_label.SampleState = SampleStates.Point;
			_label.ScaleTo(height * 0.5f);
			_label.Position = new Vector3(0, -4, 0);
			AddChild(_label);
			_label.Text = text;
		}

		private void UpdateValue(bool value)
		{
			// An unchanged value leaves the label as it is.
			if (value == _on)
			{
				return;
			}

			_on = value;
			_label.Text = value ? "On" : "Off";
		}

		public override void TouchEnded(TouchLocation touch, bool contains)
		{
			base.TouchEnded(touch, contains);

			if (!contains)
			{
				return;
			}

			// The option is written before the local state, and both calls use !_on from before
			// the toggle.
			if (_option != null)
			{
				_option.SetValue(!_on);
				UpdateValue(!_on);
			}
		}
	}
}
