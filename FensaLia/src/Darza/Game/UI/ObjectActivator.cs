/*
 * Offers buttons for the activatable object nearest the player and activates it on a button tap or
 * on the Activate input. Update scans the world's activatables each frame for the closest one
 * within distance 1 and passes it to SetClosest. SetClosest calls Exit on the old object and Enter
 * on the new one, and rebuilds buttons only when the GameId differs from the last built set. A
 * button tap calls ButtonPressed with that button's Id, which activates the current object and
 * plays short haptic feedback. The nested Button sizes a 9-slice background around an optional
 * icon and a label.
 */
using System.Collections.Generic;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Cyvatro.Game.Objects.Map.Activatable;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;
using System;
using JalbeVia.Tools;

namespace FensaLia.Darza.Game.UI {
	public class ObjectActivator : Node {
		public ActivatableObject Object { get; private set; }
		readonly List<Button> _buttons = new List<Button>();

		int _lastButtons = -1;
		readonly World _world;

		public ObjectActivator(World world) {
			this._world = world;
		}

		public override void Update(ClientTime time) {
			base.Update(time);
			if (_world.Player == null) {
				SetClosest(null);
				return;
			}

			Player player = _world.Player;
			// Starting at 1 means only objects closer than 1 qualify; the strict < keeps the first
			// of several equal distances.
			float closestDistance = 1f;
			ActivatableObject closest = null;
			foreach (ActivatableObject activatableObject in _world.Activatables) {
				float num = activatableObject.Distance(player);
				if (num < closestDistance) {
					closest = activatableObject;
					closestDistance = num;
				}
			}
			SetClosest(closest);
			if (closest == null) {
				return;
			}
			// A portal takes the Activate input whatever its buttons; other objects take it only
			// when they offer exactly one button. Clearing the flag consumes the press so it fires
			// only once.
			GameScene gameScene = (GameScene)Scene;
			if (closest is Portal) {
				if (gameScene.GameInput.Activate) {
					gameScene.GameInput.Activate = false;
					ButtonPressed(0);
					return;
				}
			} else if (this._buttons.Count == 1 && gameScene.GameInput.Activate) {
				gameScene.GameInput.Activate = false;
				ButtonPressed(0);
			}
		}

		protected override void OnRemoveFromScene(Scene scene) {
			base.OnRemoveFromScene(scene);
			ClearButtons();
		}

		public void SetClosest(ActivatableObject obj) {
			// When the object is unchanged nothing happens, so Enter and Exit run once per change.
			if (obj == Object) {
				return;
			}

			Object?.Exit();
			if (obj != null) {
				// Stepping off an object and back onto it keeps the built buttons, because
				// SetClosest(null) leaves _lastButtons unchanged.
				if (obj.GameId != _lastButtons) {
					SetButtons(obj.GetButtons());
					_lastButtons = obj.GameId;
				}
				obj.Enter();
			}
			Object = obj;
		}

		void SetButtons(Button[] buttons) {
			ClearButtons();
			float num = 0f;
			// Buttons are laid out left to right with 32-unit gaps, then the whole row is shifted
			// left by half its width to centre it on this node. Example: widths 100 and 60 give
			// num = 100 + 32 + 60 = 192, so the shift is 96.
			foreach (Button button in buttons) {
				button.Position.X = num;
				num += button.Size.X + 32f;
				_buttons.Add(button);
				AddChild(button);
				// foreach gives each iteration its own variable, so each closure reports its own
				// button's Id.
				button.OnTouchEnd = new Action<Node, TouchLocation, bool>((Node n, TouchLocation t, bool c) => {
					this.ButtonPressed(button.Id);
				});
			}
			num -= 32f;
			foreach (Button button2 in buttons) {
				button2.Position.X -= num / 2f;
			}
		}

		void ButtonPressed(int index) {
			Object?.Activate(index);
			DarzaWindow.Broker.PlayHapticFeedbackShort();
		}

		public void ClearButtons() {
			// Resetting _lastButtons forces the next non-null SetClosest to rebuild the buttons
			// and call Enter again.
			this._lastButtons = -1;
			Object = null;
			if (this._buttons.Count == 0) {
				return;
			}
			foreach (Button button in this._buttons) {
				button.RemoveFromParent();
			}
			this._buttons.Clear();
		}

		public void Reset() {
			this._lastButtons = -1;
			Object = null;
			this.SetClosest(null);
			this.ClearButtons();
		}
		public class Button : Sprite9SliceNode {
			const float Width_Margin = 1f;
			const float Height_Margin = 0.6f;
			readonly LabelNode _label;
			readonly float _height;
			FensaLia.Darza.Game.Objects.ItemObject _sprite;
			FensaLia.Darza.Game.Objects.GameObjectLayer _objLayer;
			public int Id;
			public string Text;
			public Button(string text, Sprite sprite = null, int id = 0)
				: base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Chat_Background,
				new Rectangle(16, 16, 5, 5)) {
				Touchable = true;
				TouchColorShift = true;
				Origin = new Vector2(0f, 0f);
				Id = id;
				// Height basis for the label, the icon and the margins: 30 on mobile, 25
				// otherwise.
				_height = DarzaWindow.IsMobile ? 30 : 25;

				_objLayer = new FensaLia.Darza.Game.Objects.GameObjectLayer();
				_objLayer.ParentAnchor = new Vector2(0, 0.5f);
				_objLayer.Position = new Vector3(Width_Margin * _height * 0.5f, 0f, 0f);
				AddChild(_objLayer);

				_label = new LabelNode();
				_label.Font = GameFont.Jaunt32;
				_label.Origin = new Vector2(0, 0.5f);
				_label.ParentAnchor = new Vector2(0, 0.5f);
				_label.ScaleTo(_height);
				_objLayer.AddChild(_label);

				SetText(text);
				SetSprite(sprite);

				// The UI scale is clamped to the range 1.0 to 1.2; SceneResized repeats this
				// calculation.
				float gridScale = Utils.Clamp(GameUI.GetUiScale(DarzaWindow.Height).X, 1.0F, 1.2F);
				Scale = new Vector3(gridScale);
			}

			public override void SceneResized(int width, int height) {
				base.SceneResized(width, height);
				float gridScale = Utils.Clamp(GameUI.GetUiScale(DarzaWindow.Height).X, 1.0F, 1.2F);
				Scale = new Vector3(gridScale);
			}

			public void SetText(string text) {
				_label.Text = text;
				UpdateSize();
			}

			public void SetSprite(Sprite sprite) {
				if (sprite != null) {
					if (_sprite == null) {
						CreateSprite(sprite);
					} else {
						_sprite.SetSprite(sprite);
					}
				} else if (_sprite != null) {
					// Only the sprite goes: its layer also holds the label, and takes a later
					// sprite.
					_sprite.RemoveFromParent();
					_sprite = null;
				}
				UpdateSize();
			}

			void UpdateSize() {
				float num = _label.Size.X * _label.Scale.X;
				float num2 = _label.Size.Y * _label.Scale.Y;
				if (_sprite != null) {
					// An icon adds 1.2 times its scaled width, and makes the height at least its
					// scaled height plus 4.
					num += _sprite.Size.X * _sprite.Scale.X * 1.2f;
					num2 = Math.Max(_sprite.Size.Y * _sprite.Scale.Y + 4, num2);
				}
				// Example: an 80 by 20 label with no icon gives Size (80 + 20, 20 + 12) = (100,
				// 32).
				Size = new Vector2(num + Width_Margin * num2, num2 + Height_Margin * num2);
				UpdatePositions();
			}

			void UpdatePositions() {
				if (_sprite != null) {
					// With an icon, the label starts past it at _height + 8 inside the offset
					// layer: 38 on mobile, 33 otherwise.
					_label.Position = new Vector3(Width_Margin * _height * 1.0f + 8, -4, 0f);
				} else {
					_label.Position = new Vector3(3, -4, 0f);
				}
			}

			void CreateSprite(Sprite sprite) {
				_sprite = new FensaLia.Darza.Game.Objects.ItemObject();
				_sprite.SetSprite(sprite);
				_sprite.Origin = new Vector2(0, 0.5f);
				// The icon is scaled to the button's height basis while keeping its aspect ratio.
				_sprite.ScaleAspectHeight(_height);
				_sprite.AlphaOutline = true;
				_objLayer.AddChild(_sprite);
			}
		}
	}
}
