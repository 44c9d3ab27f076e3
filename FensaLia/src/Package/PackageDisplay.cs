/*
 * Abstract package pop-up sprite that carries a pulsing purchase button and a "Close" label. A
 * touch that ends inside either one invokes OnPurchase or OnClose, if that delegate is set. The
 * pop-up's scale is half the game UI scale for the scene height, set at construction and again on
 * every resize.
 */
using FensaLia;
using FensaLia.Darza.Game;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using JalbeVia.Structures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace Package
{
	public abstract class PackageDisplay : SpriteNode
	{
		public delegate void Purchase();

		public delegate void Close();

		public abstract string Name { get; }

		public Purchase OnPurchase;
		public Close OnClose;

		private readonly PurchaseButton _purchaseButton;
		private readonly LabelNode _closeButton;

		public PackageDisplay(GameScene gs, GameTexture texture) : base(texture)
		{
			this._purchaseButton = new PurchaseButton();
			this._purchaseButton.Touchable = true;
			this._purchaseButton.TouchColorShift = true;
			this._purchaseButton.Origin = new Vector2(0.5f, 0.5f);
			this._purchaseButton.ParentAnchor = new Vector2(0.5f, 0.1f);
			this._purchaseButton.OnTouchEnd = (node, touch, contains) =>
			{
				// Touches that end outside the button do nothing, so dragging off it before
				// release invokes nothing.
				if (!contains)
				{
					return;
				}

				this.OnPurchase?.Invoke();
			};

			// Starting at 1.3 matches the end of each cycle: shrink to 0.75 over one second, grow
			// back to 1.3 over the next, repeated forever.
			this._purchaseButton.Scale = new Vector3(1.3f);
			this._purchaseButton.RunAction(
				NodeAction.RepeatForever(
					NodeAction.Sequence(
						NodeAction.ScaleTo(0.75f, StepModifier.Step, 1),
						NodeAction.ScaleTo(1.3f, StepModifier.Step2, 1)
					)
				)
			);
			this.AddChild(this._purchaseButton);

			this._closeButton = new LabelNode();
			this._closeButton.Font = GameFont.Jaunt;
			this._closeButton.Text = "Close";
			this._closeButton.Touchable = true;
			this._closeButton.TouchColorShift = true;
			this._closeButton.ScaleTo(100);
			this._closeButton.OnTouchEnd = (node, touch, contains) =>
			{
				if (!contains)
				{
					return;
				}

				this.OnClose?.Invoke();
			};
			this._closeButton.ParentAnchor = new Vector2(0.1f, 0.15f);
			this._closeButton.Origin = new Vector2(0, 0.5f);
			this.AddChild(this._closeButton);

			this.Scale = gs.GameUI.GetUIScale(gs.Size.Y) * 0.5f;
		}

		public override void SceneResized(int width, int height)
		{
			// A resize while in a scene that is not a GameScene leaves the scale unchanged.
			if (!(this.Scene is GameScene gs))
			{
				return;
			}

			this.Scale = gs.GameUI.GetUIScale(height) * 0.5f;
		}
	}
}
