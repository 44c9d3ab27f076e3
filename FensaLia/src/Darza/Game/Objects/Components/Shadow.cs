/*
 * Draws a ground shadow sprite under a followed object. SetPosition ignores the node's own offset
 * and places the shadow at the object's position with Z flattened, rotated about the origin and
 * scaled. Draw then centers the sprite on that position.
 */
namespace FensaLia.Darza.Game.Objects.Components;

using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

public class Shadow: SpriteNode
{
	private readonly GameObject _follow;

	public Shadow(GameObject follow): base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Ground_Shadow)
	{
		_follow = follow;
		Origin = new Vector2(0.5f, 0.5f);
	}

	public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
	{
		var followPos = this._follow.Position;
		// Zeroing Z keeps the shadow on the ground however high the object is.
		followPos.Z = 0;
		ExactPosition = position + (RotateXYOrigin(followPos, rotateSin, rotateCos) * scale);
		_exactScale = scale * Scale;
		var count = this._children.Count;
		for (var i = 0; i < count; i++)
        {
            // Children get zero rotation (sin 0, cos 1), so they inherit no further turn.
            _children[i].SetPosition(ExactPosition, 0, 0, 1, _exactScale);
        }
	}

	public override void Draw(GameRenderer renderer, float alpha)
    {
        if (Hidden)
        {
	        return;
        }

        var o = alpha * Alpha;

        var size = new Vector2(Size.X * _exactScale.X, Size.Y * _exactScale.Y);

        // Offsetting by size times the (0.5, 0.5) origin, negated, centers the sprite on
        // ExactPosition.
        renderer.Draw(SpriteData.Texture, SpriteData.Coords, ExactPosition, size * Origin * -1, size, 0f, 1, Color * o, false, 0f, SampleState, false);

		DrawChildren(renderer, o);
	}
}
