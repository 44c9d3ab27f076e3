/*
 * Draws a rectangle of a texture at the node's size, position, rotation and origin, then draws the
 * children. The rectangle and its crop settings are stored in a SpriteData. Each constructor and
 * setter builds a new SpriteData and records the texture id. Draw chooses between the plain and
 * the cropped renderer path from GameRenderer.RenderState.
 */
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Graphics.Data;
using Microsoft.Xna.Framework;

namespace FensaLia.Nodes
{
    public class SpriteNode : Node
    {
        /// <summary>
        /// Replaced whole by the setters; Sprite9SliceNode also writes its Coords and CropData
        /// while drawing.
        /// </summary>
        public SpriteData SpriteData;

        /// <summary>
        /// Passed unchanged to both renderer paths.
        /// </summary>
        public float BottomDarkening;

        public bool Animate;

        /// <summary>
        /// A null texture is allowed here: the id becomes -1, and Draw skips the sprite but still
        /// draws children. Size starts at the region's pixel size.
        /// </summary>
        public SpriteNode(GameTexture texture, Rectangle coords)
        {
            SpriteData = new SpriteData
            {
                Texture = texture, Coords = coords,
                CropData = new CropData(CropDirection.None)
            };

            Size = new Vector2(coords.Width, coords.Height);
            _textureId = texture?.Id ?? -1;
        }

        public SpriteNode(Sprite sprite)
        {
            SpriteData = new SpriteData
            {
                Texture = sprite.Texture, Coords = sprite.Coords,
                CropData = new CropData(CropDirection.None)
            };

            Size = new Vector2(sprite.Coords.Width, sprite.Coords.Height);
            _textureId = sprite.Texture.Id;
        }

        /// <summary>
        /// Uses the whole texture through its Point bounds; the texture must not be null.
        /// </summary>
        public SpriteNode(GameTexture texture)
        {
            SpriteData = new SpriteData
            {
                Texture = texture, Coords = texture.Point.Bounds,
                CropData = new CropData(CropDirection.None)
            };

            Size = new Vector2(SpriteData.Coords.Width, SpriteData.Coords.Height);
            _textureId = texture.Id;
        }

        /// <summary>
        /// Resets the crop to none and resizes the node to the full texture.
        /// </summary>
        public void SetTexture(GameTexture texture)
        {
            SpriteData = new SpriteData
            {
                Texture = texture, Coords = texture.Point.Bounds,
                CropData = new CropData(CropDirection.None)
            };

            Size = new Vector2(SpriteData.Coords.Width, SpriteData.Coords.Height);
            _textureId = texture.Id;
        }

        /// <summary>
        /// Keeps the current crop. With keepSize the node keeps its size and the new region is
        /// stretched to fit it.
        /// </summary>
        public void SetSprite(Sprite sprite, bool keepSize = false)
        {
            SpriteData = new SpriteData
            {
                Texture = sprite.Texture, Coords = sprite.Coords, CropData = SpriteData.CropData
            };
            if (!keepSize) Size = new Vector2(sprite.Coords.Width, sprite.Coords.Height);

            _textureId = sprite.Texture.Id;
        }

        /// <summary>
        /// Like SetSprite but keeps the current texture, which must not be null.
        /// </summary>
        public void SetCoords(Rectangle coords, bool keepSize = false)
        {
            SpriteData = new SpriteData
            {
                Texture = SpriteData.Texture, Coords = coords, CropData = SpriteData.CropData
            };
            if (!keepSize) Size = new Vector2(coords.Width, coords.Height);

            _textureId = SpriteData.Texture.Id;
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
        }

        /// <summary>
        /// A hidden node draws neither itself nor its children. The origin offset is -size *
        /// Origin, so a 64x32 sprite with Origin (0.5, 0.5) is offset (-32, -16) from its exact
        /// position. Any render state other than the two handled throws.
        /// </summary>
        public override void Draw(GameRenderer renderer, float alpha)
        {
            var actualAlpha = alpha * Alpha;
            if (Hidden) return;
            if (SpriteData.Texture != null)
            {
                var exactSize = new Vector2(Size.X * _exactScale.X, Size.Y * _exactScale.Y);
                if (GameRenderer.RenderState == RenderState.Basic)
                {
                    renderer.Draw(SpriteData.Texture, SpriteData.Coords, ExactPosition, exactSize * Origin * -1, exactSize, _sin, _cos, Color * actualAlpha, false, BottomDarkening, SampleState, false);
                }
                else if (GameRenderer.RenderState == RenderState.BasicCropped)
                {
                    renderer.DrawCropped(SpriteData, ExactPosition, exactSize * Origin * -1, exactSize, _sin, _cos, Color * actualAlpha, false, BottomDarkening, SampleState);
                }
                else
                {
                    throw new System.Exception($"Invalid render state: {GameRenderer.RenderState} when drawing SpriteNode");
                }
            }

            DrawChildren(renderer, actualAlpha);
        }
    }
}
