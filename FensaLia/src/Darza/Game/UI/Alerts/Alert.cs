/*
 * A draggable modal dialog built on a nine-slice panel. The constructor lays out a title, a body
 * and rows of button labels from the top down inside a GameObjectLayer, sizes the panel to fit,
 * and starts a fade-and-slide-in. Each static Present helper builds an alert and may add a
 * confirmation text field or a terms checkbox. It then, on the main thread, wraps the alert in a
 * CroppedObjectLayer under Scene.Alerts and hooks rescaling on scene resize. Pressing a button
 * reports its index to the callback once and closes the alert. LateUpdate keeps the child layer
 * sized, handles mouse dragging and enables the first button only when its condition is met.
 */
using System;
using System.Collections.Generic;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Components;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Alerts {
	public class Alert : Sprite9SliceNode {
		public bool Draggable = true;
		public bool CloseOnSceneChange;

		public List<LabelNode> Buttons;
		public LabelNode Title;
		public LabelNode Body;
		public TextFieldNode TextField;
		public string TextToType;

		/// <summary>
		/// Set by the first button press. It stops later presses from firing the callback again and
		/// stops resize handlers from rescaling during the closing animation.
		/// </summary>
		private bool _closing;

		/// <summary>
		/// Child layer that holds the title, body, buttons and any terms controls. LateUpdate keeps
		/// its size equal to the panel's size.
		/// </summary>
		private GameObjectLayer gol;
		private CheckBox checkbox;

		/// <summary>
		/// Alert shown by PresentQueuePosition, kept so a newer queue alert or CloseQueuePosition
		/// can dismiss it.
		/// </summary>
		private static Alert _currentQueueAlert;
		public static Alert CurrentOverrideAlert;
		/// <summary>
		/// Offset from the grab point to the alert's position, in parent space. Adding it to later
		/// pointer positions keeps the same spot of the panel under the pointer while dragging.
		/// </summary>
		private Vector3 _touchBeganPosition;
		private bool _touching;

		public Alert(string title, string body, Action<int> onPress, float growScale, float widthMulti = 1, params string[] buttons)
			: base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Desktop_Tooltip, TextureManager.LocalSprites.Desktop_Tooltip_Insets) {

			Color = UIColors.AccentGray;
			Mask = true;
			GrowScale = growScale;
			Touchable = true;
			gol = new GameObjectLayer();
			gol.Size = Size;
			AddChild(gol);

			// widthTitle is the wrap width for the title and body. buffa is the outer padding, and
			// buffy is the spacing and text-height unit used throughout the layout.
			float widthTitle = 340 * widthMulti;
			int buffa = 20;
			int buffy = DarzaWindow.IsMobile ? 20 : 20;

			Title = new LabelNode();
			Title.Font = GameFont.Jaunt32;
			Title.Bold = true;
			Title.Color = Color.White;
			Title.Origin = new Vector2(.5f, 1);
			Title.ParentAnchor = new Vector2(.5f, 1);
			Title.ScaleTo(buffy * 1.2f);
			Title.ScaledParagraphWidth = widthTitle;
			Title.Alignment = Alignment.Center;
			Title.Text = title;
			Title.Position = new Vector3(0, -buffa, 0);
			gol.AddChild(Title);

			Body = new LabelNode();
			Body.Font = GameFont.Jaunt32;
			Body.Color = Color.White;
			Body.Origin = new Vector2(.5f, 1);
			Body.ParentAnchor = new Vector2(.5f, 1);
			Body.ScaleTo(buffy);
			Body.ScaledParagraphWidth = widthTitle;
			Body.Alignment = Alignment.Center;
			Body.Text = body;
			// Y grows negative going down from the top anchor. The body starts below the title's
			// bottom edge plus half a spacing unit; for example, with the title at -20 and 40
			// tall, the body starts at -70.
			Body.Position = new Vector3(0, Title.Position.Y - Title.ScaledSize.Y - buffy * 0.5f, 0);
			gol.AddChild(Body);

			// cy tracks the running bottom edge of the content as a negative value; its final
			// value sets the panel height.
			float cy = Body.Position.Y - Body.ScaledSize.Y;

			float totalChildWidth = 0;

			Buttons = new List<LabelNode>();
			if (buttons.Length > 0) {
				LabelNode[] butt = new LabelNode[buttons.Length];
				cy -= buffy;
				for (int i = 0; i < buttons.Length; i++) {
					// Copy of the loop counter, so each button's handler reports its own index
					// rather than the final value of i.
					int index = i;
					var b = new LabelNode();
					b.Font = GameFont.Jaunt32;
					b.Bold = true;
					b.Color = Color.White;
					b.Origin = new Vector2(0f, 1);
					b.ParentAnchor = new Vector2(.5f, 1);
					b.ScaleTo(buffy * 1.1f);
					b.Text = buttons[i];
					b.Touchable = true;
					b.TouchColorShift = true;
					// The press is ignored when the third argument is false. Otherwise the
					// callback runs with the button's index, then the alert closes.
					b.OnTouchEnd = (n, t, c) => {
						if (!c) return;
						if (_closing) return;
						_closing = true;
						onPress?.Invoke(index);
						Close();
					};
					gol.AddChild(b);
					Buttons.Add(b);
					butt[i] = b;
					// Only the first four buttons set the row width, and the last button adds no
					// trailing gap. For example, widths 60 and 80 with buffy 20 give 60 + 40 + 80
					// = 180, so the row starts at x = -90.
					if (i < 4) {
						totalChildWidth += i == buttons.Length - 1 ? b.ScaledSize.X : b.ScaledSize.X + buffy * 2;
					}
				}
				float cx = -totalChildWidth / 2;
				float twy = cy; // track original y val
				for (int i = 0; i < buttons.Length; i++) {
					// There is only one wrap: at index 4 the layout moves down two spacing units
					// and returns to the row's left edge, and every later button stays on that
					// second row.
					if (i == 4) {
						twy -= buffy * 2;
						cy -= buffy * 2;
						cx = -totalChildWidth / 2;
					}
					LabelNode b = butt[i];
					b.Position = new Vector3(cx, twy, 0);
					cx += b.ScaledSize.X + buffy * 2;
				}
				cy -= buffy * 1.1f;
			}

			// Width is the widest of the button row, title and body plus padding on both sides.
			// Height is -cy plus padding; for example, cy = -150 gives 170.
			Size = new Vector2(Math.Max(totalChildWidth, Math.Max(Title.ScaledSize.X, Body.ScaledSize.X)) + buffa * 2, -cy + buffa);
			// The panel is shifted by -50 and starts fully transparent, so OpenEffect's move to
			// Position.Y + 50 ends at the laid-out spot while it fades in.
			Position.Y -= 50;
			Scale = new Vector3(1.3f);
			Scale *= 2;
			Alpha = 0f;
			OpenEffect();
		}

		public override void TouchBegan(TouchLocation touch) {
			base.TouchBegan(touch);
			if (!Draggable) {
				return;
			}
			_touching = true;
			Vector3 t = FromSceneParent(XNAUtils.Vector3(touch.Position));
			Vector3 offset = Position - t;
			_touchBeganPosition = offset;
		}
		public override void TouchEnded(TouchLocation touch, bool contains) {
			base.TouchEnded(touch, contains);
			if (!Draggable) {
				return;
			}
			_touching = false;
			_touchBeganPosition = Vector3.Zero;
		}

		public void OpenEffect() {
			RunAction(NodeAction.FadeIn(0.4f, StepModifier.CircOut, 1));
			RunAction(NodeAction.MoveYTo(Position.Y + 50, StepModifier.CircOut, 0.4f));
		}

		/// <summary>
		/// Fades out and then detaches the alert from its parent, while sliding 50 units the
		/// opposite way from the opening move.
		/// </summary>
		public void CloseEffect() {
			RunAction(NodeAction.Sequence(
				NodeAction.FadeOut(0.2f, StepModifier.CircOut, 1),
				NodeAction.RemoveFromParent()
			));
			RunAction(NodeAction.MoveYTo(Position.Y - 50, StepModifier.CircOut, 0.2f));
		}

		/// <summary>
		/// The first button becomes pressable only once the field matches promptType, ignoring
		/// case; LateUpdate enforces this every frame.
		/// </summary>
		public static Alert PresentWithTypeConfirm(Scene scene, string title, string text, string promptType, Action<int> onDismiss, params string[] choices) {
			// growScale is the scene height relative to an 800-unit reference; for example, a
			// scene 1200 tall gives 1.5.
			float growScale = scene.Size.Y / 800f;
			Alert alert = new Alert(title, text, onDismiss, growScale, 1, choices);
			// The field is sized from the alert's computed Size, so it has to be created after the
			// constructor's layout.
			alert.TextField = TextFieldNode.CreateOption(alert.Size.X * 0.7f, alert.Size.Y * 0.2f, alert.Size.Y * 0.15f, "", TextInputFlags.Letters);

			alert.TextField.Origin = alert.Body.Origin;
			alert.TextField.ParentAnchor = alert.Body.ParentAnchor;
			alert.TextField.Position = new Vector3(0, alert.Body.Position.Y - alert.Body.ScaledSize.Y, 0);
			// The panel grows and every button moves down by the field's height, so the field sits
			// between the body and the buttons.
			alert.Size.Y += alert.TextField.Size.Y;
			foreach (var t in alert.Buttons) t.Position.Y -= alert.TextField.ScaledSize.Y;
			alert.AddChild(alert.TextField);

			alert.TextToType = promptType;

			// Layering and scene attachment are deferred to the main thread, so the returned alert
			// may not be in the scene yet when the caller gets it.
			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				// On resize the scale snaps to the new height over 800, unless a button press has
				// already started closing.
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.Scale = new Vector3(h / 800f);
					}
				};
				var tar = new CroppedObjectLayer();
				tar.UpdateSizeToScene = true;
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});

			return alert;
		}

		/// <summary>
		/// Adds a link label and an agreement checkbox under the body. LateUpdate keeps the first
		/// button disabled until the box is checked.
		/// </summary>
		public static Alert PresentWithTOS(Scene scene, string title, string body, Action<int> onPress, params string[] buttons) {
			float growScale = scene.Size.Y / 800f;
			Alert alert = new Alert(title, body, onPress, growScale, 1, buttons);

			LabelNode tos = new LabelNode();
			tos.UseHoverCursor = true;
			tos.Font = GameFont.Jaunt32;
			tos.Origin = alert.Body.Origin;
			tos.ParentAnchor = alert.Body.ParentAnchor;
			tos.Text = "https://game.example/tos";
			tos.Color = ColorUtils.GetColor("#8ab4d5");
			tos.Touchable = true;
			tos.TouchColorShift = true;
			tos.ScaleAspectHeight(alert.Size.Y * 0.12f);
			tos.Position = new Vector3(0, alert.Body.Position.Y - alert.Body.ScaledSize.Y, 0);
			// The link opens on the main thread whenever the label reports a touch end, whatever
			// its third argument.
			tos.OnTouchEnd = (n, t, c) => DarzaWindow.RunOnMainThread(() => DarzaWindow.Broker.OpenURL("https://game.example/tos"));
			alert.gol.AddChild(tos);

			alert.checkbox = new CheckBox("I agree to the Terms of Service", alert.Size.Y * 0.15f);
			alert.checkbox.Origin = alert.Body.Origin;
			alert.checkbox.ParentAnchor = alert.Body.ParentAnchor;
			alert.checkbox.Position = new Vector3(0, tos.Position.Y - tos.ScaledSize.Y * 2.2f, 0);
			// The panel grows and the buttons shift down by 2.5 checkbox heights to make room for
			// the link and the checkbox above them.
			alert.Size.Y += alert.checkbox.Size.Y * 2.5f;
			foreach (var t in alert.Buttons) t.Position.Y -= alert.checkbox.ScaledSize.Y * 2.5f;
			alert.gol.AddChild(alert.checkbox);

			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.Scale = new Vector3(h / 800f);
					}
				};
				var tar = new CroppedObjectLayer();
				tar.UpdateSizeToScene = true;
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});

			return alert;
		}

		/// <summary>
		/// Builds the alert from an AlertData's title, message, callback and button labels.
		/// </summary>
		public static Alert Present(Scene scene, AlertData alertData) {
			float growScale = scene.Size.Y / 800f;
			Alert alert = new Alert(alertData.Title, alertData.Message, alertData.Callback, growScale, 1, alertData.Buttons);
			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.Scale = new Vector3(h / 800f);
					}
				};
				var tar = new CroppedObjectLayer();
				tar.UpdateSizeToScene = true;
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});

			return alert;
		}

		public static Alert Present(Scene scene, string title, string text, Action<int> onDismiss, params string[] choices) {
			float growScale = scene.Size.Y / 800f;
			Alert alert = new Alert(title, text, onDismiss, growScale, 1, choices);
			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.Scale = new Vector3(h / 800f);
					}
				};
				var tar = new CroppedObjectLayer();
				tar.UpdateSizeToScene = true;
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});

			return alert;
		}

		public static Alert PresentErrorOkay(Scene scene, string title, string body) {
			float growScale = scene.Size.Y / 800f;
			// With a null callback the single button only closes the alert; the panel is tinted
			// red.
			Alert alert = new Alert(title, body, null, growScale, 1, "Okay");
			alert.Color = Color.Red;
			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.Scale = new Vector3(h / 800f);
					}
				};
				var tar = new CroppedObjectLayer();
				tar.UpdateSizeToScene = true;
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});
			return alert;
		}

		public static Alert PresentOkay(Scene scene, string title, string text) {
			float growScale = scene.Size.Y / 800f;
			Alert alert = new Alert(title, text, null, growScale, 1, "Okay");
			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.Scale = new Vector3(h / 800f);
					}
				};
				var tar = new CroppedObjectLayer();
				tar.UpdateSizeToScene = true;
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});
			return alert;
		}

		/// <summary>
		/// Buttons Set, Keep and Cancel report indices 0, 1 and 2 to the callback. The alert is
		/// stored in CurrentOverrideAlert so CloseCurrentOverrideAlert can dismiss it from
		/// elsewhere.
		/// </summary>
		public static Alert PresentOverrideKey(Scene scene, string key, string oldOption, Action<int> callback) {
			float growScale = scene.Size.Y / 800f;
			Alert alert = new Alert("Key Already In Use",
				$"<c#ffff77>{oldOption}<c/> is already using <c#ffff77>{key}<c/>." +
				$"\n\nWould you like to set <c#ffff77>{oldOption}<c/> to <c#CC4444>None<c/>?",
				callback, growScale, 1.1f, "Set", "Keep", "Cancel");
			// Widened after the constructor's layout, so the buttons keep the positions already
			// computed for the narrower panel.
			alert.Size.X *= 1.25f;
			alert.Color = UIColors.MoveArrow;
			alert.Scale = new Vector3(growScale);
			CurrentOverrideAlert = alert;
			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.Scale = new Vector3(h / 800f);
					}
				};
				var tar = new CroppedObjectLayer();
				tar.UpdateSizeToScene = true;
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});
			return alert;
		}

		public static Alert PresentQueuePosition(Scene scene, int queuePosition) {
			// Any earlier queue alert is closed first, so a new position replaces the old dialog
			// rather than stacking on it.
			_currentQueueAlert?.Close();

			float growScale = scene.Size.Y / 800f;
			Alert alert = new Alert("In Queue",
				$"Position #{queuePosition}",
				null, growScale, 1, "Okay");
			alert.Size.X *= 2f;

			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.Scale = new Vector3(h / 800f);
					}
				};
				var tar = new CroppedObjectLayer();
				tar.UpdateSizeToScene = true;
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});
			_currentQueueAlert = alert;
			return alert;
		}

		public static void CloseQueuePosition() {
			_currentQueueAlert?.Close();
		}

		public static void CloseCurrentOverrideAlert() {
			CurrentOverrideAlert?.Close();
			CurrentOverrideAlert = null;
		}

		public static Alert PresentCloseGame(Scene scene, string title, string info) {
			float growScale = scene.Size.Y / 800f;
			// Any button closes the game through the broker before the alert's own close runs.
			Alert alert = new Alert(title, info, (int button) => DarzaWindow.Broker.CloseGame(), growScale, 1, "Close Game");
			DarzaWindow.RunOnMainThread(() => {
				alert.Layer = int.MaxValue;
				// Unlike the other helpers, resizing cancels running actions and animates toward
				// the new GrowScale. The wrapper layer also does not follow the scene size.
				alert.OnSceneResized = (w, h) => {
					if (!alert._closing) {
						alert.RemoveAllActions();
						alert.GrowScale = h / 800f;
						alert.RunAction(NodeAction.ScaleTo(alert.GrowScale, StepModifier.CircOut, 0.2f));
					}
				};
				var tar = new CroppedObjectLayer();
				tar.AddChild(alert);
				Scene.Alerts.AddChild(tar);
			});
			return alert;
		}

		/// <summary>
		/// Running actions such as the open animation are cancelled first so they do not compete
		/// with the close animation. The override slot is cleared only when it holds this alert.
		/// </summary>
		public void Close() {
			RemoveAllActions();
			CloseEffect();
			if (this == CurrentOverrideAlert) {
				CurrentOverrideAlert = null;
			}
		}

		public override void TouchMoved(TouchLocation touch) {
			if (Scene == null)
				return;

			// Follows the touch, then clamps each axis so the panel stays inside the scene. For
			// example, with a scene 1000 wide, anchor and origin 0.5 and a panel 200 wide, X is
			// held between -400 and 400.
			Position = _touchBeganPosition + FromSceneParent(XNAUtils.Vector3(touch.Position));
			if (Position.X + ScaledSize.X * (1 - Origin.X) > Scene.Size.X * (1 - ParentAnchor.X)) {
				Position.X = Scene.Size.X * (1 - ParentAnchor.X) - ScaledSize.X * (1 - Origin.X);
			} else if (Position.X - ScaledSize.X * Origin.X < -Scene.Size.X * ParentAnchor.X) {
				Position.X = -Scene.Size.X * ParentAnchor.X + ScaledSize.X * Origin.X;
			}
			if (Position.Y + ScaledSize.Y * (1 - Origin.Y) > Scene.Size.Y * (1 - ParentAnchor.Y)) {
				Position.Y = Scene.Size.Y * (1 - ParentAnchor.Y) - ScaledSize.Y * (1 - Origin.Y);
			} else if (Position.Y - ScaledSize.Y * Origin.Y < -Scene.Size.Y * ParentAnchor.Y) {
				Position.Y = -Scene.Size.Y * ParentAnchor.Y + ScaledSize.Y * Origin.Y;
			}
		}

		public override void LateUpdate(ClientTime time) {
			base.LateUpdate(time);
			// On desktop, dragging follows the mouse every frame while a press is held, with the
			// same clamping as TouchMoved.
			if (_touching && DarzaWindow.Desktop) {
				Vector2 ms = Scene.GetMousePosition();
				Position = _touchBeganPosition + FromSceneParent(XNAUtils.Vector3(ms));
				if (Position.X + ScaledSize.X * (1 - Origin.X) > Scene.Size.X * (1 - ParentAnchor.X)) {
					Position.X = Scene.Size.X * (1 - ParentAnchor.X) - ScaledSize.X * (1 - Origin.X);
				} else if (Position.X - ScaledSize.X * Origin.X < -Scene.Size.X * ParentAnchor.X) {
					Position.X = -Scene.Size.X * ParentAnchor.X + ScaledSize.X * Origin.X;
				}
				if (Position.Y + ScaledSize.Y * (1 - Origin.Y) > Scene.Size.Y * (1 - ParentAnchor.Y)) {
					Position.Y = Scene.Size.Y * (1 - ParentAnchor.Y) - ScaledSize.Y * (1 - Origin.Y);
				} else if (Position.Y - ScaledSize.Y * Origin.Y < -Scene.Size.Y * ParentAnchor.Y) {
					Position.Y = -Scene.Size.Y * ParentAnchor.Y + ScaledSize.Y * Origin.Y;
				}
			}
			// Resynced every frame because the Present helpers change Size after the child layer
			// was created.
			gol.Size = Size;
			// Buttons[0] must exist whenever a text field or checkbox is present. The first button
			// stays dimmed and untouchable until the typed text matches, ignoring case, or the box
			// is checked.
			if (TextField != null) {
				LabelNode okayButton = Buttons[0];
				bool canClick = TextField.Text.Equals(TextToType, StringComparison.OrdinalIgnoreCase);
				okayButton.Touchable = canClick;
				okayButton.TouchColorShift = canClick;
				okayButton.Color = canClick ? Color.White : Color.DimGray;
			}
			if (checkbox != null) {
				LabelNode okayButton = Buttons[0];
				bool canClick = checkbox.Checked;
				okayButton.Touchable = canClick;
				okayButton.TouchColorShift = canClick;
				okayButton.Color = canClick ? Color.White : Color.DimGray;
			}
		}
	}
}
