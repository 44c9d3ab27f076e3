/*
 * The base panel for tooltips: a black backdrop plus element nodes that slide in from the left on
 * onEnter and back out on onExit. Each of these calls runs its callback after 0.3 seconds. An
 * element's home position is recorded on its first onEnter, with -9999 marking it as not yet
 * recorded, and is reused afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

public delegate void Callback();

namespace FensaLia.Main.Src.Menus.Tooltips {
    public class ToolTip : Node {

        public Dictionary<Node, Vector2> elements;
        public Vector2 size;
        public object id;
        public Node lastAdded;

        private SpriteNode _fade;

        /// <summary>
        /// Touch blocking is the backdrop's touchable flag.
        /// </summary>
        public bool blocksTouch {
            get {
                return _fade.touchable;
            }
            set {
                _fade.touchable = value;
            }
        }

        public override void dispose() {
            base.dispose();
            lastAdded = null;
            elements.Clear();
            elements = null;
        }

        public ToolTip(Vector2 size) {
            this.size = size;
            elements = new Dictionary<Node, Vector2>();
            _fade = new SpriteNode(TextureLibrary.fade);
            // The backdrop is stretched to the panel size from its top-left corner and starts
            // fully transparent.
            _fade.scale = new Vector2(size.X / _fade.texture.Width, size.Y / _fade.texture.Height);
            _fade.anchorPoint = new Vector2(0, 0);
            _fade.color = Color.Black;
            _fade.alpha = 0;
            addChild(_fade);
        }

        public void addElement(Node node) {
            addChild(node);
            // -9999 marks the home position as not yet recorded. Dictionary.Add throws if the same
            // node is added twice.
            elements.Add(node, new Vector2(-9999));
            lastAdded = node;
        }

        /// <summary>
        /// Element i waits i/n * 0.15 s and then moves for 0.15 s, so every element is home by 0.3
        /// s, when the callback runs. With 4 elements the waits are 0, 0.0375, 0.075 and 0.1125.
        /// Only X is animated.
        /// </summary>
        public virtual void onEnter(Callback call) {
            _fade.run(GAction.fadeIn(0.3f, StepType.easeInSin));
            Node[] es = elements.Keys.ToArray();
            for (int i = 0; i < es.Length; i++) {
                Node elem = es[i];
                if (elements[elem].X == -9999) {
                    elements[elem] = elem.position;
                }
                // Each element restarts one panel width to the left before sliding in.
                elem.position.X = -size.X;
                elem.run(
                        GAction.sequence(
                    GAction.wait(i / (float)es.Length * 0.15f),
                    GAction.moveToX(elements[elem].X, 0.15f, StepType.easeInSin)
                    )
                    );
            }
            run(GAction.sequence(GAction.wait(0.3f), GAction.run((() => {call();}))));
        }

        public virtual void update() {
        }

        public virtual void onExit(Callback call) {
            _fade.run(GAction.fadeOut(0.3f, StepType.easeOutSin));
            // Reversed, so the elements leave in the opposite order to the one they entered in.
            Node[] es = elements.Keys.Reverse().ToArray();
            for (int i = 0; i < es.Length; i++) {
                Node elem = es[i];
                elem.run(
                        GAction.sequence(
                    GAction.wait(i / (float)es.Length * 0.15f),
                    GAction.moveToX(-size.X, 0.15f, StepType.easeOutSin)
                    )
                    );
            }
            run(GAction.sequence(GAction.wait(0.3f), GAction.run((() => { call(); }))));
        }

    }
}
