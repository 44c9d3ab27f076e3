/*
 * Covers its area with a half-transparent black overlay on which one item sprite slides right,
 * fades out, wraps to the left and fades back in, and the overlay later drops itself from its
 * parent. The constructor builds a game-object layer that holds the sprite. Update moves the
 * sprite and uses the fading flag so each fade runs once per pass. SceneResized refits the overlay
 * and the layer to the new screen size.
 */
using System;
using JalbeVia.Data;
using FensaLia.Nodes;
using FensaLia.Data;
using FensaLia.Nodes.Actions;
using FensaLia.Darza.Game.Objects;
using FensaLia.Graphics;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI {
	public class LoadingDots : SpriteNode {
		private GameObjectLayer gol;
		private GameObject welretix;
		public DateTime time_opened;
		bool fading = false;
		public LoadingDots(Vector2 size) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square) {
			// Without loaded data the "Welretix" item cannot be looked up, so the node stays empty;
			// Update and SceneResized must tolerate the null fields.
			if (DataManager.Data == null) {
				return;
			}
			Size = size;

			gol = new GameObjectLayer();
			gol.Size = size;
			gol.Scale = GameUI.GetUiScale(size.Y);
			welretix = new GameObject(GameData.Shared.ItemsId["Welretix"]);
			welretix.Scale = new Vector3(115F);
			welretix.AlphaOutline = true;
			// Starting far to the right means the first Update passes both position checks at
			// once, so the sprite begins at -250 with a fade-in.
			welretix.Position.X = 9999F;
			gol.AddChild(welretix);

			Color = Color.Black * 0.5F;
			Touchable = true;
			SampleState = SampleStates.Point;
			AddChild(gol);
			time_opened = DateTime.Now;
		}

		public override void Update(ClientTime time) {
			base.Update(time);
			if (welretix == null) {
				return;
			}
			welretix.Position.X += time.ElapsedSec * 150f;
			if (welretix.Position.X > 100F && !fading) {
				fading = true;
				welretix.RunAction(NodeAction.Sequence(
					NodeAction.FadeOut(0.5F, JalbeVia.Structures.StepModifier.Smooth, 1)));
			}
			// fading is cleared only by the action queued after the fade-in, so the fade-out
			// cannot restart partway through a cycle.
			if (welretix.Position.X > 250F && fading) {
				welretix.Position.X = -250F;
				welretix.RunAction(NodeAction.Sequence(
					NodeAction.FadeIn(0.5F, JalbeVia.Structures.StepModifier.Smooth, 1),
					NodeAction.RunAction(()=>fading = false)));
			}
			if ((DateTime.Now - this.time_opened).Seconds >= 30) {
				RemoveFromParent();
			}
		}

		public override void SceneResized(int width, int height) {
			base.SceneResized(width, height);
			Vector2 size = new Vector2(width, height);
			Size = size;
			if (DataManager.Data == null) {
				return;
			}
			gol.Size = size;
			gol.Scale = GameUI.GetUiScale(height);
		}
	}
}
