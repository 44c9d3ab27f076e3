/*
 * A sprite node sized to the whole scene that draws only its children, never its own square
 * sprite. To draw them, it steps out of whatever batch the renderer is in and uses a plain
 * Begin(null) batch instead.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game
{
    public class Fog : SpriteNode
    {
        public Fog(Scene scene) : base(TextureManager.LocalSprites.CreateSquareSprite())
        {
            Size = scene.Size;
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);

            // Takes the new scene dimensions so the node keeps covering the whole view after a
            // resize.
            Size = new Vector2(width, height);
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            if (Hidden)
                return;

            // The outer batch is closed before and reopened after, so nodes drawn later still find
            // the renderer in the state they started in.
            if (GameRenderer.RenderState == RenderState.GameObject)
            {
                renderer.EndGameObjects(GetParentsHierarchy());
                renderer.Begin(null);
                DrawChildren(renderer, alpha * Alpha);
                renderer.End();
                renderer.BeginGameObjects();
            }
            else if (GameRenderer.RenderState == RenderState.BasicCropped)
            {
                renderer.EndCropped();
                renderer.Begin(null);
                DrawChildren(renderer, alpha * Alpha);
                renderer.End();
                renderer.BeginCropped();
            }
            else
            {
                DrawChildren(renderer, alpha * Alpha);
            }
        }
    }
}
