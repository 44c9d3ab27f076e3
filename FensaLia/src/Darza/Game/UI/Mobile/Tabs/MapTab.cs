/*
 * Hosts the world minimap in a full-width tab and turns touches on the tab background into panning
 * and pinch zoom. LateUpdate adopts the minimap as a child the first time it exists without a
 * parent. OnOpen scales it, offsets it by the player's position and fades it in, and OnClose fades
 * it out. The touch handlers share a dictionary of at most two active touches and the previous
 * pinch distance.
 */
using System.Collections.Generic;
using System.Linq;
using JalbeVia.Structures;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Mobile.Tabs {
	public class MapTab : Tab {
		private readonly Dictionary<int, Vector2> _touches = new Dictionary<int, Vector2>();
		/// <summary>
		/// Pinch distance measured on the previous move. The value -1 means nothing has been
		/// measured yet, so the next two-finger move only records a distance and does not zoom.
		/// </summary>
		private float _lastDistance = -1;

		public override float Width => Parent.Size.X;
		public override float ButtonScale => 1.8f;
		
		protected override bool BackgroundTouchable => true;

		public MapTab(Vector2 screenSize) : base(screenSize) {
			_background.OnTouchBegan = OnMapDown;
			_background.OnTouchMoved = OnMapMoved;
			_background.OnTouchEnd = OnMapUp;
		}

		public override Node CreateButton() {
			return new SpriteNode(TextureManager.GetUI(FensaLia.Data.UI.Map));
		}

		protected override void OnClose(float time) {
			World.Shared.Minimap?.RunAction(NodeAction.FadeOut(time * 0.5f, StepModifier.EaseInQuad, 1f));
		}

		protected override void OnOpen(float time) {
			if (World.Shared is not {Minimap: { } minimap}) return;
			
			minimap.Position = new Vector3(-Width / 2, 0, 0);
			// Reduces to Size.Y / 50, so 50 minimap units fill the tab height. For example, Size.Y
			// 1000 gives a scale of 20.
			float scale = Size.Y / minimap.Size.Y * (minimap.Size.Y / 50f);
			minimap.Scale = new Vector3(scale, scale, scale);

			minimap.RunAction(NodeAction.FadeIn(time, StepModifier.EaseOutQuad, 1f));
			if (World.Shared.Player is null) return;

			// Offsets the map by the player's position at the new scale, then adds the background
			// offset.
			minimap.Position -= World.Shared.Player.Position * minimap.Scale;
			minimap.Position.X += BackgroundOffset;
		}

		public override void LateUpdate(ClientTime time) {
			base.LateUpdate(time);

			if (World.Shared is not {Minimap: { } minimap} || minimap.Parent != null) return;

			minimap.Origin = new Vector2(0, 0);
			// Starts fully transparent, so the minimap becomes visible only through OnOpen's
			// fade-in.
			minimap.Alpha = 0;
			minimap.Position.X = -Width / 2;
			AddChild(minimap);
		}

		private void OnMapDown(Node node, TouchLocation touch) {
			// A third finger is ignored, so the pinch code always works with exactly two points.
			if (_touches.Count >= 2) return;
			
			_touches.Add(touch.Id, touch.Position);
			World.Shared.Minimap.OnTouch(node, touch);
		}

		private void OnMapMoved(Node node, TouchLocation touch) {
			if (World.Shared is not {Minimap: { } minimap} || !_touches.TryGetValue(touch.Id, out Vector2 oldPos)) return;
			
			// adjust map
			if (_touches.Count == 1) {
				Vector2 change = touch.Position - oldPos;
				minimap.Position += new Vector3(change.X, change.Y, 0);
				_touches[touch.Id] = touch.Position;
				return;
			}

			// zoom
			_touches[touch.Id] = touch.Position;
			Vector2[] fixedPositions = _touches.Values.ToArray();
			// The order of the two values doesn't matter, because distance is symmetric.
			float distance = Vector2.Distance(fixedPositions[0], fixedPositions[1]);

			if (World.Shared is not {Minimap: { } minimap2}) return;
			
			if (_lastDistance > 0) {
				float scale = distance / _lastDistance;
				
				// apply zoom
				float oldScale = minimap2.Scale.X;
				minimap2.Scale *= scale;
				
				// offset
				var centerWindow = minimap2.Position + new Vector3(Width / 2, 0, 0);
				var oldWindowSize = minimap2.Size * new Vector2(oldScale, oldScale);
				var deltaSize = oldWindowSize * new Vector2(scale - 1);
				// For example, a scale of 1.1 grows the map by 10% of its old scaled size. It also
				// moves the map by that growth times centerWindow divided by the old size, on each
				// axis.
				minimap2.Position += new Vector3(deltaSize, 0) * (centerWindow / new Vector3(oldWindowSize, 1));
			}

			_lastDistance = distance;
		}

		private void OnMapUp(Node node, TouchLocation touch, bool inside) {
			// Lifting a tracked finger forgets the pinch distance, so the next pinch starts
			// without a jump. A remaining finger keeps panning from its stored position.
			if (_touches.Remove(touch.Id)) _lastDistance = -1;
		}
	}
}
