/*
 * Shows a score icon next to a label counting down to the next daily quest reset. The icon and
 * label are built only when the node joins a GameScene. After that, Update rebuilds the label text
 * from Player.NextDailyReset each frame and sets Size to span the icon, the gap and the label.
 * Update writes to _label, so MakeLabel must have run before the first Update.
 */
using System;
using System.Collections.Generic;

using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.UI;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using FensaLia.Darza.Scenes;

using JalbeVia.Data;

using Microsoft.Xna.Framework;
namespace FensaLia.Darza.Game.UI {
	public class NewDailyQuestsNode : Node {
		FensaLia.Darza.Game.Objects.ItemObject _shield;
		LabelNode _label;
		InfoButton _info;

		int _score;
		/// <summary>
		/// A fixed 12-unit size used for the icon and for the label's scale.
		/// </summary>
		float size { get { return 12; } }
		public NewDailyQuestsNode(int score) {
			this._score = score;
		}

		protected override void OnAddToScene(Scene scene) {
			base.OnAddToScene(scene);

			GameScene gameScene = scene as GameScene;
			// Outside a GameScene nothing is built.
			if (gameScene == null) {
				return;
			}

			MakeShieldSprite(gameScene);
			// The shield is made first because the label's position uses its scaled width.
			MakeLabel(gameScene);
		}

		void MakeShieldSprite(GameScene gs) {
			_shield = new FensaLia.Darza.Game.Objects.ItemObject(TextureManager.GetScore());
			_shield.Origin = new Vector2(0, 0.5f);
			_shield.ParentAnchor = new Vector2(0, 0.5f);
			_shield.Size = new Vector2(size);
			AddChild(_shield);
		}

		void MakeLabel(GameScene gs) {
			// Formats the colour as six uppercase hex digits for the <c#...> colour tag.
			string hex_colour = ((uint)0xF6CA00).ToString("X6");
			// Only the hours, minutes and seconds components of the remaining time are shown.
			TimeSpan timer = Player.NextDailyReset - DateTime.UtcNow;
			string timer_str = string.Format("{0} hours, {1} minutes, {2} seconds",
				timer.Hours, timer.Minutes, timer.Seconds);
			_label = new LabelNode();
			_label.Font = GameFont.Jaunt;
			_label.ScaleTo(size);
			_label.Origin = new Vector2(0, 0.5f);
			_label.ParentAnchor = new Vector2(0, 0.5f);
			_label.Alignment = Alignment.Left;
			_label.Text = "Next Quests In: <c#" + hex_colour + ">" + timer_str + "<c/>";
    		_label.SampleState = SampleStates.Point;
			_label.ForceGameObjectDraw = true;
			_label.Position = new Vector3(_shield.ScaledSize.X + 2, 0, 0);
			AddChild(_label);

			// The icon's vertical offset follows the label's scale, at 4 units per unit of scale.
			_shield.Position.Y = 4f * _label.Scale.Y;
		}

		public override void Update(ClientTime time) {
			base.Update(time);

			string hex_colour = ((uint)0xF6CA00).ToString("X6");
			TimeSpan timer = Player.NextDailyReset - DateTime.UtcNow;
			string timer_str = string.Format("{0} hours, {1} minutes, {2} seconds",
				timer.Hours, timer.Minutes, Math.Max(timer.Seconds, 0));
			_label.Text = "Next Quests In: <c#" + hex_colour + ">" + timer_str + "<c/>";

			// Size runs from the node's left edge to the label's right edge, with the label's
			// height.
			Size = new Vector2(_label.Position.X + _label.ScaledSize.X, _label.ScaledSize.Y);
		}

		static Dictionary<int, int> _shieldColor = new Dictionary<int, int> {
			{ 0, 0x805B40 },
			{ 1, 0x6E4434 },
			{ 2, 0xBCBEBE },
			{ 3, 0xEDD126 },
			{ 4, 0x8BCA7E },
			{ 5, 0x6DC7FC },
			{ 6, 0xB17DC8 },
			{ 7, 0xB03F3F },
			{ 8, 0xB03F3F }
		};
	}
}
