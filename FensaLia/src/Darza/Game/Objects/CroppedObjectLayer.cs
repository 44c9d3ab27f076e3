/*
 * Draws its Y-sorted children inside the renderer's cropped batch. It enters that batch from the
 * basic or game-object state and restores that state afterwards.
 */
using System;
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.Objects
{
    public class CroppedObjectLayer : Node
    {
      public bool UpdateSizeToScene;

      public CroppedObjectLayer()
      {
        SortFunction = SortFunction.YPos;
      }

      public override void AddDrawOnly(Node child)
      {
        // Every draw-only child gets DisableChildrenDraw set before it is registered with the base
        // node.
        child.DisableChildrenDraw = true;
        base.AddDrawOnly(child);
      }

      public override void Draw(GameRenderer renderer, float alpha)
      {
        if (Hidden)
          return;
        if (Children.Count == 0 && _drawOnlyChildren.Count == 0)
          return;
        // When set, the layer takes the scene's size on every draw that gets past the early
        // returns.
        if (UpdateSizeToScene)
          Size = Scene.Size;
        // Only the basic and game-object states are handled. Any other state, such as BasicCropped
        // inside an enclosing cropped layer, throws.
        if (GameRenderer.RenderState == RenderState.Basic)
        {
          renderer.End();
          renderer.BeginCropped();
          DrawChildren(renderer, alpha * Alpha);
          renderer.EndCropped();
          renderer.Begin(null);
        }
        else if (GameRenderer.RenderState == RenderState.GameObject)
        {
          renderer.EndGameObjects(GetParentsHierarchy());
          renderer.BeginCropped();
          DrawChildren(renderer, alpha * Alpha);
          renderer.EndCropped();
          renderer.BeginGameObjects();
        }
        else
          throw new Exception($"Invalid render state: {GameRenderer.RenderState} when drawing CroppedObjectLayer");
      }
    }
}
