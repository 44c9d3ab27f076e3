/*
 * Holds the grid position, index and id for a package icon. The constructor makes an ItemObject
 * covering the whole texture at the given size, anchored top-centre, and adds it to the supplied
 * parent rather than to this node.
 */
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Menus.Packages;

public class OldPackageNode : Node
{
	public int Column;
	public int Id;
	public int Index;
	public int Row;
	public ItemObject Sprite;

	public OldPackageNode(int index, int id, GameTexture texture, Vector2 size, int row, int column,
						  Node parent)
	{
		Index = index;
		Id = id;
		Row = row;
		Column = column;
		var sprite = new ItemObject(new Sprite(texture.Point.Bounds, texture));
		sprite.Size = size;
		parent.AddChild(sprite);
		Sprite = sprite;
		Sprite.Origin = new Vector2(0.5f, 0);
		Sprite.ParentAnchor = new Vector2(0.5f, 0);
	}
}
