/*
 * Full-size darkened panel that lists platinum offers. The constructor asks the broker for
 * products and passes the result to Initialize on the main thread. Initialize builds the balance
 * display, a close label and one ProductNode for each product whose Currency is 1. Each
 * ProductNode receives this panel's ShowWelretix, HideWelretix and Close, so a purchase covers the
 * panel with loading dots until the response arrives. LateUpdate keeps the balance text current.
 */
using System.Linq;
using JalbeVia.Data;
using JalbeVia.Structures;
using FensaLia.Darza.Game.Objects;
using FensaLia.Darza.Game.Objects.Entities;
using FensaLia.Darza.Game.Objects.Map.Activatable;
using FensaLia.Darza.Game.UI.Alerts;
using FensaLia.Data;
using FensaLia.Graphics;
using FensaLia.Nodes;
using WelleMex.Structures;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Darza.Game.UI.Products
{
    public class PlatinumProducts : SpriteNode
    {
        private readonly BuyPlatinum _object;
        
        private LabelNode _close;
        private LoadingDots _loading;
        private PlatinumDisplay _platinum;

        public PlatinumProducts(Vector2 size, BuyPlatinum obj = null) : base(TextureManager.LocalTextures.UI, TextureManager.LocalSprites.Square)
        {
            Size = size;
            SampleState = SampleStates.Point;
            Color = Color.Black * 0.8f;
            Touchable = true;
            _object = obj;
            // The panel stays empty until this asynchronous callback runs; Initialize builds
            // nodes, so it is dispatched to the main thread.
            DarzaWindow.Broker.GetProducts(products =>
            {
                DarzaWindow.RunOnMainThread(() => { Initialize(products); });
            });
        }

        public void Initialize(IProduct[] products)
        {
            // A null list means the request failed: the user is told, and the panel closes.
            if (products == null)
            {
                Alert.PresentOkay(Scene, "Error Occurred", "Failed to retreive products from server.");
                Close();
                return;
            }
            GameObjectLayer platfLayer = new GameObjectLayer();
            platfLayer.ParentAnchor = new Vector2(0.5f, 0);
            AddChild(platfLayer);
            _platinum = new PlatinumDisplay(Size.Y * 0.05f, platfLayer);
            // The n0 format gives thousands separators and no decimals.
            _platinum.UpdatePlatinum(string.Format("{0:n0}", Player.MyPlatinum));
            _platinum.ParentAnchor = new Vector2(0.5f, 0.925f);
            AddChild(_platinum);
            

            _close = new LabelNode();
            _close.Font = GameFont.Jaunt;
            _close.ScaleTo(Size.Y * 0.05f);
            _close.Origin = new Vector2(0, 1);
            _close.ParentAnchor = new Vector2(0.975f, 0.95f);
            _close.Touchable = true;
            _close.TouchColorShift = true;
            _close.Text = "Close";
            _close.SampleState = SampleStates.Point;
            _close.Layer = 99999;
            _close.OnTouchEnd = (n, t, c) =>
            {
                Close();
            };
            AddChild(_close);
            // Shifting the label left by its own scaled width, after its text and scale are set,
            // puts its right edge at 97.5% of the panel width.
            _close.Position = new Vector3(-_close.ScaledSize.X, 0, 0);
            IProduct[] goldProducts = products.Where(product => product.Currency == 1).ToArray();
            for (int i = 0; i < goldProducts.Length; i++)
            {
                float posX;
                float posY;
                if (i < 4)
                {
                    // The first four offers sit in a row at x 0.2, 0.4, 0.6 and 0.8. The rest go
                    // in a second row at y 0.33, starting from x 0.3; for example, i = 5 gives
                    // (0.5, 0.33).
                    posX = 0.2f + 0.2f * i;
                    posY = 0.66f;
                }
                else
                {
                    posX = 0.3f + 0.2f * (i - 4);
                    posY = 0.33f;
                }
                ProductNode product = new ProductNode(goldProducts[i], i);
                product.ShowWelretix = ShowWelretix;
                product.HideWelretix = HideWelretix;
                product.Close = Close;
                product.ParentAnchor = new Vector2(posX, posY);
                // The scale factor is half the scene height over the node's Size.Y, less 0.2. For
                // example, scene height 800 and node height 400 give 1.0 - 0.2 = 0.8.
                Vector3 ss3 = new Vector3(Scene.Size.Y * 0.5f / product.Size.Y);
                product.Scale = new Vector3(ss3.X - 0.2f);
                AddChild(product);
            }
        }

        public override void LateUpdate(ClientTime time)
        {
            base.LateUpdate(time);
            // _platinum is null until Initialize has run.
            _platinum?.UpdatePlatinum(string.Format("{0:n0}", Player.MyPlatinum));
        }

        public void ShowWelretix()
        {
            _loading = new LoadingDots(Size);
            AddChild(_loading);
        }

        public void HideWelretix()
        {
            // Assumes ShowWelretix ran first; a second call finds _loading null.
            _loading.RemoveFromParent();
            _loading = null;
        }

        /// <summary>
        /// Detaches the panel and clears the BuyPlatinum object it was opened from, if there is
        /// one.
        /// </summary>
        public void Close()
        {
            RemoveFromParent();
            _object?.Clear();
        }
    }
}
