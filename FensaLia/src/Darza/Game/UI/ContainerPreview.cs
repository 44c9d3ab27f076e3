/*
 * Floats a preview of a container's items above a followed game object. Items are split into rows
 * of four, and each row is a ContainerPreviewNode that lays its items 0.4 units apart, adds a
 * soulbound marker where needed, and runs an attack animation for items that have textures. The
 * preview ignores its own Position: SetPosition places it at the followed object's position,
 * raised by that object's size. Its rows are laid out without rotation.
 */
namespace FensaLia.Darza.Game.UI
{
    using Data;
    using Graphics;
    using Nodes;
    using System.Collections.Generic;
    using FensaLia;
    using FensaLia.Darza.Game.Objects;
    using JalbeVia.Data;
    using JalbeVia.Data.Items;
    using JalbeVia.Structures;
    using Microsoft.Xna.Framework;

    public class ContainerPreview : Node
    {
        private class ContainerPreviewNode : Node
        {
            private ItemObject[] _itemObjects;
            private Animation[] _animations;

            public ContainerPreviewNode(Item[] items)
            {
                this._itemObjects = new ItemObject[items.Length];
                this._animations = new Animation[items.Length];
                // Each item cell is 0.4 units square; the row width is the item count times this,
                // so 3 items give 1.2.
                float size = 0.4f;

                for (int i = 0; i < items.Length; i++)
                {
                    var item = items[i];

                    // Skin items use their character sprite; every other item uses its regular
                    // sprite.
                    var itemObject = new ItemObject(item.Data is SkinData ? TextureManager.GetCharacterSprite(item.Data.File, item.Data.Index, 0) : TextureManager.GetSprite(item.Data.File, item.Data.Index));
                    itemObject.GlowColor = Color.Black;
                    itemObject.ScaleAspectHeight(size);

                    itemObject.ParentAnchor = new Vector2(0, 0);
                    itemObject.Origin = new Vector2(0, 0);

                    itemObject.Position = new Vector3(i * size, 0, 0);
                    itemObject.AlphaOutline = true;

                    if (item.Data is TextileData textile)
                    {
                        itemObject.Mask1 = textile.Textile;
                    }

                    this.AddChild(itemObject);

                    if (item.Soulbound)
                    {
                        var indicatorObject = new ItemObject(TextureManager.GetParticle(Particle.Soulbound));
                        indicatorObject.GlowColor = Color.Black;
                        // The soulbound marker is scaled to 15 × the cell size and anchored above
                        // the item it is attached to.
                        indicatorObject.ScaleAspectHeight(size * 15);
                        
                        indicatorObject.ParentAnchor = new Vector2(0, 1.15f);
                        indicatorObject.Origin = new Vector2(0.25f, 1f);

                        indicatorObject.Position = new Vector3(0, 0, 0);
                        indicatorObject.AlphaOutline = true;

                        itemObject.AddChild(indicatorObject);
                    }

                    // Size is set from the last item, so an empty row never sets a size.
                    if (i == items.Length - 1)
                    {
                        this.Size = new Vector2(itemObject.Position.X + size, size);
                    }

                    this._itemObjects[i] = itemObject;

                    var itemData = item.Data;
                    if (itemData.Textures.Length > 0)
                    {
                        int dataIndex = 0;
                        // Shiny items use their second texture set and all others the first.
                        if (item.Shiny)
                        {
                            dataIndex = 1;
                        }

                        var animation = new Animation(itemData.File, itemData.Textures[dataIndex], itemData, false);
                        animation.Id = i;
                        animation.SetState(AnimationState.Attack, false);
                        // The animation's Id matches the item index, so each new frame goes to the
                        // item object it belongs to.
                        animation.FrameIncremented = (int id, Sprite sprite) =>
                        {
                            this._itemObjects[id].SetSprite(sprite, true);
                        };

                        this._animations[i] = animation;

                        itemObject.SetSprite(animation.Current, true);
                    }
                }
            }

            public override void LateUpdate(ClientTime time)
            {
                base.LateUpdate(time);

                // Items without textures leave a null entry in the array, which the
                // null-conditional call skips.
                for (int i = 0; i < _animations.Length; i++)
                {
                    this._animations[i]?.Update(time.ElapsedSec);
                }
            }
        }

        private GameObject _follow;

        public ContainerPreview(GameObject follow, Item[] items)
        {
            this._follow = follow;

            var nodes = new List<ContainerPreviewNode>();
            // This is the row count rounded up: 6 items give 1 + 1 = 2 rows, holding 4 and 2
            // items, and no items give no rows.
            int nodeCount = items.Length / 4 + (int)(items.Length % 4 > 0 ? 1 : 0);
            for (int i = 0; i < nodeCount; i++)
            {
                var itemList = new List<Item>();
                for (int j = 0; j < 4; j++)
                {
                    int index = j + i * 4;
                    if (items.Length > index)
                    {
                        itemList.Add(items[index]);
                    }
                }

                var node = new ContainerPreviewNode(itemList.ToArray());
                nodes.Add(node);
            }

            for (int i = 0; i < nodes.Count; i++)
            {
                // Rows are stacked upward in steps of 0.4: with 2 rows the first sits at Y 0.4 and
                // the last at 0.
                float offset = (nodes.Count - 1 - i) * 0.4f;
                var node = nodes[i];
                node.Position.Y = offset;
                this.AddChild(node);
            }
        }

        public override void SetPosition(Vector3 position, float rotation, float rotateSin, float rotateCos, Vector3 scale)
        {
            var newPos = position;

            var pos = this._follow.Position;
            // Z is raised to 2.5 × the followed object's size, so the preview floats above it.
            pos.Z = _follow.ObjSize * 2.5f;
            // The followed position is turned by the parent's rotation and scaled before being
            // added to the parent's position.
            newPos += Node.RotateXYOrigin(pos, rotateSin, rotateCos) * scale;

            this.ExactPosition = newPos;
            // Unlike the default placement, this node's own Position is not used; only its Scale
            // is combined with the parent's.
            this._exactScale = scale * this.Scale;

            var children = this._children.Count;
            for (int i = 0; i < children; i++)
            {
                // Children are given sine 0 and cosine 1, that is no rotation, so the rows are not
                // turned with the parent.
                this._children[i].SetPosition(this.ExactPosition, 0, 0, 1, _exactScale);
            }
        }
    }
}
