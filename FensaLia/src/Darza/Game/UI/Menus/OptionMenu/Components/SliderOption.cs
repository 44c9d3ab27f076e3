/*
 * Builds option rows with a name label on the left and a horizontal slider on the right bound to
 * an Option. The private Slider reads the option's current value and maps it from the min–max
 * range to a handle position along the track. Dragging maps the handle position back to a value,
 * writes it to the option and refreshes the handle's label. The handle forwards its touch
 * callbacks to the slider, and touchId lets only one touch drive the slider from TouchBegan to
 * TouchEnded.
 */
using System;
using FensaLia.Darza.Game.UI.Desktop;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Menus.OptionMenu.Components;

public class SliderOption : Node
{
	private readonly Slider _slider;

	/// <summary>
	/// Always shows the label and uses the slider's default range of 0 to 1.
	/// </summary>
	public SliderOption(string name, Option option, Vector2 viewSize, bool includeDecimals = true)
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
		text.SampleState = SampleStates.Point;
		AddChild(text);
		_slider = new Slider(viewSize.Y * 0.8f, option, includeDecimals: includeDecimals);
		_slider.ParentAnchor = new Vector2(0.95f, 0.5f);
		_slider.Origin = new Vector2(1, 0.5f);
		AddChild(_slider);
	}

	/// <summary>
	/// When name is null or empty, no label is added and the slider is centred in the row;
	/// otherwise it is right-aligned like the other constructor.
	/// </summary>
	public SliderOption(string name, float min, float max, Option option, Vector2 viewSize, bool includeDecimals = true)
	{
		Size = viewSize;
		var anchor = new Vector2(0.5f);
		var origin = new Vector2(0.5f);
		
		if (!string.IsNullOrEmpty(name))
		{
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
			text.SampleState = SampleStates.Point;
			AddChild(text);

			anchor = new Vector2(0.95f, 0.5f);
			origin = new Vector2(1, 0.5f);
		}
	
		_slider = new Slider(viewSize.Y * 0.8f, option, min, max, includeDecimals);
		_slider.ParentAnchor = anchor;
		_slider.Origin = origin;
		AddChild(_slider);
	}

	private class Slider : Node
	{
		private readonly Sprite9SliceNode handle;

		private readonly bool includeDecimals;
		private readonly float min, max;
		private readonly Option option;
		private readonly SpriteNode track;
		private readonly LabelNode valueLabel;
		private float lastX, value;
		/// <summary>
		/// A value of -1 means no touch owns the slider; TouchBegan sets it and TouchEnded clears
		/// it.
		/// </summary>
		private int touchId = -1;

		public Slider(float height, Option option, float min = 0, float max = 1, bool includeDecimals = true)
		{
			this.option = option;
			
			// The option is read as a float, and if that throws it is read again as an int and
			// widened.
			try
			{
				value = option.GetValue<float>();
				
			}
			catch
			{
				value = option.GetValue<int>();
			}
			// The slider is four times as wide as tall, so a height of 40 gives 160x40.
			Size = new Vector2(height * 4, height);
			Touchable = true;
			this.min = min;
			this.max = max;
			this.includeDecimals = includeDecimals;

			height *= 1.55f;

			// The handle is at least 100 units square, about 1.24 times the original height, and
			// the track is a tenth as thick as the handle.
			var handleSize = Math.Max(100, height * 0.8f);

			track = TextureManager.LocalSprites.CreateSquare();
			track.SampleState = SampleStates.Point;
			track.Size = new Vector2(Size.X, handleSize * 0.1f);
			track.ParentAnchor = new Vector2(0, 0.5f);
			track.Origin = new Vector2(0, 0.5f);
			AddChild(track);

			handle = new Sprite9SliceNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background, new Rectangle(16, 16, 5, 5));
			handle.Size = new Vector2(handleSize);
			handle.ParentAnchor = new Vector2(0, 0.5f);
			handle.Color = new Color(192, 192, 192);
			handle.PressedColorShift = Color.White;
			handle.NormalColorShift = handle.Color;
			handle.Touchable = true;
			handle.OnTouchBegan = (n, t) =>
			{
				TouchBegan(t);
			};
			handle.OnTouchEnd = (n, t, c) =>
			{
				TouchEnded(t, c);
			};
			handle.OnTouchMoved = (n, t) =>
			{
				TouchMoved(t);
			};
			AddChild(handle);

			valueLabel = new LabelNode
						 {
							 Font = GameFont.Jaunt32,
							 Bold = true,
							 Outlined = true,
							 Text = value.ToString("n2")
						 };
			
			if (!this.includeDecimals)
			{
				// Without decimals the label shows the value truncated to an integer, so 2.7 reads
				// "2"; otherwise it shows two decimals.
				valueLabel.Text = ((int)value).ToString();
			}
			
			valueLabel.SampleState = SampleStates.Point;
			valueLabel.Alignment = Alignment.Center;
			valueLabel.Position = new Vector3(4, -3, 0);
			
			handle.AddChild(valueLabel);

			// Maps the value to a handle position: track width times (value − min) / (max − min).
			// With min 0, max 10, value 2.5 and a track width of 160, X is 40.
			handle.Position.X = track.Size.X * (((value - this.min) * (1 - 0)) / (this.max - this.min) + 0);

			// Because the whole slider is scaled, TouchMoved divides screen movement by Scale.X to
			// get local units.
			Scale = new Vector3(DesktopUI.UIScale / 1.75f);
		}

		public override void TouchBegan(TouchLocation touch)
		{
			base.TouchBegan(touch);

			// While one touch owns the slider, any other touch is ignored.
			if (touchId != -1)
			{
				return;
			}

			touchId = touch.Id;
			lastX = touch.Position.X;
			handle.Color = handle.PressedColorShift;
		}

		public override void TouchMoved(TouchLocation touch)
		{
			base.TouchMoved(touch);

			if (touch.Id != touchId)
			{
				return;
			}

			var dis = (touch.Position.X - lastX) / Scale.X;
			// The handle is clamped to the track, between 0 and Size.X, which equals the track
			// width.
			handle.Position.X = Math.Min(Size.X, Math.Max(0, handle.Position.X + dis));

			var value = handle.Position.X / Size.X;
			// Maps the position back to the range. For example, X 80 on a 160-wide track with min
			// 0 and max 10 gives 5.
			value = (value - 0) * (max - min) / (1 - 0) + min;

			// lastX advances only when the value changed, so while the handle is held at an end,
			// lastX keeps its earlier position.
			if (UpdateValue(value))
			{
				lastX = touch.Position.X;
			}
		}

		public override void TouchEnded(TouchLocation touch, bool contains)
		{
			base.TouchEnded(touch, contains);

			if (touch.Id != touchId)
			{
				return;
			}

			touchId = -1;
			handle.Color = handle.NormalColorShift;
		}

		private bool UpdateValue(float value)
		{
			// This is an exact float comparison; an equal value skips the label update, the
			// repositioning and the option write.
			if (value == this.value)
			{
				return false;
			}

			this.value = value;
			valueLabel.Text = this.value.ToString("n2");
			
			if (!includeDecimals)
			{
				valueLabel.Text = ((int)this.value).ToString();
			}

			handle.Position.X = track.Size.X * (((this.value - min) * (1 - 0)) / (max - min) + 0);

			// The option always receives a float here, even when its first value was read as an
			// int.
			option.SetValue(value);
			return true;
		}
	}
}
