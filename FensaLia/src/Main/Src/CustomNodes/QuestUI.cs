/*
 * A pointer to a quest target: a half-transparent black backdrop and the target's sprite placed on
 * a circle around the node, in the direction from the player to the target. update must be called
 * with the player each frame; it shows the pointer only while the target's screen position is off
 * screen. set picks or clears the target, and remove clears it when the given id matches.
 */
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Engine.Textures;
using FensaLia.Main.Src.GameObjects;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Main.Src.CustomNodes
{
    public class QuestUI : Node
    {
        float height;
        float radius;

        SpriteNode back;
        GameObjectNode targetNode;

        GameObject target;

        /// <summary>
        /// The target reference is dropped after the node tree is torn down.
        /// </summary>
        public override void dispose()
        {
            base.dispose();
            target = null;
        }

        public QuestUI(float height, float radius)
        {
            this.height = height;
            this.radius = radius;

            back = new SpriteNode(TextureLibrary.quest);
            back.anchorPoint = new Vector2(0.25f, 0.5f);
            back.scale = new Vector2(height * 1.4f / back.texture.Height);
            back.color = Color.Black;
            back.alpha = 0.5f;
            addChild(back);

            targetNode = new GameObjectNode();
            targetNode.setup("Blank", 0);
            targetNode.layer = 1;
            addChild(targetNode);

            // Stays hidden until an update finds a target off screen.
            hidden = true;
        }

        public void update(Player player)
        {
            // With no target, the hidden state set earlier is kept.
            if(target != null)
            {
                Angle angle = new Angle(target.position - player.position);
                back.rotation = angle.radians;
                // The sprite sits radius units out along the angle: at angle 0 and radius 50 it is
                // at (50, 0), with the backdrop under it.
                targetNode.position = new Vector2((float)Math.Cos(angle.radians) * radius, (float)Math.Sin(angle.radians) * radius);
                back.position = targetNode.position;

                // Converted through the target's parent, so the target must still be attached to
                // the scene.
                var p = target.parent.toScene(target.position);
                hidden = !(p.X < 0 || p.Y < 0 || p.X > MainGame.ScreenSize.X || p.Y > MainGame.ScreenSize.Y);
            }
        }

        public void set(GameObject target)
        {
            this.target = target;

            if (target != null)
            {
                // A non-null target does not unhide the pointer here; the next update decides.
                targetNode.setup(target.desc.File, target.desc.Index);
                targetNode.scale = new Vector2(height / targetNode.src.Height);
            }
            else hidden = true;
        }

        /// <summary>
        /// Lets object removal clear the pointer so it does not keep a removed object.
        /// </summary>
        public void remove(int id)
        {
            if (target != null && target.gameId == id) set(null);
        }
    }
}
