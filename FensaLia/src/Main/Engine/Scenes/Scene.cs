/*
 * Keeps a root scene node that advances time-based actions and routes touch-panel input once per
 * frame. Each update first steps the scene's own actions, then those of every node registered
 * through registerForUpdate, then reads the touch panel. A touch is bound to the node hit when it
 * is pressed, kept in currentTouches by touch id, and that same node gets the move and release
 * events.
 */
using System;
using System.Collections.Generic;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Engine.Scenes
{
	public class Scene : Node
	{
		public ConcurrentList<Node> nodesToUpdate = new ConcurrentList<Node> ();
		public Scene (Vector2 size) : base()
		{
			this.size = size;
			this.touchable = true;
		}

		/// <summary>
		/// Adds a node at most once, so a repeated registration does not step its actions twice per
		/// frame.
		/// </summary>
		public void registerForUpdate (Node node)
		{
			if (!nodesToUpdate.Contains (node)) {
				nodesToUpdate.Add (node);
			}
		}

		public void removeUpdatingNode (Node node)
		{
			if (nodesToUpdate.Contains (node)) {
				nodesToUpdate.Remove (node);
			}
		}

		/// <summary>
		/// Maps a touch id to the node that received its press, so moves and releases go to that
		/// node even after the finger leaves it.
		/// </summary>
		public Dictionary<int, Node> currentTouches = new Dictionary<int, Node> ();
		public override void update (GameTime time)
		{
			base.update (time);
			// Converts the frame time to seconds, e.g. 16.67 ms becomes 0.01667.
			float elapsedTime = (float)time.ElapsedGameTime.TotalMilliseconds / 1000.0f;
			stepActions (elapsedTime);

			foreach (Node n in nodesToUpdate.Array) {
				n.stepActions (elapsedTime);
			}
		
			TouchCollection touches = TouchPanel.GetState ();
			foreach (TouchLocation t in touches) {
				Node n;
				switch (t.State) {
				case TouchLocationState.Pressed:
					n = touchableAtLocation (t.Position);
					n.touchBegan (t);
					currentTouches [t.Id] = n;
					break;
				case TouchLocationState.Moved:
					if (currentTouches.ContainsKey (t.Id)) {
						n = currentTouches [t.Id];
						n.touchMoved (t);
					}
					break;
				case TouchLocationState.Released:
					// Touches whose press was never recorded are ignored.
					if (currentTouches.ContainsKey (t.Id)) {
						n = currentTouches [t.Id];
						// The second argument says whether the release landed inside the node,
						// tested in the parent's coordinates; a node without a parent always
						// counts as inside.
						n.touchEnded (t, n.parent == null || n.contains(n.parent.fromScene(t.Position)));
						currentTouches.Remove (t.Id);
					}
					break;
				case TouchLocationState.Invalid:
					break;
				}
			}
		}

		public Vector2 size;

		/// <summary>
		/// Reports every point as inside, so the scene covers the whole screen.
		/// </summary>
		public override Boolean contains (Vector2 point)
		{
			return true;
		}

		public virtual void didMove (Scene from)
		{
		}

		public virtual void willMove (Scene to)
		{
		}
	}
}
