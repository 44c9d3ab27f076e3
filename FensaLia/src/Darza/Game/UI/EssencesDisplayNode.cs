/*
 * Lays out the player's three essence slots in a horizontal row for the HUD. The nodes are first
 * built from the given array. After that, each late update copies the current Player.Essences into
 * them, spaces them left to right, and resizes this node to span the row.
 */
using JalbeVia.Data;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI
{
    public class EssencesDisplayNode : Node
    {

        public EssenceNode[] EssenceNodes;

        public EssencesDisplayNode(Essence[] essences, float height, GameObjectLayer gol)
        {
            // The count is fixed at three, so both `essences` and Player.Essences must have at
            // least three entries.
            EssenceNodes = new EssenceNode[3];
            for (int i = 0; i < 3; ++i)
            {
                // The three-argument constructor registers each sprite and its count draw-only
                // with `gol`.
                var sprite = new EssenceNode(essences[i], height, gol);
                sprite.ParentAnchor = new Vector2(0, 0.5f);
                sprite.Origin = new Vector2(0, 0.5f);
                AddChild(sprite);
                EssenceNodes[i] = sprite;
            }
            OrganizeSprites();

            EssenceNode lastNode = EssenceNodes[^1];

            // The width runs from the row's start to the right edge of the last slot, and the
            // height is one slot's height.
            Size = new Vector2(lastNode.Position.X + lastNode.ScaledSize.X, lastNode.ScaledSize.Y);
        }

        protected override void OnAddToScene(Scene scene)
        {
            base.OnAddToScene(scene);

            foreach (var node in EssenceNodes)
                AddChild(node);
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // Positions are set once before the refresh and again per node after UpdateEssence.
            // The second pass uses the size after the sprite swap.
            OrganizeSprites();

            for (int i = 0; i < EssenceNodes.Length; ++i)
            {
                var essence = Player.Essences[i];

                EssenceNode node = EssenceNodes[i];
                node.UpdateEssence(essence);

                // Each slot is placed at i × (scaled width + 3 × scale). With a scaled width of 40
                // and a scale of 1, the X positions are 0, 43 and 86.
                node.Position = new Vector3((node.ScaledSize.X + node.Scale.X * 3f) * i, 0, 0);
            }

            EssenceNode lastNode = EssenceNodes[^1];

            Size = new Vector2(lastNode.Position.X + lastNode.ScaledSize.X, lastNode.ScaledSize.Y);
        }

        public void OrganizeSprites()
        {
            for (int i = 0; i < EssenceNodes.Length; ++i)
            {
                EssenceNode node = EssenceNodes[i];
                node.Position = new Vector3((node.ScaledSize.X + node.Scale.X * 3f) * i, 0, 0);
            }
        }
    }
}
