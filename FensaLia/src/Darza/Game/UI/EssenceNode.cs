/*
 * Draws one essence slot as an item-style sprite with an "xN" count label in its upper right. The
 * constructors differ in three ways: whether an essence with type -1 is stored, what size the node
 * gets, and whether the sprite and count are registered draw-only with the given GameObjectLayers.
 * Every constructor ends in Initialize, which builds the count label from the Size, Essence and
 * flags already set, so those must be assigned first. UpdateEssence refreshes the essence, count
 * text and sprite in place, and EssencesDisplayNode calls it every late update.
 */
using JalbeVia.Data;
using JalbeVia.Data.Items;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using System;

namespace FensaLia.Darza.Game.UI
{
    public class EssenceNode : ItemObject
    {

        public int Index;

        public Essence? Essence;

        /// <summary>
        /// Only the three-argument Essence constructor changes this value. When false, the count is
        /// drawn in red.
        /// </summary>
        private readonly bool _affordable = true;

        private readonly bool _forceHideCount;

        private readonly GameObjectLayer _gol;

        private readonly GameObjectLayer _textGol;

        private LabelNode _count;

        /// <summary>
        /// Initialize runs before Size is set here, so the count label is scaled from the base's
        /// Size. With no Essence value, the count is hidden.
        /// </summary>
        public EssenceNode() : base(TextureManager.GetSlotType(SlotTypeSprites.Essence))
        {
            Initialize();

            Size = new Vector2(40f);
        }

        public void UpdateEssence(Essence essence)
        {
            Essence = essence;
            // Essence was just assigned, so HasValue is true, and the count is hidden only when
            // the type is -1. The text is updated even while hidden.
            _count.Hidden = (!Essence.HasValue || (int)Essence.Value.EssenceType == -1);
            _count.Text = $"x{essence.Amount}";
            SetSprite(TextureManager.GetEssence(essence.EssenceType), true);
        }

        public EssenceNode(Essence essence, float height) : base(TextureManager.GetEssence(essence.EssenceType))
        {

            // A type of -1 leaves Essence null, so the node acts as an empty slot.
            if ((int)essence.EssenceType != -1)
                Essence = essence;

            Size = new Vector2(height);
            Initialize();
        }

        /// <summary>
        /// This constructor stores the essence even when its type is -1. It sets Size to 40 before
        /// Initialize, so the count uses the larger Jaunt font.
        /// </summary>
        public EssenceNode(Essence essence, bool forceHideCount = false, bool affordable = true) : base(TextureManager.GetEssence(essence.EssenceType))
        {

            _forceHideCount = forceHideCount;
            _affordable = affordable;
            Essence = essence;


            Size = new Vector2(40f);
            Initialize();
        }

        public EssenceNode(Essence essence, float height, GameObjectLayer gol) : base(TextureManager.GetEssence(essence.EssenceType))
        {
            _gol = gol;
            if ((int)essence.EssenceType != -1)
                Essence = essence;

            // The node registers itself draw-only with `gol`. Initialize also registers the count
            // label there.
            _gol.AddDrawOnly(this);

            Size = new Vector2(height);
            Initialize();
        }

        public EssenceNode(Essence essence, float height, GameObjectLayer gol, GameObjectLayer text) : base(TextureManager.GetEssence(essence.EssenceType))
        {
            _gol = gol;
            _textGol = text;
            if ((int)essence.EssenceType != -1)
                Essence = essence;

            // Registers the sprite with `gol`. Initialize will send the count to the text layer
            // instead.
            _gol.AddDrawOnly(this);
            Size = new Vector2(height);
            Initialize();
        }

        public void SetCountColor(Color color)
        {
            _count.Color = color;
        }

        public override void Draw(GameRenderer renderer, float alpha)
        {
            if (Hidden || Texture == null)
                return;

            alpha *= Alpha;

            // The drawn size is Size times `_exactScale`. For a 40×40 node at exact scale 1, the
            // origin offset is −(Origin × 40) and the last offset is (−20, −40 / Coords.Height).
            var size = new Vector2(Size.X * _exactScale.X, Size.Y * _exactScale.Y);
            var dep = new Vector2(0.5f, 1 / Coords.Height);

            renderer.DrawGameObject(Texture, Coords, ExactPosition, size * Origin * -1f, size, _sin, _cos, Color * alpha, GlowColor, false, 0f, Mask1, Mask2, SampleState, 0f, dep * size * -1f, false, false, true);
            DrawChildren(renderer, alpha);
        }

        private void Initialize()
        {

            SampleState = SampleStates.Point;

            _count = new LabelNode();
            // Nodes taller than 30 units get Jaunt, and smaller ones get Jaunt32.
            _count.Font = Size.Y > 30 ? FensaLia.Graphics.GameFont.Jaunt :  FensaLia.Graphics.GameFont.Jaunt32;
            // With origin (1, 0) at anchor X 1.1, the label's top-right corner sits slightly past
            // the sprite's right edge.
            _count.Origin = new Vector2(1, 0);
            _count.ParentAnchor = new Vector2(1.1f, 0);
            _count.Position = new Vector3(0, -3f, 0f);
            _count.ScaleTo(Size.Y * 0.5f);
            _count.ForceGameObjectDraw = true;

            if(_forceHideCount)
                _count.Hidden = true;

            if (!_affordable)
                _count.Color = new Color(255, 83, 73);

            // This final assignment decides visibility: hidden when forced, when no Essence is
            // stored, or when its type is -1.
            _count.Hidden = _forceHideCount || (!Essence.HasValue || (int)Essence.Value.EssenceType == -1);
            AddChild(_count);

            // A text layer takes precedence over `gol`. Nodes built without either layer draw the
            // count only as a normal child.
            if (_textGol != null)
                _textGol.AddDrawOnly(_count);
            else _gol?.AddDrawOnly(_count);

            if (Essence.HasValue)
            {
                Essence e = Essence.Value;
                _count.Text = $"x{e.Amount}";
            }
             
        }

    }
}
