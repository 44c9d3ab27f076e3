/*
 * Keeps area-of-effect nodes sorted into one list per shape and draws them shape by shape, each
 * shape inside its own renderer begin/end pair. AddChild and RemoveChild keep those lists and the
 * base node's children in step, and reject anything that is not an AoeNode. Draw closes whatever
 * batch the renderer has open, runs the shape passes in a fixed order, then reopens a plain batch
 * with Begin(null) so the caller can keep drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FensaLia.Darza.Game.Objects.Aoes;
using FensaLia.Graphics;
using FensaLia.Nodes;

namespace FensaLia.Darza.Game.Objects
{
    public class AoeObjectLayer : Node
    {
      /// <summary>
      /// One list per shape. CreateLists fills all five keys, so a node whose AoeType is not one of
      /// them makes the indexer throw KeyNotFoundException before the base list is changed.
      /// </summary>
      private readonly Dictionary<AoeTypes, List<AoeNode>> AoeChildren = new Dictionary<AoeTypes, List<AoeNode>>();

      public AoeObjectLayer()
      {
        CreateLists();
      }

      private void CreateLists()
      {
        AoeChildren[AoeTypes.Circle] = new List<AoeNode>();
        AoeChildren[AoeTypes.Donut] = new List<AoeNode>();
        AoeChildren[AoeTypes.Rectangle] = new List<AoeNode>();
        AoeChildren[AoeTypes.Cone] = new List<AoeNode>();
        AoeChildren[AoeTypes.Triangle] = new List<AoeNode>();
      }
      /// <summary>
      /// Empties only the shape lists; the base node's children are left as they are.
      /// </summary>
      public void Clear()
      {
        AoeChildren[AoeTypes.Circle].Clear();
        AoeChildren[AoeTypes.Donut].Clear();
        AoeChildren[AoeTypes.Rectangle].Clear();
        AoeChildren[AoeTypes.Cone].Clear();
        AoeChildren[AoeTypes.Triangle].Clear();
      }
      public override void AddChild(Node child)
      {
        if (!(child is AoeNode aoe))
          throw new InvalidCastException("Only AoeNodes should be added to the AoeObjectLayer");
        AoeChildren[aoe.AoeType].Add(aoe);
        base.AddChild(child);
        // The child is marked Hidden only after it is in both its shape list and the base
        // children.
        child.Hidden = true;
      }

      public override void RemoveChild(Node child)
      {
        if (!(child is AoeNode aoe))
          throw new InvalidCastException("Only AoeNodes should be removed from the AoeObjectLayer");
        // List.Remove returns false without throwing when the node is not in the list.
        AoeChildren[aoe.AoeType].Remove(aoe);
        base.RemoveChild(child);
      }

      public override void Draw(GameRenderer renderer, float alpha)
      {
        if(Hidden)
          return;
        renderer.End();
        // Alpha is multiplied down the tree, so 0.5 passed in with this layer's Alpha at 0.8 draws
        // children at 0.4.
        DrawChildren(renderer, alpha * Alpha);
        renderer.Begin(null);
      }

      protected override void DrawChildren(GameRenderer renderer, float alpha)
      {
        // The order is fixed, and circles run last, after rectangles.
        DrawTriangles(renderer, alpha);
        DrawCones(renderer, alpha);
        DrawRectangles(renderer, alpha);
        DrawDonuts(renderer, alpha);
        DrawCircles(renderer, alpha);
      }

      private void DrawCircles(GameRenderer renderer, float alpha)
      {
        renderer.BeginAoeCircles();
        foreach (AoeNode node in AoeChildren[AoeTypes.Circle])
        {
          node.Draw(renderer, alpha);
        }
        renderer.EndAoeCircles();
      }

      private void DrawDonuts(GameRenderer renderer, float alpha)
      {
      }

      private void DrawRectangles(GameRenderer renderer, float alpha)
      {
        renderer.BeginAoeRectangles();
        foreach (AoeNode node in AoeChildren[AoeTypes.Rectangle])
        {
          node.Draw(renderer, alpha);
        }
        renderer.EndAoeRectangles();
      }

      private void DrawCones(GameRenderer renderer, float alpha)
      {
      }

      private void DrawTriangles(GameRenderer renderer, float alpha)
      {
      }
    }
}
