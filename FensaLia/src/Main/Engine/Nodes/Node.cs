/*
 * Defines the base scene-graph node: a tree of children with position, scale, rotation, layer and
 * alpha, plus timed actions and touch handling. Attaching a node through addChild pushes the scene
 * reference down the whole subtree, and each node's onAdd then registers it for updates if it
 * holds actions; removeChild and dispose unregister it. stepActions advances queued actions and
 * drops finished ones. draw composes the parent transform downward and draws children sorted by
 * layer, then addOrder. touchableAtLocation walks the same tree in reverse draw order, so the
 * child drawn on top is tested first.
 */
using System;
using System.Collections.Generic;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Concurrent;
using FensaLia.Main.Engine.Scenes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;
using System.Linq;

namespace FensaLia.Main.Engine.Nodes
{
	public class Node : ILayerable
	{
        float _layer;
        public float layer
        {
            get { return _layer; }
            set { _layer = value; }
        }

		List<GAction> actions = new List<GAction>();
		Dictionary<string, GAction> key_actions = new Dictionary<string, GAction>();

		public bool hidden = false;

		public Color color = Color.White;
		public float alpha = 1;

        /// <summary>
        /// Per-parent counter stamped onto each added child as its addOrder, which breaks
        /// draw-order ties between equal layers; it only grows, so removed children leave gaps.
        /// </summary>
        int addCount = 0;
        int _addOrder;
        public int addOrder
        {
            get { return _addOrder;}
            set{_addOrder = value;}
        }
        public bool touchable = false;
        /// <summary>
        /// Rises in touchBegan and falls in touchEnded or touchCanceled, so it counts the touches
        /// currently down on this node.
        /// </summary>
        int _touchCount;
        public int touchCount
        {
            get { return _touchCount; }
            private set { _touchCount = value; }
        }

        Vector2 _scale = Vector2.One;
        float _rotation = 0.0f;
        public float rotation
        {
            get { return _rotation; }
            // Wraps the angle into 0..2π radians, for example -π/2 becomes 3π/2; a value of
            // exactly 2π is kept as is.
            set
            {
                while(value < 0)
                    value += 2 * (float)Math.PI;
                while(value > 2 * Math.PI)
                    value -= 2 * (float)Math.PI;
                _rotation = value;
            }
        }
        public virtual Vector2 scale
        {
            get { return _scale; }
            set { _scale = value; }
        }
		public Vector2 position = Vector2.Zero;

        /// <summary>
        /// Adds offset to position, then for each ancestor below the Scene applies result =
        /// ancestor.position + result * ancestor.scale. For example, a child at (10,0) under a
        /// parent at (100,50) with scale 2 gives (120,50). Rotation is not applied, and a node with
        /// no scene returns position + offset unchanged.
        /// </summary>
        public Vector2 toScene(Vector2 offset)
        {
            Vector2 result = position + offset;
            if(scene == null)
                return result;
            for(Node t = parent; t != null && !(t is Scene); t = t.parent)
                result = t.position + result * t.scale;
            return result;
        }
        /// <summary>
        /// Collects the ancestor chain below the Scene, outermost first and ending with this node,
        /// then undoes each step with (pos - position) / scale. This node's own position and scale
        /// are also removed.
        /// </summary>
        public Vector2 fromScene(Vector2 pos)
        {
            int depth = 1;
            Node t = parent;
            List<Node> nodes = new List<Node>();
            nodes.Add(this);
            while(t != null && !(t is Scene))
            {
                depth++;
                nodes.Insert(0, t);
                t = t.parent;
            }
            for(int i = 0; i < nodes.Count; i++)
                pos = (pos - nodes[i].position) / nodes[i].scale;
            return pos;
        }

        Scene _scene;
        public Scene scene
        {
            get { return _scene; }
            // onRemoveScene runs before _scene is cleared, so it can still unregister from the old
            // scene. onAdd runs on every non-null assignment, and the same value is then pushed to
            // every child recursively.
            set
            {
                if(value == null && _scene != null)
                    onRemoveScene();
                _scene = value;
                if(_scene != null)
                    onAdd();
                foreach(Node n in children.Array)
                    n.scene = value;
            }
        }

        public ConcurrentList<Node> children = new ConcurrentList<Node>();
        public ConcurrentList<ParticleSystem> particleSystems = new ConcurrentList<ParticleSystem>();

		public Node parent = null;

		object _actionLock = new object();
		object _actionKeyLock = new object();


		public Callback onAddCall = null;
		/// <summary>
		/// Tracks whether this node is in the scene's update list; run, onAdd, removeAction,
		/// removeAllActions and onRemoveScene check it so the node registers only once.
		/// </summary>
		bool registeredForUpdate = false;

		public Callback onRemoveCall = null;

		public bool disposed = false;

		public Node()
		{

		}
		/// <summary>
		/// Resets a live node by disposing it, which detaches it and clears its children, actions
		/// and touch handlers, then clears the disposed flag so the node can be reused.
		/// </summary>
		public virtual void setup()
		{
			if(!disposed)
			{
				dispose();
				disposed = false;
			}
		}

		/// <summary>
		/// A node that already has a parent is ignored rather than moved. If this node is a Scene,
		/// the child's scene is set a second time to this Scene itself.
		/// </summary>
		public virtual void addChild(Node node)
		{
            lock(children)
            {
			    if(node.parent != null)
				    return;
			    children.Add(node);
			    node.parent = this;
                node.addOrder = addCount;
                addCount++;
                node.scene = scene;
                if(this is Scene)
                    node.scene = this as Scene;
            }
		}

		/// <summary>
		/// Actions queued by run before the node had a scene were not registered then; this is
		/// where they start being updated.
		/// </summary>
		public virtual void onAdd()
		{
			if(onAddCall != null)
				onAddCall();
			if(actions.Count > 0 || key_actions.Count > 0)
			{
				if(!registeredForUpdate)
				{
					registeredForUpdate = true;
					scene.registerForUpdate(this);
				}
			}
		}

		/// <summary>
		/// onRemove runs while the child still has its parent and scene; setting scene to null
		/// afterwards triggers onRemoveScene on the whole subtree.
		/// </summary>
		public virtual void removeChild(Node node)
		{
            lock(children)
                children.Remove(node);
			node.onRemove();
			node.parent = null;
            node.scene = null;
		}

		public void removeFromParent()
		{
			if(parent != null)
			parent.removeChild(this);
		}

		public virtual void onRemove()
		{
			if(onRemoveCall != null)
				onRemoveCall();
		}

		public virtual void onRemoveScene()
		{
			if(registeredForUpdate)
			{
				registeredForUpdate = false;
				scene.removeUpdatingNode(this);
			}
		}

		/// <summary>
		/// Detaches from the parent first, then disposes every child depth-first and drops actions,
		/// scene and touch handlers.
		/// </summary>
		public virtual void dispose()
		{
			disposed = true;
			if(parent != null)
				removeFromParent();

            foreach (var n in children.Array)
                n.dispose();
			lock(_actionLock)
				actions.Clear();
			lock(_actionKeyLock)
				key_actions.Clear();

			children.Clear();
			parent = null;
			scene = null;

			onTouchBegan = null;
			onTouchMoved = null;
			onTouchEnd = null;
		}

		public virtual void update(GameTime time)
		{
			
		}

        /// <summary>
        /// Counts all descendants recursively, not including this node itself.
        /// </summary>
        public int countNodes()
        {
            int c = children.Count;
            foreach(var n in children.Array)
                c += n.countNodes();
            return c;
        }

		/// <summary>
		/// Draws nothing of its own; subclasses draw themselves and then call this to draw
		/// children. Each child receives the composed transform: this node's position is rotated by
		/// the parent rotation and scaled by the parent scale, and rotation, scale and alpha are
		/// multiplied or summed down the tree.
		/// </summary>
		public virtual void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
		{
			if(hidden)
				return;
            
            if(children.Count > 0)
            {
                lock(children)
                {
                    if (particleSystems.Count > 0)
                    {
                        // When particle systems are attached, their particles are merged with the
                        // children into one list, so particles and sibling nodes interleave by
                        // layer. This is the only place particles get drawn.
                        List<ILayerable> sortable = new List<ILayerable>();
                        sortable.AddRange(children.Array);
                        foreach (var ps in particleSystems.Array)
                            sortable.AddRange(ps.particles);
                        sortable.Sort((a, b) =>
                            a.layer != b.layer ? a.layer.CompareTo(b.layer) : a.addOrder.CompareTo(b.addOrder));
                        foreach (var n in sortable)
                            n.draw(spriteBatch, 
                                currentPosition + rotatePos(currentRotation, position) * currentScale, 
                                currentRotation + rotation, 
                                currentScale * scale, 
                                currentAlpha * alpha);
                        return;
                    }

                    var c = children.Array;
                    // Sorts by layer, then by insertion order, so among equal layers a later-added
                    // child draws on top.
                    Array.Sort(c, (a, b) => 
                        a.layer != b.layer ? a.layer.CompareTo(b.layer) : a.addOrder.CompareTo(b.addOrder));
                    for(int i = 0; i < children.Count; i++)
                        c[i].draw(
                            spriteBatch, 
                            currentPosition + rotatePos(currentRotation, position) * currentScale, 
                            currentRotation + rotation, 
                            currentScale * scale, 
                            currentAlpha * alpha);
                }
            }
		}

        /// <summary>
        /// Places the system, attaches it, and queues emit followed by removeFromParent, so the
        /// system detaches itself once the emit action completes.
        /// </summary>
        public void runParticleEffect(ParticleSystem system, Vector2 position, float layer)
        {
            system.position = position;
            system.layer = layer;
            addChild(system);
            system.run(GAction.sequence(GAction.emit(system), GAction.removeFromParent(true)));
        }

        /// <summary>
        /// Applies the standard 2D rotation matrix for r radians; for r = π/2, (1,0) maps to
        /// roughly (0,1). When r is zero the input is returned unchanged.
        /// </summary>
        public Vector2 rotatePos(float r, Vector2 Pos)
        {
            if(r == 0)
                return Pos;
            float x = Pos.X;
            float y = Pos.Y;

            float sin = (float)Math.Sin(r);
            float cos = (float)Math.Cos(r);
            return new Vector2(
                cos * x - sin * y, 
                sin * x + cos * y);
        }

		public Action<Node, TouchLocation> onTouchBegan;
		public Action<Node, TouchLocation> onTouchMoved;
		public Action<Node, TouchLocation, bool> onTouchEnd;
		public virtual void touchBegan(TouchLocation touch)
		{
            touchCount++;
			if(onTouchBegan != null)
				onTouchBegan(this, touch);
		}
		public virtual void touchMoved(TouchLocation touch)
		{
			if(onTouchMoved != null)
				onTouchMoved(this, touch);
		}
		public virtual void touchEnded(TouchLocation touch, bool contains)
		{
            touchCount--;
			if(onTouchEnd != null)
				onTouchEnd(this, touch, contains);
		}
		public virtual void touchCanceled(TouchLocation touch)
		{
            touchCount--;
        }
		public virtual bool contains(Vector2 point)
		{
			return false;
		}
		/// <summary>
		/// Returns the deepest touchable node under p, where p is in the parent's coordinates;
		/// hidden nodes and their subtrees never match.
		/// </summary>
		public Node touchableAtLocation(Vector2 p)
		{
			Node n = null;
			if(hidden)
				return null;
            // ScrollNode children are not searched here, so a ScrollNode can only match itself.
            if(children != null && !(this is ScrollNode))
            {
                var c = children.Array;
                Array.Sort(c, (a, b) => 
                    a.layer != b.layer ? a.layer.CompareTo(b.layer) : a.addOrder.CompareTo(b.addOrder));
                // Walks the sorted children from last to first, so the node drawn on top wins.
                for(int i = c.Length - 1; i >= 0; i--)
                {
                    // Converts p into this node's local space (ignoring rotation) before handing
                    // it to the children.
                    n = c[i].touchableAtLocation((p - position) / scale);
					if(n != null)
						return n;
                }
            }
			if(contains(p) && touchable)
				n = this;
			return n;
		}
		/// <summary>
		/// Registers immediately only when already in a scene; otherwise onAdd registers later.
		/// </summary>
		public void run(GAction action)
		{
			lock(_actionLock)
				actions.Add(action);	
			if(!registeredForUpdate && scene != null)
			{
				registeredForUpdate = true;
				scene.registerForUpdate(this);
			}
		}
		/// <summary>
		/// A keyed action replaces any action already stored under the same key.
		/// </summary>
		public void run(GAction action, string key)
		{
			lock(_actionKeyLock)
				key_actions[key] = action;
			if(!registeredForUpdate && scene != null)
			{
				registeredForUpdate = true;
				scene.registerForUpdate(this);
			}
		}
		/// <summary>
		/// Unregisters from the scene once both action collections are empty.
		/// </summary>
		public void removeAction(string key)
		{
			lock(_actionKeyLock)
			{
				if(key_actions.ContainsKey(key))
					key_actions.Remove(key);
				if(registeredForUpdate && key_actions.Count == 0 && actions.Count == 0)
				{
					registeredForUpdate = false;
					scene.removeUpdatingNode(this);
				}
			}
		}
		public void removeAllActions()
		{
			lock(_actionLock)
				actions.Clear();
			lock(_actionKeyLock)
				key_actions.Clear();

			if(registeredForUpdate)
			{
				registeredForUpdate = false;
				scene.removeUpdatingNode(this);
			}

		}
		/// <summary>
		/// Each action's run returns true when it has finished, and finished actions are removed in
		/// place, with j stepped back so the next entry is not skipped.
		/// </summary>
		public virtual void stepActions(float step)
		{
			lock(_actionLock)
			{
				for(int j = 0; j < actions.Count; j++)
				{
					if(actions[j].run(this, step))
					{
						actions.RemoveAt(j);
						j--;
					}
				}
			}

			// Snapshots the keys so an action can add or remove keyed actions while the loop runs;
			// keys removed in the meantime are skipped by TryGetValue.
			string[] keys;
			lock(_actionKeyLock)
				keys = key_actions.Keys.ToArray();
			for(int j = 0; j < keys.Length; j++)
			{
				lock(_actionKeyLock)
				{
					GAction a;
					if(!key_actions.TryGetValue(keys[j], out a))
						continue;
					if(a.run(this, step))
						key_actions.Remove(keys[j]);
				}
			}
		}

	}
}
