/*
 * Binds a text field to a string Option, with the label on the left and the field on the right.
 * Each Update compares the field's text with the last known value and writes any change to the
 * option.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu.Components;

public class TextOption : Node
{
	private readonly TextFieldNode _field;
	private string _text;
	private readonly Option _option;

	public TextOption(string name, Option option, Vector2 viewSize)
	{
		_option = option;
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
		AddChild(text);
		_text = option.GetValue<string>();
		
		var height = viewSize.Y * 0.8f;
			
		_field = TextureManager.LocalSprites.CreateTextField(new Vector2(viewSize.X * 0.4f, height), height - 30, false);
		_field.ParentAnchor = new Vector2(0.95f, 0.5f);
		_field.Origin = new Vector2(1, 0.5f);
		_field.Text = _text;
		// Pressing Enter only removes focus, and does nothing if the field is not in a scene.
		_field.OnEnter = () =>
						 {
							 if (_field.Scene == null)
							 {
								 return;
							 }

							 _field.Scene.Unfocus();
						 };
		AddChild(_field);
	}

	public override void Update(ClientTime time)
	{
		base.Update(time);

		var text = _field.Text;

		// Because of this check, each edit is saved as it is typed rather than only on Enter.
		if (text != _text)
		{
			_text = text;
			_option.SetValue(text);
		}
	}
}
