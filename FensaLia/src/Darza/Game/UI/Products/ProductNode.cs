/*
 * One purchasable offer, made of a product image, a price button and an amount label showing any
 * bonus percentage. The image and label hang off an inner scale node that grows to 1.5 while the
 * pointer is over the button and returns to 1 when it leaves. Pressing the button calls
 * ShowWelretix and sends the purchase with the saved access token. On the main thread, the
 * response then triggers HideWelretix and a success or error alert. The owner must assign
 * ShowWelretix, HideWelretix and Close before the button is pressed; PlatinumProducts does so
 * right after construction.
 */
using System;
using WelleMex.Structures;

using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using FensaLia.Nodes.Actions;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Products
{
    public class ProductNode : Node
    {
        public Action ShowWelretix;
        public Action HideWelretix;
        public Action Close;
        
        private SpriteNode _product;
        private ProductButton _button;
        private LabelNode _amount;

        public ProductNode(IProduct productData, int tier)
        {
            // Currency 1 uses the platinum image for this tier; any other value uses the gold one.
            if (productData.Currency == 1)
            {
                _product = new SpriteNode(TextureManager.GetPlatinumProduct(tier));
            }
            else
            {
                _product = new SpriteNode(TextureManager.GetGoldProduct(tier));
            }
            Touchable = true;
            // The image and amount label go under this node, so the hover animation scales them
            // together while the button stays put.
            Node scaleNode = new Node();
            AddChild(scaleNode);

            _product.Origin = new Vector2(0.5f, 0.5f);
            _product.ScaleAspectHeight(125);
            _product.Position = new Vector3(0, 0,0);
            scaleNode.AddChild(_product);
            // Currency 0 picks the gold button and any other value the platinum one; the price
            // text comes from CostString, and no sprite is shown.
            if (productData.Currency == 0)
            {
                _button = new ProductButton(productData.CostString, null, 0, TextureManager.LocalSprites.Gold_Button);
            }
            else
            {
                _button = new ProductButton(productData.CostString, null, 0, TextureManager.LocalSprites.Platinum_Button);
            }
            // The button is offset by 0.9 of the image's scaled height, or 0.75 on mobile, on the
            // side opposite the amount label's positive offset.
            _button.Position = new Vector3(0, -_product.ScaledSize.Y * 0.9f, 0);
            if (DarzaWindow.IsMobile)
            {
                _button.Position = new Vector3(0, -_product.ScaledSize.Y * 0.75f, 0);
            }
            _button.Origin = new Vector2(0.5f, 0.5f);
            _button.OnTouchEnd = (n, t, c) =>
            {
                ShowWelretix();
                // The response callback is handed to the main thread before any UI work is done.
                DarzaWindow.Broker.PurchaseProduct(Prefs.access_token, productData,(response) =>
                    {
                        DarzaWindow.RunOnMainThread(() =>
                        {
                            HideWelretix();

                            AlertData data;
                            if (response.Success)
                            {
                                data = new AlertData()
                                {
                                    Title = "Success",
                                    Message = string.Format("Successfully purchased {0:n0} {1}.", response.ProductPurchased.Amount, response.ProductPurchased.Product),
                                    Buttons = new string[] { "Okay"},
                                    Callback = (_) =>
                                    {
                                        // In the alert's callback, the product name decides which
                                        // world label appears: exactly "Platinum" shows the
                                        // platinum label, and anything else shows the gold one.
                                        // Without a world, nothing is shown.
                                        if (response.ProductPurchased.Product == "Platinum")
                                        {
                                            World.Shared?.ShowPlatinumLabel(response.ProductPurchased.Amount, World.Shared.Player);
                                        }
                                        else
                                        {
                                            World.Shared?.ShowGoldLabel(response.ProductPurchased.Amount, World.Shared.Player);
                                        }
                                    }
                                };
                            }
                            else
                            {
                                data = new AlertData()
                                {
                                    Title = "Error",
                                    Message = response.Message,
                                    Buttons = new string[] { "Okay" },
                                    Callback = null
                                };
                            }
                            
                            Alert.Present(DarzaWindow.CurrentScene, data);
                        });
                    });
            };
            _button.OnMouseEntered = (a) =>
            {
                scaleNode.RunAction(NodeAction.ScaleTo(1.5f, StepModifier.Linear, 0.25f));
            };
            _button.OnMouseExited = (a) =>
            {
                scaleNode.RunAction(NodeAction.ScaleTo(1, StepModifier.EaseOut, 0.25f));
            };
            AddChild(_button);
            float height = DarzaWindow.IsMobile ? 30 : 25;
            GameObjectLayer _objLayer = new GameObjectLayer();
            scaleNode.AddChild(_objLayer);

            
            float total = productData.Amount + productData.Extra;
            // The bonus is the extra as a percentage of the base amount. For example, Amount 1000
            // and Extra 250 give 1250 / 1000 × 100 − 100 = 25, shown as "1250" above "25% Bonus!".
            float percent = total / productData.Amount * 100 - 100;
            float roundedPercent = (float)Math.Round(percent);
            _amount = new LabelNode();
            _amount.Font = GameFont.Jaunt32;
            _amount.Alignment = Alignment.Center;
            _amount.ScaleTo(height);
            _amount.Origin = new Vector2(0.5f, 1);
            _amount.Position = new Vector3(0, _product.ScaledSize.Y, 0);
            // Platinum offers put the label at 0.8 of the image height instead of the full height.
            if (productData.Currency == 1)
                _amount.Position = new Vector3(0, _product.ScaledSize.Y * 0.8f, 0);
            // A bonus under 1% after rounding shows only the total.
            if (roundedPercent < 1)
            {
                _amount.Text = $"{total}";
            }
            else
            {
                if (productData.Currency == 0)
                {
                    // The gold and platinum bonus texts differ only in their colour tag.
                    _amount.Text = $"{total}\n<c#dbc325>{(int)roundedPercent}% Bonus!<c/>";

                }
                else
                {
                    _amount.Text = $"{total}\n<c#91AFCF>{(int)roundedPercent}% Bonus!<c/>";

                }
            }
    
            _objLayer.AddChild(_amount);
            // The width is the widest of the image's unscaled width, the button and the label. The
            // height adds the image height, the button's offset from it, the button and the label.
            // PlatinumProducts derives each offer's scale from this height.
            Size = new Vector2(Math.Max(Math.Max(_product.Size.X, _button.Size.X), _amount.Size.X), _product.ScaledSize.Y - _button.Position.Y + _button.ScaledSize.Y + _amount.ScaledSize.Y);

            SpriteNode test = new SpriteNode(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square);
            test.Size = Size;
            test.Origin = new Vector2(0.5f, 0.5f);
            test.Color = Color.Red;
            test.Alpha = 0.5f;
        }

        public override void MouseEntered()
        {
            base.MouseEntered();
            
        }

        public override void MouseExited()
        {
            base.MouseExited();
            
        }
    }
}
