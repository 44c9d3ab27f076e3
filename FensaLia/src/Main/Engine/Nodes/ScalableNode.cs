/*
 * Draws a texture region as a node, placed so that the point given by anchorPoint sits at the
 * node's position. anchorPoint is a fraction of the texture size and defaults to 0.5 on both axes,
 * centering the sprite. draw and contains derive the sprite's box from the same anchor and scale,
 * and children are drawn after the sprite by the base class.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Engine.Nodes
{
	public class ScalableNode : Node
	{
		public ScalableNode(Texture2D texture)
		{
			// The texture must be set before anchorPoint, because the anchor setter reads its
			// size.
			this.texture = texture;
            anchorPoint = new Vector2(0.5f);
		}
		Texture2D _texture;
		public Rectangle source;
		Vector2 _anchorPoint;
		public Vector2 drawOffset;
		public Texture2D texture
		{
			get { return _texture; }
			set
			{ 
				_texture = value;
				// Resets the drawn region to the whole texture; drawOffset is not recomputed here.
				source = _texture.Bounds;
			}
		}

		public Vector2 anchorPoint
		{
			get
            {
                return _anchorPoint;
            }
			set 
			{
                _anchorPoint = value;
                // Anchor fraction converted to texture pixels; with anchor 0.5 and a 64×32
                // texture, the offset is (32,16).
                drawOffset = new Vector2(_anchorPoint.X * texture.Width, _anchorPoint.Y * texture.Height);
			}
		}


        public Vector2 size => texture == null ? Vector2.Zero : new Vector2(
            texture.Width * scale.X,
            texture.Height * scale.Y);

        /// <summary>
        /// Computes the scale that makes the full texture cover the given size in pixels.
        /// </summary>
        public void scaleTo(Vector2 size)
        {
            scale = new Vector2(size.X / texture.Width, size.Y / texture.Height);
        }
        public override void draw(SpriteBatch spriteBatch, Vector2 currentPosition, float currentRotation, Vector2 currentScale, float currentAlpha)
		{
			if(hidden)
				return;

            if(texture != null)
            {
                var currentScaleMultiplied = currentScale * scale;
                // The node's position is scaled and rotated by the parent transform. The anchor
                // offset is scaled and rotated by the combined transform and then subtracted, so
                // the anchor lands on position even under rotation.
                spriteBatch.Draw(texture,
                    currentPosition + rotatePos(currentRotation, position * currentScale) - rotatePos(currentRotation + rotation, drawOffset * currentScaleMultiplied),
                    source,
                    color * (currentAlpha * alpha),
                    currentRotation + rotation,
                    Vector2.Zero, currentScaleMultiplied, SpriteEffects.None, 0);
            }
			base.draw(spriteBatch, currentPosition, currentRotation, currentScale, currentAlpha);
		}

		public override bool contains(Vector2 point)
		{
			if(texture == null)
				return false;
			
			// Uses the source region size with the anchor at position, further shifted by the
			// region's top-left corner times scale; rotation is ignored and edges are excluded.
			var size = new Vector2(source.Width, source.Height) * scale;
			var off = position - anchorPoint * size + new  Vector2(source.X, source.Y) * scale;

			if(point.X > off.X && point.X < off.X + size.X &&
			   point.Y> off.Y && point.Y < off.Y + size.Y)
                return true;
			return false;
		}
	}
}
