/*
 * Shows a purchase panel for gold products over a dimmed square that fills the given size. The
 * constructor asks the broker for the product list and passes the result to the main thread, where
 * Initialize builds a gold counter, a Close label and one ProductNode for each product with
 * Currency 0. Each product node gets this panel's ShowWelretix, HideWelretix and Close methods, so
 * a node can show the loading overlay, remove it, or dismiss the whole panel. LateUpdate refreshes
 * the gold counter every frame once Initialize has created it.
 */
using System.Linq;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Darza.Scenes;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Products
{
    public class GoldProducts : SpriteNode
    {
        private readonly BuyGold _object;
        private LabelNode _close;

        private GoldDisplay _gold;
        private LoadingDots _loading;

        public GoldProducts(Vector2 size, BuyGold obj = null) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = size;
            SampleState = SampleStates.Point;
            Color = Color.Black * 0.8f;
            Touchable = true;
            _object = obj;

            // The broker callback is not assumed to run on the main thread, so node building is
            // routed through RunOnMainThread.
            DarzaWindow.Broker.GetProducts(products =>
            {
                DarzaWindow.RunOnMainThread(() =>
                {
                    Initialize(products);
                });
            });
        }

        // main thread
        public void Initialize(IProduct[] products)
        {
            // A null list means the request failed, so the panel shows an alert and removes itself
            // without building anything.
            if (products == null)
            {
                Alert.PresentOkay(Scene, "Error Occurred", "Failed to retreive products from server.");
                Close();
                return;
            }

            GameObjectLayer topLayer = new GameObjectLayer()
            {
                ParentAnchor = new Vector2(0.5f, 0),                
            };
            AddChild(topLayer);

            var height = Size.Y * 0.05f;

            _gold = new GoldDisplay(height, topLayer);
            _gold.UpdateGold($"{Player.MyGold:n0}");

            _gold.ParentAnchor = new Vector2(0.5f, 0.925f);
            AddChild(_gold);

            _close = new LabelNode();
            _close.Font = GameFont.Jaunt;
            _close.ScaleTo(height);
            _close.Origin = new Vector2(0, 1);
            _close.ParentAnchor = new Vector2(.975f, 0.95f);
            _close.Touchable = true;
            _close.TouchColorShift = true;
            _close.Text = "Close";
            _close.SampleState = SampleStates.Point;
            _close.Layer = 99999;
            _close.OnTouchEnd = (node, t, arg3) =>
            {
                Close();
            };

            AddChild(_close);
            // With Origin (0,1) the label's left edge sits on the anchor, so moving it left by its
            // scaled width puts its right edge at 97.5% of the panel width.
            _close.Position = new Vector3(-_close.ScaledSize.X, 0, 0);

            var relevantProducts = products.Where(product => product.Currency == 0).ToArray();

            for (int i = 0; i < relevantProducts.Length; i++)
            {
                float x, y;

                // The first four products share a row at 66% height, with x at 0.2, 0.4, 0.6 and
                // 0.8. Later ones go on a row at 33% height that starts at x 0.3, so index 5 lands
                // at x 0.5.
                if (i < 4)
                {
                    x = 0.2f + .2f * i;
                    y = 0.66f;
                }
                else
                {
                    x = 0.3f + .2f * (i - 4);
                    y = 0.33f;
                }

                var node = new ProductNode(relevantProducts[i], i)
                {
                    ShowWelretix = ShowWelretix,
                    HideWelretix = HideWelretix,
                    Close = Close,
                    ParentAnchor = new Vector2(x, y)
                };

                
                // This is half the scene height divided by the node height. With a scene 1000 tall
                // and a node 250 tall it is 2, which gives a final scale of 1.7.
                var pos = Scene.Size.Y * 0.5f / node.Size.Y;
                node.Scale = new Vector3(pos - 0.08f + 0.2f);
                node.Scale = new Vector3(pos - 0.3f);

                AddChild(node);

            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);

            // _gold stays null until Initialize runs, and that only happens after the product
            // request returns.
            if (_gold != null)
                _gold.UpdateGold($"{Player.MyGold:n0}");
        }

        public void ShowWelretix()
        {
            // The loading overlay is sized to cover the whole panel.
            _loading = new LoadingDots(Size);
            AddChild(_loading);
        }

        public void HideWelretix()
        {
            // Assumes ShowWelretix ran first; calling it otherwise or twice throws.
            _loading.RemoveFromParent();
            _loading = null;
        }

        public void Close()
        {
            // Removes the panel and, if it was opened for a BuyGold object, also clears that
            // object.
            RemoveFromParent();
            if (_object != null)
                _object.Clear();
        }
    }
}
