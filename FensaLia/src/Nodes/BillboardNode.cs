/*
 * Positions and draws a textured node that stays unrotated along with its whole subtree.
 * SetPosition applies the incoming rotation only to this node's offset, then gives children zero
 * sine and unit cosine. Draw sizes the sprite from the scale SetPosition stored.
 */
using FensaLia.Graphics;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Nodes
{
    public class BillboardNode : SpriteNode
    {
        public BillboardNode(GameTexture texture, Rectangle coords) : base(texture, coords)
        {
        }

        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
        {
            // Position adjustments for parent
            Vector2 parentAdjust;
            if (Parent != null)
            {
                // Offset from the parent's origin point to its anchor point: size (100,50), anchor
                // (1,1) and origin (0.5,0.5) give (50,25).
                parentAdjust = (Parent.Size * ParentAnchor) - (Parent.Size * Parent.Origin);
            }
            else parentAdjust = new Vector2(0, 0);
            ExactPosition = position + RotateXYOrigin(Position + new Vector3(parentAdjust.X, parentAdjust.Y, 0), rotateSin, rotateCos) * scale;

            // Set scale
            _exactScale = scale * Scale;

            // Recursive step
            for (int i = _children.Count, j = 0; j < i; j++)
            {
                _children[j].SetPosition(ExactPosition, 0, 0, 1, _exactScale);
            }
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            // Alpha multiplies down the tree: 0.5 from the parent times 0.8 here gives 0.4 for
            // this sprite and its children.
            float modAlpha = alpha * Alpha;
            // Returning here also skips DrawChildren, so hiding a node hides its entire subtree.
            if (Hidden) return;

            // Add width
            var S = new Vector2(Size.X * _exactScale.X, Size.Y * _exactScale.Y);

            // Draw
            renderer.Draw(
                SpriteData.Texture,
                SpriteData.Coords,
                ExactPosition,
                (S * Origin) * new Vector2(-1, -1),
                S,
                0f,
                1,
                Color * modAlpha,
                false,
                BottomDarkening,
                SampleState,
                false);

            // Draw children
            DrawChildren(renderer, modAlpha);
        }
    }
}
