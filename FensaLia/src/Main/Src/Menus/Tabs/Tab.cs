/*
 * Base class for slide-in menu tabs. Subclasses register nodes with addElement. onEnter fades in a
 * black backdrop and slides each element from X = 0 to its recorded X. onExit fades the backdrop
 * out and slides the elements back to 0 in reverse order. Both methods call their callback after
 * 0.3 s, long enough for every stagger plus slide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine;
using Microsoft.Xna.Framework.Graphics;
using FensaLia.Main.Engine.Actions;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Engine.Scenes;
using FensaLia.Main.Src.GameScenes;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.Menus.Tabs
{
    public class Tab: Node
    {
        protected bool blocksTouch { get { return _fade.touchable; } set { _fade.touchable = value; } }
        /// <summary>
        /// Maps each element to its resting position; -9999 on X marks a node whose position is not
        /// yet recorded.
        /// </summary>
        public Dictionary<Node, Vector2> elements;
        public Vector2 size;
        public SpriteNode btn;
        private SpriteNode _fade;


        public virtual Texture2D button { get { return TextureLibrary.tab_Inv; } }

        public virtual bool canOpen(Scene scene) { return true; }

        public override void dispose()
        {
            base.dispose();
            elements.Clear();
            elements = null;
            btn = null;
        }

        public Tab(Vector2 size)
        {
            this.size = size;
            elements = new Dictionary<Node, Vector2>();
            // Scaled to exactly size. With the left-centre anchor and a half-turn rotation, it
            // extends leftward from the tab's origin. It starts fully transparent.
            _fade = new SpriteNode(TextureLibrary.fade);
            _fade.scale = new Vector2(size.X / _fade.texture.Width, size.Y / _fade.texture.Height);
            _fade.anchorPoint = new Vector2(0, 0.5f);
            _fade.rotation = Angle.PI;
            _fade.color = Color.Black;
            _fade.alpha = 0;
            addChild(_fade);

        }

        public void addElement(Node node)
        {
            // Dictionary.Add throws if the same node is registered twice.
            elements.Add(node, new Vector2(-9999));
        }

        public virtual void onEnter(Callback call)
        {
            _fade.run(GAction.fadeIn(0.3f, StepType.easeInSin));

            Node[] nodes = elements.Keys.ToArray();

            for (int x = 0; x < nodes.Length; x++)
            {
                Node node = nodes[x];
                // The resting X is taken on the first entry only. After onExit leaves a node at 0,
                // reading its position again would lose the layout.
                if (elements[node].X == -9999)
                    elements[node] = node.position;
                node.position.X = 0;
                // Starts are staggered by x / count * 0.15 s. With 4 elements they wait 0, 0.0375,
                // 0.075 and 0.1125 s, and each slides for 0.15 s. The last finishes by 0.2625 s,
                // within the 0.3 s wait.
                node.run(GAction.sequence(GAction.wait(((float)x/nodes.Length) * 0.15f), GAction.moveToX(elements[node].X, 0.15f, StepType.easeInSin)));
            }
            
            run(GAction.sequence(GAction.wait(0.3f), GAction.run(
                           new ActionBlock(() =>
                           {
                               call();
                           }))));

        }

        public virtual void update()
        {

        }

        public virtual void onExit(Callback call)
        {
            _fade.run(GAction.fadeOut(0.3f, StepType.easeOutSin));

            Node[] nodes = elements.Keys.Reverse().ToArray();

            for (int x = 0; x < nodes.Length; x++)
            {
                Node node = nodes[x];
                node.run(GAction.sequence(GAction.wait(((float)x / nodes.Length) * 0.15f), GAction.moveToX(0, 0.15f, StepType.easeOutSin)));

            }

            run(GAction.sequence(GAction.wait(0.3f), GAction.run(
               new ActionBlock(() =>
               {
                   call();
               }))));
        }

  

    }
}
