/*
 * Shows a dimmed screen for buying gold and builds its rows only after the purchasing service is
 * ready. onAdd creates the loading overlay and calls Purchasing.Init, whose callback dismisses the
 * overlay and builds one GoldDisplay per product. Tapping a row shows the overlay, remembers the
 * product and starts the purchase. A successful purchase posts events, saves a setting and asks
 * for verification, and the VERIFYIAPRESP packet handler then closes the menu. The handler is
 * registered in the constructor and removed in dispose, which also posts "purchase_closed".
 */
using System;
using FensaLia.Data;
using FensaLia.Main.Engine;
using FensaLia.Main.Engine.Nodes;
using FensaLia.Main.Src.CustomNodes;
using FensaLia.Networking.Packets;
using FensaLia.Networking.Packets.Utils;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input.Touch;

namespace FensaLia.Main.Src.Menus {
    public class BuyGoldMenu : Node {

        public Vector2 size;

        /// <summary>
        /// Created in onAdd rather than the constructor because it needs the scene, so dispose and
        /// the purchase flow rely on onAdd having run first.
        /// </summary>
        private LoadingOverlay loading;

        /// <summary>
        /// Product of the purchase in progress; it is set when a row is tapped and cleared at the
        /// end of every purchase callback.
        /// </summary>
        private IAPProduct _toBuy;

        public BuyGoldMenu(Vector2 size) {
            this.size = size;

            SquareNode bg = new SquareNode(size);
            bg.position = size / 2;
            bg.color = Color.Black;
            bg.alpha = 0.7f;
            bg.layer = -1;
            bg.touchable = true;
            addChild(bg);

            LabelNode close = new LabelNode();
            close.bold = true;
            close.text = "Close";
            close.textSize = size.Y * 0.08f;
            close.position = new Vector2(size.X / 2, size.Y * 0.9f);
            close.touchable = true;
            close.onTouchEnd = (n, t, c) => { if (c) { dispose(); } };
            addChild(close);

            // Registered here and removed in dispose, so the verification reply reaches this menu
            // only while it is open.
            PacketHandler.AddHandler(PacketType.VERIFYIAPRESP, handleVerifyResponse);
        }

        public override void dispose() {
            base.dispose();
            loading.dispose();
            PacketHandler.RemoveHandler(PacketType.VERIFYIAPRESP, handleVerifyResponse);
            Linker.post("purchase_closed", null);
        }

        public override void onAdd() {
            base.onAdd();

            MainGame.Log("Gold Menu Opened", true);

            loading = new LoadingOverlay(scene);
            loading.show();
            scene.addChild(loading);

            // Rows are built only once Init calls back, because createDisplay reads
            // Purchasing.Products and Purchasing.values.
            Purchasing.Init(delegate {
                loading.dismiss();
                createDisplay();
            });
        }

        private void createDisplay() {
            // Base gold amount for each product index; a product's bonus is measured against it.
            Func<int, int> calc = (index) => {
                switch (index) {
                    case 0: return 100;
                    case 1: return 500;
                    case 2: return 1000;
                    case 3: return 2000;
                    case 4: return 5000;
                    default: return 0;
                }
            };

            Vector2 btnSize = new Vector2(size.X, size.Y * 0.16f);

            for (int i = 0; i < Purchasing.Products.Length; i++) {
                IAPProduct p = Purchasing.Products[i];

                int value = Purchasing.values[i];
                int previous = calc(i);
                // Bonus percentage shown on the row, where 100 means no bonus: for example, value
                // 550 at index 1 gives 100 + (50 / 500 × 100) = 110.
                int extra = 100 + (int) ((double)(value - previous) / (double)previous * 100.0);

                GoldDisplay d = new GoldDisplay(new Vector2(btnSize.X, btnSize.Y), delegate {
                    loading.show();
                    _toBuy = p;
                    Purchasing.Purchase(p, callback);
                }, p, value, extra);
                // Rows stack downward from 0.7 of a row height, one row height apart.
                d.position.Y = btnSize.Y * 0.7f + (btnSize.Y * i);
                addChild(d);
            }
        }

        private bool handleVerifyResponse(Packet packet) {
            loading.dispose();
            dispose();
            return false;
        }

        private void callback(PurchaseStatus status) {
            MainGame.Log("Purchase Status: " + status, true);
            if (status == PurchaseStatus.Success) {

                if (_toBuy != null) {
                    Linker.post("gai_iap", _toBuy.ProductIdentifier);
                }

                GameSettings.setBool("did_purchase", true);
                GameSettings.Flush();

                // On success the overlay stays up until handleVerifyResponse closes the menu; on
                // any other status the overlay is dismissed so another product can be chosen.
                Linker.post("verify_purchase", null);
            }
            else {
                loading.dismiss();
            }

            _toBuy = null;
        }
    }

    public class GoldDisplay : Node {
        public GoldDisplay(Vector2 size, Callback onTouch, IAPProduct p, int amount, int extra) {
            DiscountLabel m = new DiscountLabel(size.Y / 2, true, extra);
            m.position.X = size.X * 0.08f;
            m.value = amount;
            addChild(m);

            Color norm = new Color(164, 164, 166);
            Color touched = new Color(134, 134, 136);

            SpriteNode btn = new SpriteNode(Engine.Textures.TextureLibrary.chatBubble);
            btn.touchable = true;
            btn.color = norm;
            btn.scaleRect = new Rectangle(19, 19, 12, 12);
            // The button darkens while touched, and onTouch fires only when the end event's flag
            // is true.
            btn.onTouchBegan = (n, t) => {
                btn.color = touched;
            };
            btn.onTouchEnd = (n, t, c) => {
                btn.color = norm;
                if (c) onTouch();
            };
            btn.anchorPoint = new Vector2(1, 0.5f);
            btn.position.X = size.X - (size.X * 0.08f);
            addChild(btn);

            LabelNode lb = new LabelNode();
            lb.bold = true;
            lb.text = p.Price;
            lb.textSize = size.Y * 0.4f;
            lb.color = new Color(75, 75, 77);
            addChild(lb);

            // The button is sized to the price text plus padding. Because it is anchored at its
            // right-middle, subtracting half its width centres the price label on it.
            btn.size = new Vector2(lb.size.X + (size.Y * 0.4f), size.Y * 0.68f);
            lb.position.X = btn.position.X - btn.size.X / 2f;
        }
    }

    public class FormatPriceInfo {
        public decimal price;
        public FormatCallback call;
    }
}
