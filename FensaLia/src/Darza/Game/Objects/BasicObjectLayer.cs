/*
 * Draws its children, sorted by Y position, in the renderer's basic state. It switches into that
 * state when needed and back again afterwards.
 */
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.Objects
{
    public class BasicObjectLayer : Node
    {
      public BasicObjectLayer()
      {
        SortFunction = SortFunction.YPos;
      }

      public override void Draw(GameRenderer renderer, float alpha)
      {
        if (Hidden)
          return;
        if (Children.Count == 0 && _drawOnlyChildren.Count == 0)
          return;
        // From the game-object or cropped state, the open batch is ended and a basic batch is
        // drawn and closed. The previous state is then begun again, so the caller's batch type is
        // unchanged.
        if (GameRenderer.RenderState == RenderState.GameObject)
        {
          renderer.EndGameObjects(GetParentsHierarchy());
          renderer.Begin(null);
          DrawChildren(renderer, alpha * Alpha);
          renderer.End();
          renderer.BeginGameObjects();
          return;
        }

        if (GameRenderer.RenderState == RenderState.BasicCropped)
        {
          renderer.EndCropped();
          renderer.Begin(null);
          DrawChildren(renderer, alpha * Alpha);
          renderer.End();
          renderer.BeginCropped();
          return;
        }

        DrawChildren(renderer, alpha * Alpha);
      }
    }
}
