/*
 * Buy-button sprite with the purchase-text sprite added as a child, centred on it by an origin and
 * parent anchor of 0.5 each way.
 */
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Data;
using Microsoft.Xna.Framework;

namespace Package
{
    public class PurchaseButton : SpriteNode
    {
        private readonly SpriteNode _purchaseText;
        
        public PurchaseButton() : base(TextureManager.PackagesTextures.BuyButton)
        {
            this._purchaseText = new SpriteNode(TextureManager.PackagesTextures.PurchaseText)
            {
                Origin = new Vector2(.5f, .5f),
                ParentAnchor = new Vector2(.5f, .5f)
            };
            this.AddChild(this._purchaseText);
        }
    }
}
