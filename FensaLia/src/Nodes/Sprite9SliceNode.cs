/*
 * Draws a sprite as a nine-slice so it can take any size. CenterRect marks the stretchable middle
 * of the source region, and Draw9Slice splits the region into nine pieces around it. Border pieces
 * keep their source-pixel thickness, while the middle row and column stretch to fill the rest of
 * the node's scaled size. The draw path follows GameRenderer.RenderState like SpriteNode. In the
 * Basic path each piece gets its texture and coordinates directly. In BasicCropped,
 * SpriteData.Coords is rewritten for each piece and the original is put back after the last one.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Graphics.Data;
using Microsoft.Xna.Framework;

namespace FensaLia.Nodes
{
    public class Sprite9SliceNode : SpriteNode
    {
        /// <summary>
        /// Middle of the nine-slice in pixels, relative to the sprite's source region rather than
        /// the whole texture.
        /// </summary>
        public Rectangle CenterRect;

        /// <summary>
        /// Passed to every piece in the Basic path only; the cropped path takes no mask argument.
        /// </summary>
        public bool Mask;

        public Sprite9SliceNode(GameTexture texture, Rectangle coords, Rectangle centerRect)
            : base(texture, coords)
        {
            CenterRect = centerRect;
        }

        protected void Draw9Slice(GameRenderer renderer, float alpha)
        {
            // drawnOrigin shifts every piece by -size * Origin, the same offset SpriteNode uses,
            // so selfOffset values are measured from the node's origin corner.
            var exactSize = new Vector2(Size.X * _exactScale.X, Size.Y * _exactScale.Y);
            var drawnOrigin = exactSize * Origin * -1;
            var color = Color * alpha;
            var spriteTexture = SpriteData.Texture;
            var spriteCoords = SpriteData.Coords;

            // right and bottom are the border thicknesses past the center rect, and centerX and
            // centerY are its far edges. For a 32x32 region with CenterRect (8,8,16,16): right =
            // bottom = 8 and centerX = centerY = 24.
            var right = spriteCoords.Width - CenterRect.X - CenterRect.Width;
            var bottom = spriteCoords.Height - CenterRect.Y - CenterRect.Height;
            var centerX = CenterRect.X + CenterRect.Width;
            var centerY = CenterRect.Y + CenterRect.Height;

            // Border sizes are source pixels, not multiplied by the exact scale, so borders stay
            // at texture size while the middle takes up the rest. On a 100x60 node at scale 1 with
            // the example above, the middle is (100-8-8, 60-8-8) = (84,44); a node smaller than
            // its borders gets a negative middle.
            var exactCenterSize = new Vector2(exactSize.X - CenterRect.X - right, exactSize.Y - CenterRect.Y - bottom);

            Vector2 pointSize;
            Vector2 selfOffset;
            Rectangle coords;

            // Each piece sets pointSize (drawn size), selfOffset (position from drawnOrigin) and
            // coords (source rectangle), then draws with the node's rotation from _sin and _cos.
            switch (GameRenderer.RenderState)
            {
                case RenderState.Basic:
                    // The row at offset Y 0 samples the strip from centerY onward in the source,
                    // and the row at CenterRect.Y + exactCenterSize.Y samples the strip from the
                    // region's top.
                    pointSize = new Vector2(exactCenterSize.X, (float) bottom);
                    selfOffset = new Vector2(CenterRect.X, 0);
                    coords = new Rectangle(spriteCoords.X + CenterRect.X, spriteCoords.Y + centerY, CenterRect.Width, bottom);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);

                    pointSize = new Vector2((float) right, (float) bottom);
                    selfOffset = new Vector2(CenterRect.X + exactCenterSize.X, 0);
                    coords = new Rectangle(spriteCoords.X + centerX, spriteCoords.Y + centerY, right, bottom);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);

                    // Middle row: left edge, center and right edge, each stretched vertically to
                    // exactCenterSize.Y; the center also stretches horizontally.
                    pointSize = new Vector2((float) CenterRect.X, exactCenterSize.Y);
                    selfOffset = new Vector2(0, CenterRect.Y);
                    coords = new Rectangle(spriteCoords.X, spriteCoords.Y + CenterRect.Y, CenterRect.X, CenterRect.Height);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);

                    pointSize = exactCenterSize;
                    selfOffset = new Vector2(CenterRect.X, CenterRect.Y);
                    coords = new Rectangle(spriteCoords.X + CenterRect.X, spriteCoords.Y + CenterRect.Y, CenterRect.Width, CenterRect.Height);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);

                    pointSize = new Vector2((float) right, exactCenterSize.Y);
                    selfOffset = new Vector2(CenterRect.X + exactCenterSize.X, CenterRect.Y);
                    coords = new Rectangle(spriteCoords.X + centerX, spriteCoords.Y + CenterRect.Y, right, CenterRect.Height);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);

                    pointSize = new Vector2((float) CenterRect.X, (float) bottom);
                    selfOffset = new Vector2(0, CenterRect.Y + exactCenterSize.Y);
                    coords = new Rectangle(spriteCoords.X, spriteCoords.Y, CenterRect.X, CenterRect.Y);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);

                    pointSize = new Vector2((float) CenterRect.X, (float) CenterRect.Y);
                    selfOffset = new Vector2(0, 0);
                    coords = new Rectangle(spriteCoords.X, spriteCoords.Y + centerY, CenterRect.X, bottom);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);

                    pointSize = new Vector2(exactCenterSize.X, (float) bottom);
                    selfOffset = new Vector2(CenterRect.X, CenterRect.Y + exactCenterSize.Y);
                    coords = new Rectangle(spriteCoords.X + CenterRect.X, spriteCoords.Y, CenterRect.Width, CenterRect.Y);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);

                    pointSize = new Vector2((float) right, (float) bottom);
                    selfOffset = new Vector2(CenterRect.X + exactCenterSize.X, CenterRect.Y + exactCenterSize.Y);
                    coords = new Rectangle(spriteCoords.X + centerX, spriteCoords.Y, right, CenterRect.Y);
                    renderer.Draw(spriteTexture, coords, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState, Mask);
                    break;
                // The cropped renderer reads its source rectangle from SpriteData, so the original
                // Coords are saved first. The crop is set to none so each piece is drawn whole.
                case RenderState.BasicCropped:
                    var tempCoords = SpriteData.Coords;
                    SpriteData.CropData = new CropData {Direction = CropDirection.None, Percent = 0f};

                    pointSize = new Vector2(exactCenterSize.X, (float) bottom);
                    selfOffset = new Vector2(CenterRect.X, 0);
                    coords = new Rectangle(spriteCoords.X + CenterRect.X, spriteCoords.Y + centerY, CenterRect.Width, bottom);
                    // Coords must be written before each DrawCropped call; spriteCoords still
                    // holds the original region, so all nine rectangles are computed from it.
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    pointSize = new Vector2((float) right, (float) bottom);
                    selfOffset = new Vector2(CenterRect.X + exactCenterSize.X, 0);
                    coords = new Rectangle(spriteCoords.X + centerX, spriteCoords.Y + centerY, right, bottom);
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    pointSize = new Vector2((float) CenterRect.X, exactCenterSize.Y);
                    selfOffset = new Vector2(0, CenterRect.Y);
                    coords = new Rectangle(spriteCoords.X, spriteCoords.Y + CenterRect.Y, CenterRect.X, CenterRect.Height);
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    pointSize = exactCenterSize;
                    selfOffset = new Vector2(CenterRect.X, CenterRect.Y);
                    coords = new Rectangle(spriteCoords.X + CenterRect.X, spriteCoords.Y + CenterRect.Y, CenterRect.Width, CenterRect.Height);
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    pointSize = new Vector2((float) right, exactCenterSize.Y);
                    selfOffset = new Vector2(CenterRect.X + exactCenterSize.X, CenterRect.Y);
                    coords = new Rectangle(spriteCoords.X + centerX, spriteCoords.Y + CenterRect.Y, right, CenterRect.Height);
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    pointSize = new Vector2((float) CenterRect.X, (float) bottom);
                    selfOffset = new Vector2(0, CenterRect.Y + exactCenterSize.Y);
                    coords = new Rectangle(spriteCoords.X, spriteCoords.Y, CenterRect.X, CenterRect.Y);
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    pointSize = new Vector2((float) CenterRect.X, (float) CenterRect.Y);
                    selfOffset = new Vector2(0, 0);
                    coords = new Rectangle(spriteCoords.X, spriteCoords.Y + centerY, CenterRect.X, bottom);
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    pointSize = new Vector2(exactCenterSize.X, (float) bottom);
                    selfOffset = new Vector2(CenterRect.X, CenterRect.Y + exactCenterSize.Y);
                    coords = new Rectangle(spriteCoords.X + CenterRect.X, spriteCoords.Y, CenterRect.Width, CenterRect.Y);
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    pointSize = new Vector2((float) right, (float) bottom);
                    selfOffset = new Vector2(CenterRect.X + exactCenterSize.X, CenterRect.Y + exactCenterSize.Y);
                    coords = new Rectangle(spriteCoords.X + centerX, spriteCoords.Y, right, CenterRect.Y);
                    SpriteData.Coords = coords;
                    renderer.DrawCropped(SpriteData, ExactPosition, drawnOrigin + selfOffset, pointSize, _sin, _cos, color, false, 0, SampleState);

                    // Puts the full region back so later frames and other readers of SpriteData
                    // see the whole sprite again.
                    SpriteData.Coords = tempCoords;
                    break;
                default:
                    // Any other render state throws, as in SpriteNode.
                    throw new System.Exception($"Invalid render state: {GameRenderer.RenderState} when drawing Sprite9SliceNode");
            }
        }

        /// <summary>
        /// Hidden skips the slices and all children; otherwise the inherited alpha times this
        /// node's Alpha is used for both.
        /// </summary>
        public override void Draw(GameRenderer renderer, float alpha)
        {
            var actualAlpha = alpha * Alpha;

            if (Hidden) return;

            Draw9Slice(renderer, actualAlpha);

            DrawChildren(renderer, actualAlpha);
        }

        private Vector3 Vec3(Vector2 vec)
        {
            return new Vector3(vec.X, vec.Y, 0);
        }
    }
}
