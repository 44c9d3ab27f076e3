/*
 * Nine-slice button whose size follows a text label and an optional item sprite. The label and
 * sprite sit in an object layer anchored at the button's left middle. SetText and SetSprite both
 * end in UpdateSize, which resizes the background and then places the label after the sprite, or
 * near the left edge when there is no sprite. The overall scale is the window UI scale clamped to
 * 1–1.2, set at construction and on every resize.
 */
using System;
using JalbeVia.Tools;
using FensaLia.Darza.Game.Objects;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;

namespace FensaLia.Darza.Game.UI.Products
{
    public class ProductButton : Sprite9SliceNode
    {
        private const float Width_Margin = 1;
        private const float Height_Margin = 0.6f;
        
        public string Text;
        public int Id;
        
        private ItemObject _sprite;
        private GameObjectLayer _objLayer;
        private readonly LabelNode _label;
        private readonly float _height;
		

        public ProductButton(string text, Sprite sprite, int id, Rectangle coords) : base(TextureManager.LocalTextures.UI, coords, new Rectangle(16, 16, 5, 5))
        {
            Touchable = true;
            TouchColorShift = true;
            Origin = new Vector2(0, 0f);
            Id = id;
            // Target height for the label and sprite: 30 on mobile, 25 elsewhere.
            _height = DarzaWindow.IsMobile ? 30 : 25;
            
            _objLayer = new GameObjectLayer();
            _objLayer.ParentAnchor = new Vector2(0, 0.5f);
            // The left inset is half that height: 12.5, or 15 on mobile.
            _objLayer.Position = new Vector3(Width_Margin * _height * 0.5f, 0, 0);
            AddChild(_objLayer);

            _label = new LabelNode();
            _label.Font = GameFont.Jaunt32;
            _label.Origin = new Vector2(0, 0.5f);
            _label.ParentAnchor = new Vector2(0, 0.5f);
            _label.ScaleTo(_height);
            _objLayer.AddChild(_label);
            
            SetText(text);
            SetSprite(sprite);

            float scale = Utils.Clamp(GameUI.GetUiScale(DarzaWindow.Height).X, 1f, 1.2f);
            Scale = new Vector3(scale);
        }

        public override void SceneResized(int width, int height)
        {
            base.SceneResized(width, height);
            float scale = Utils.Clamp(GameUI.GetUiScale(DarzaWindow.Height).X, 1f, 1.2f);
            Scale = new Vector3(scale);
        }

        public void SetText(string text)
        {
            _label.Text = text;
            UpdateSize();
        }

        public void SetSprite(Sprite sprite)
        {
            // Reuses the existing ItemObject when there is one; otherwise creates it.
            if (sprite != null)
            {
                if (_sprite == null)
                {
                    CreateSprite(sprite);
                }
                else
                {
                    _sprite.SetSprite(sprite);
                }
            }
            else
            {
                // Removal runs only when a sprite was shown, and it also detaches the object
                // layer, which is the label's parent.
                if (_sprite != null)
                {
                    _sprite.RemoveFromParent();
                    _sprite = null;
                    _objLayer.RemoveFromParent();
                    _objLayer = null;
                }
            }
            UpdateSize();
        }

        private void UpdateSize()
        {
            float w = _label.Size.X * _label.Scale.X;
            float h = _label.Size.Y * _label.Scale.Y;
            
            if (_sprite != null)
            {
                // The sprite's width counts 1.2 times to leave a gap before the text; the height
                // becomes the taller of the label and the sprite plus 4.
                w += _sprite.Size.X * _sprite.Scale.X * 1.2f;
                h = Math.Max(_sprite.Size.Y * _sprite.Scale.Y + 4, h);
            }
            // Adds one height of horizontal padding and 0.6 of a height vertically: an 80×25 label
            // with no sprite gives 105×40.
            Size = new Vector2(w + Width_Margin * h, h + Height_Margin * h);
            UpdatePositions();
        }

        private void UpdatePositions()
        {
            if (_sprite != null)
            {
                // With a sprite, the label starts one full _height plus 8 from the left: 33, or 38
                // on mobile.
                _label.Position = new Vector3(Width_Margin * _height * 1 + 8, -4, 0);
            }
            else
            {
                _label.Position = new Vector3(3, -4, 0);
            }
        }

        private void CreateSprite(Sprite sprite)
        {
            _sprite = new ItemObject();
            _sprite.SetSprite(sprite);
            _sprite.Origin = new Vector2(0, 0.5f);
            _sprite.ScaleAspectHeight(_height);
            _sprite.AlphaOutline = true;

            _objLayer.AddChild(_sprite);
        }
    }
}
